#!/usr/bin/env bash
# Stand-in for SQL Server: installs and starts MariaDB on this machine, creates the user that the
# ServerConnectionString setting names, and loads sql/SyncSamplesDb.sql afresh.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start
    for _ in $(seq 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

# The server listens on the loopback address only (Debian's default bind-address).
mariadb <<'SQL'
CREATE USER IF NOT EXISTS 'sync'@'%' IDENTIFIED BY 'sync';
CREATE USER IF NOT EXISTS 'sync'@'localhost' IDENTIFIED BY 'sync';
GRANT ALL PRIVILEGES ON dbo.* TO 'sync'@'%', 'sync'@'localhost';
GRANT ALL PRIVILEGES ON Sales.* TO 'sync'@'%', 'sync'@'localhost';
DROP DATABASE IF EXISTS dbo;
DROP DATABASE IF EXISTS Sales;
SQL
mariadb < sql/SyncSamplesDb.sql
