#!/usr/bin/env bash
# Stands in for a FileMaker server's ODBC side: starts PostgreSQL on 127.0.0.1:5432 (data in
# /tmp/bellevex-pg) with the database "bellevex" set up by setup.sql. Needs Debian's postgresql,
# unixodbc and odbc-postgresql. Then, in the shell that runs the program or the tests:
#   export ODBCSYSINI=<this folder> LD_LIBRARY_PATH=<the folder of psqlodbcw.so>
# (env.sh beside this file does that).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=/tmp/bellevex-pg
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ ! -f "$data/PG_VERSION" ]; then
    mkdir -p "$data"
    [ "$(id -u)" = 0 ] && chown postgres "$data"
    as_postgres "$bin/initdb" -D "$data" -A trust -U postgres >/dev/null
fi
if ! as_postgres "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
    # A cluster that Debian's package started would hold the port.
    if command -v pg_lsclusters >/dev/null; then
        pg_lsclusters -h | awk '$4 == "online" { print $1, $2 }' | while read -r version cluster; do pg_ctlcluster "$version" "$cluster" stop; done
    fi
    as_postgres "$bin/pg_ctl" -D "$data" -o "-p 5432 -k /tmp -c listen_addresses=127.0.0.1" -l "$data/log" -w start >/dev/null
fi
psql -q -h 127.0.0.1 -U postgres -tc "SELECT 1 FROM pg_database WHERE datname='bellevex'" | grep -q 1 \
    || psql -q -h 127.0.0.1 -U postgres -c "CREATE DATABASE bellevex"
psql -q -h 127.0.0.1 -U postgres -d bellevex -v ON_ERROR_STOP=1 -f "$here/setup.sql" 2>&1 | grep -v NOTICE || true
echo "PostgreSQL for FileMaker ODBC on 127.0.0.1:5432, database bellevex"
