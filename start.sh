#!/usr/bin/env bash
# Starts the expense page: MariaDB (if not running), database pos, the build, fastcgi-mono-server4 and nginx.
# Logs and pids go to .run/; stop with: kill $(cat .run/*.pid) && rm -f .run/*.pid
set -eu
cd "$(dirname "$0")"
mkdir -p .run
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >.run/mariadb.log 2>&1
    cp /run/mysqld/mysqld.pid .run/mariadb.pid
fi
mysql -e "CREATE DATABASE IF NOT EXISTS pos; CREATE USER IF NOT EXISTS pos@localhost IDENTIFIED BY 'pos'; GRANT ALL ON pos.* TO pos@localhost;"
mysql pos < db/schema.sql
dotnet build lib -v q -nologo >.run/build.log || { cat .run/build.log; exit 1; }
fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:9000 >.run/fastcgi.log 2>&1 &
echo $! >.run/fastcgi.pid
nginx -p "$PWD/" -c nginx.conf
for i in $(seq 60); do curl -sfo /dev/null http://127.0.0.1:8080/src/expenseManage.aspx && break; sleep 1; done
echo "http://127.0.0.1:8080/src/expenseManage.aspx"
