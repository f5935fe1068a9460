#!/bin/bash
# Przykładowa baza: uruchamia lokalny PostgreSQL, zakłada (jeśli brak) rolę i bazę "las"
# i wczytuje sample/las.sql. Uruchamiać jako root po "apt-get install postgresql".
# Rola i hasło z PGUSER/PGPASSWORD (domyślnie taksator/taksator), port z PGPORT (5432).
set -euo pipefail
cd "$(dirname "$0")"
user="${PGUSER:-taksator}"
password="${PGPASSWORD:-taksator}"
port="${PGPORT:-5432}"
host="${PGHOST:-localhost}"

# Klastry, które nie działają, są uruchamiane.
pg_lsclusters -h | while read -r version cluster _ status _; do
    [ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
done

# Rola i baza (hasło przez stdin, nie w wierszu poleceń).
su postgres -c "psql -X -q -v ON_ERROR_STOP=1 -h /var/run/postgresql -p $port -U postgres -d postgres" <<SQL
\set user '$user'
\set password '$password'
SELECT format('CREATE ROLE %I LOGIN', :'user') WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = :'user') \gexec
ALTER ROLE :"user" LOGIN PASSWORD :'password';
SELECT format('CREATE DATABASE las OWNER %I ENCODING ''UTF8'' TEMPLATE template0', :'user')
    WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'las') \gexec
SQL

# Tabele należą do roli programu (program tworzy i usuwa TEMP_AROD_CUE).
PGPASSWORD="$password" psql -X -q -v ON_ERROR_STOP=1 -h "$host" -p "$port" -U "$user" -d las -f las.sql
echo "Baza las gotowa (rola $user, $host:$port)."
