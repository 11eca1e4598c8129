#!/usr/bin/env bash
# Starts a throwaway PostgreSQL on a loopback port with db/schema.sql loaded into a new database
# "mela", and prints its connection string; "stop" stops it again and removes its data.
# Usage: scripts/db.sh start|stop. PGPORT (default 55432) and PGWORK, the folder that holds the
# server's data (default a folder under the temporary directory), choose the server.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${PGPORT:-55432}
work=${PGWORK:-${TMPDIR:-/tmp}/mela-pg-$port}
# initdb and pg_ctl refuse root, so as root the server runs as the postgres user.
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

case "${1:-}" in
start)
    if ! ls -d /usr/lib/postgresql/*/bin >/dev/null 2>&1; then
        { apt-get update && apt-get install -y postgresql; } >&2
    fi
    bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
    mkdir -p "$work"
    [ "$(id -u)" != 0 ] || chown postgres "$work"
    as_pg "$bin/initdb" -D "$work/data" -U postgres --auth=trust >/dev/null
    as_pg "$bin/pg_ctl" -D "$work/data" -l "$work/server.log" -w \
        -o "-c listen_addresses=127.0.0.1 -p $port -c unix_socket_directories=''" start >/dev/null
    "$bin/psql" -q -h 127.0.0.1 -p "$port" -U postgres -c "CREATE DATABASE mela" >&2
    "$bin/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres -d mela -f "$root/db/schema.sql" >&2
    echo "Host=127.0.0.1;Port=$port;Username=postgres;Database=mela"
    ;;
stop)
    bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
    as_pg "$bin/pg_ctl" -D "$work/data" -m fast stop >/dev/null || true
    rm -rf "$work"
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
