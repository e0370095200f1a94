#!/bin/bash
# Stand-in for an SAP Business One server on HANA, over PostgreSQL: creates the PostgreSQL role and database
# that the Sap.Data.Hana stand-in connects to and loads the *.sql files beside this script (HANA functions,
# schema SBOCOMMON, company schema SBODEMOUS). Runs psql as the postgres OS user; can run again (it reloads).
# The program's HANA connection is then: server localhost:$DB_PORT, user $DB_USER, password $DB_PASSWORD,
# company schema SBODEMOUS. The PostgreSQL database is the one named like the user (Npgsql's default), so keep
# DB_NAME equal to DB_USER or give the program databaseName=$DB_NAME.
set -euo pipefail

DB_USER=sbo
DB_PASSWORD=sbo
DB_NAME=sbo
DB_PORT=5432

here="$(cd "$(dirname "$0")" && pwd)"
# psql runs as the postgres user, who may not read the caller's folder.
cd /

as_postgres() {
    runuser -u postgres -- "$@"
}

psql_admin() {
    as_postgres psql -X -q -v ON_ERROR_STOP=1 -p "$DB_PORT" "$@"
}

if [ "$(psql_admin -d postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER'")" = "1" ]; then
    psql_admin -d postgres -c "ALTER ROLE \"$DB_USER\" WITH LOGIN PASSWORD '$DB_PASSWORD'"
else
    psql_admin -d postgres -c "CREATE ROLE \"$DB_USER\" WITH LOGIN PASSWORD '$DB_PASSWORD'"
fi

if [ "$(psql_admin -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$DB_NAME'")" != "1" ]; then
    psql_admin -d postgres -c "CREATE DATABASE \"$DB_NAME\" OWNER \"$DB_USER\""
fi

# The files run as the role, so it owns what they make.
args=(-d "$DB_NAME" -c "SET client_min_messages = warning" -c "SET ROLE \"$DB_USER\"")
for file in "$here"/*.sql; do
    args+=(-f "$file")
done
psql_admin "${args[@]}"

echo "Loaded $(ls "$here"/*.sql | wc -l) files into database $DB_NAME (user $DB_USER, port $DB_PORT)"
