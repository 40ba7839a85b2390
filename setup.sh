#!/bin/sh
# Installs Firebird 3 where it is missing, starts it, and (re)creates the PIP database from
# src/PIP/PIP.sql, owned by the user that App.config names. Run as root.
set -e
cd "$(dirname "$0")"
DB=/var/lib/firebird/3.0/data/pip.fdb
if [ ! -x /usr/sbin/fbguard ] || ! command -v isql-fb >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq firebird3.0-server firebird3.0-utils
fi
if ! pidof fbguard >/dev/null; then
  mkdir -p /run/firebird3.0
  chown firebird:firebird /run/firebird3.0
  su firebird -s /bin/sh -c "/usr/sbin/fbguard -daemon -forever"
fi
. /etc/firebird/3.0/SYSDBA.password
for i in $(seq 30); do
  gsec -user SYSDBA -password "$ISC_PASSWORD" -display >/dev/null 2>&1 && break
  sleep 1
done
gsec -user SYSDBA -password "$ISC_PASSWORD" -display PIP | grep -q PIP ||
  gsec -user SYSDBA -password "$ISC_PASSWORD" -add PIP -pw pip
rm -f "$DB"
# Created through the embedded engine, so that PIP owns it without the right to create databases.
echo "CREATE DATABASE '$DB' USER 'PIP' DEFAULT CHARACTER SET UTF8;" |
  su firebird -s /bin/sh -c "ISC_USER= ISC_PASSWORD= isql-fb -q"
ISC_USER= ISC_PASSWORD= isql-fb -q -bail -user PIP -password pip -i src/PIP/PIP.sql "localhost:$DB"
echo "PIP database ready: localhost:$DB"
