#!/usr/bin/env bash
# Stand-in for the site's Oracle server: starts a local PostgreSQL with Debian's orafce extension,
# creates the role and database named in MGMTDASHBOARD_DB (Oracle form
# "Data Source=host:port/database;User Id=..;Password=.."), and loads the stand-in's setup file and
# sql/schema.sql afresh. Installs what is missing first (PostgreSQL, orafce, Mono).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
top=$(dirname "$here")
db=${MGMTDASHBOARD_DB:-"Data Source=localhost:5432/mgmtdashboard;User Id=mgmtdashboard;Password=mgmtdashboard"}
field() { printf '%s' "$db" | tr ';' '\n' | sed -n "s/^ *$1 *= *//Ip" | head -n 1; }
source=$(field 'Data Source'); user=$(field 'User Id'); password=$(field 'Password')
port=${source#*:}; port=${port%%/*}; name=${source#*/}

missing=()
command -v pg_ctlcluster >/dev/null || missing+=(postgresql)
[ -e /usr/share/postgresql/15/extension/orafce.control ] || missing+=(postgresql-15-orafce)
command -v mono >/dev/null || missing+=(mono-complete)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${missing[@]}"
fi

cluster=$(pg_lsclusters -h | awk 'NR==1 {print $1" "$2}')
if [ -z "$cluster" ]; then pg_createcluster 15 main; cluster="15 main"; fi
[ "$(pg_lsclusters -h | awk 'NR==1 {print $3}')" = "$port" ] || pg_conftool $cluster set port "$port"
pg_ctlcluster $cluster start 2>/dev/null || pg_ctlcluster $cluster status >/dev/null

as_postgres() { su postgres -c "psql -v ON_ERROR_STOP=1 -q -p $port $*"; }
as_postgres "-c \"DROP DATABASE IF EXISTS \\\"$name\\\"\""
as_postgres "-c \"DO \\\$\\\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$user') THEN CREATE ROLE \\\"$user\\\" LOGIN; END IF; END \\\$\\\$\""
as_postgres "-c \"ALTER ROLE \\\"$user\\\" LOGIN PASSWORD '$password'\""
as_postgres "-c \"CREATE DATABASE \\\"$name\\\" OWNER \\\"$user\\\"\""
as_postgres "-d \"$name\" -c \"CREATE EXTENSION orafce\""
# The setup file (functions, casts and operators of the oracle schema) needs the superuser; the
# schema's objects are owned by the application's role and made in public. Both load with the
# site's date settings and orafce's types (date, varchar2) ahead of PostgreSQL's.
export PGOPTIONS="-c search_path=public,oracle,pg_catalog -c DateStyle=ISO,DMY -c orafce.nls_date_format=DD/MM/YYYY"
as_postgres "-d \"$name\"" < "$here/oracle_setup.sql"
PGPASSWORD=$password psql -v ON_ERROR_STOP=1 -q -h localhost -p "$port" -U "$user" -d "$name" -f "$top/sql/schema.sql"
echo "postgres.sh: database $name ready on port $port"
