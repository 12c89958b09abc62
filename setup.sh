#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it, creates the databases
# restapi and restapi_test (for the tests) with the user that src/appsettings.json names, and loads the schema.
set -e
cd "$(dirname "$0")"
if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    mysqld_safe >/dev/null 2>&1 &
    for i in $(seq 60); do
        mariadb-admin ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS restapi;
CREATE DATABASE IF NOT EXISTS restapi_test;
CREATE USER IF NOT EXISTS 'restapi'@'localhost' IDENTIFIED BY 'restapi';
GRANT ALL ON restapi.* TO 'restapi'@'localhost';
GRANT ALL ON restapi_test.* TO 'restapi'@'localhost';
SQL
mariadb restapi < src/Database/schema.sql
