#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it, and creates the database and
# user that the host's connection string names (stubs/Host/appsettings.json). Tests use databases
# whose names start with that database's name, so the user gets them all.
set -euo pipefail
here=$(cd "$(dirname "$0")/.." && pwd)
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null || (mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld && (mysqld_safe >/dev/null 2>&1 &))
  for _ in $(seq 1 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
read -r db user password < <(python3 - "$here/stubs/Host/appsettings.json" <<'PY'
import json, sys
cs = json.load(open(sys.argv[1]))["ConnectionStrings"]["Default"]
kv = {k.strip().lower(): v.strip() for k, v in (p.split("=", 1) for p in cs.split(";") if "=" in p)}
print(kv["database"], kv.get("user id", kv.get("uid")), kv.get("password", kv.get("pwd")))
PY
)
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$db\` DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$password';
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
GRANT ALL PRIVILEGES ON \`${db}%\`.* TO '$user'@'localhost';
GRANT ALL PRIVILEGES ON \`${db}%\`.* TO '$user'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
