#!/bin/bash
# Starts the local PostgreSQL cluster (Debian's postgresql package) and creates the role and the
# database that the README's connection string names: UID=dba;PWD=sql;DBN=backend;Host=localhost.
set -euo pipefail
read -r version cluster _ status _ < <(pg_lsclusters -h | head -1)
[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
psql_do() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(psql_do "select 1 from pg_roles where rolname = 'dba'")" = 1 ] || psql_do "create role dba login password 'sql'"
[ "$(psql_do "select 1 from pg_database where datname = 'backend'")" = 1 ] || su postgres -c "createdb -O dba backend"
# The tables and procedures of 010's providers.
PGPASSWORD=sql PGOPTIONS='-c client_min_messages=warning' psql -h localhost -U dba -d backend -q -v ON_ERROR_STOP=1 -f iAnywhere.Web.Security/sql/aspnet.sql
# The message store of 008's messaging client (its default store type).
PGPASSWORD=sql PGOPTIONS='-c client_min_messages=warning' psql -h localhost -U dba -d backend -q -v ON_ERROR_STOP=1 -f iAnywhere.QAnywhere.Client/sql/store.sql
