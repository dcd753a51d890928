#!/usr/bin/env bash
# Stand-in, not part of the service: MariaDB stands in for SQL Server on this machine (the service
# reaches it through MySqlConnector, registered in src/App.config) and mono-service stands in for the
# Windows service manager. Installs what is missing (as root), starts MariaDB, and creates the
# database and user that src/DA.xml names, loading src/Schema.sql, when the database is new.
set -euo pipefail
cd "$(dirname "$0")/.."

need=""
command -v mono-service >/dev/null || need="mono-devel mono-4.0-service"
command -v mysqld_safe >/dev/null || need="$need mariadb-server"
if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    mysqld_safe >/dev/null 2>&1 &
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi

da() { sed -n "s:.*<$1>\(.*\)</$1>.*:\1:p" src/DA.xml; }
db=$(da DataBase); uid=$(da Uid); pwd=$(da Pwd)
if ! mysql -uroot -e "USE \`$db\`" 2>/dev/null; then
    mysql -uroot -e "CREATE DATABASE \`$db\`; CREATE USER IF NOT EXISTS '$uid'@'localhost' IDENTIFIED BY '$pwd'; GRANT ALL ON \`$db\`.* TO '$uid'@'localhost';"
    mysql -uroot "$db" < src/Schema.sql
fi
