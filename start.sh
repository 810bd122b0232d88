#!/usr/bin/env bash
# Installs what is missing, builds, and starts MariaDB, the SQL Server stand-in, fastcgi-mono-server4 and nginx;
# the program then answers on http://127.0.0.1:8080/. Running it again restarts the program's own processes.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
WEB=$ROOT/src/Ixtenex.Asset.WebAPI
RUN=/var/lib/ixtenex-asset
mkdir -p $RUN /var/log/ixtenex-asset

# 1. Debian packages
PKGS="mono-devel libmono-system-web-mvc3.0-cil mono-fastcgi-server4 nginx mariadb-server fonts-dejavu-core curl"
if ! dpkg -s $PKGS >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $PKGS >/dev/null
fi

# 2. Build
dotnet build "$WEB/Ixtenex.Asset.WebAPI.csproj" -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q -c Release -o stubs/SqlServer/bin

# 3. MariaDB, and the database, (re)loaded when it is missing or its files changed
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
SUM=$(cat "$WEB"/Database/*.sql | sha1sum | cut -d' ' -f1)
if [ "$(cat $RUN/database.sha1 2>/dev/null)" != "$SUM" ] || ! mariadb -e "USE IxtenexAsset" 2>/dev/null; then
  mariadb -e "DROP DATABASE IF EXISTS IxtenexAsset; CREATE DATABASE IxtenexAsset;
    CREATE USER IF NOT EXISTS 'ixtenex'@'localhost' IDENTIFIED BY 'ixtenex'; GRANT ALL ON IxtenexAsset.* TO 'ixtenex'@'localhost';"
  for f in "$WEB"/Database/*.sql; do mariadb IxtenexAsset < "$f"; done
  echo "$SUM" > $RUN/database.sha1
fi

# 4. The SQL Server stand-in (127.0.0.1:1433) and the web application (fastcgi on 127.0.0.1:9000)
pkill -f SqlServerStandIn.dll || true
pkill -f fastcgi-mono-server4 || true
sleep 1
nohup dotnet stubs/SqlServer/bin/SqlServerStandIn.dll 1433 > /var/log/ixtenex-asset/sqlserver.log 2>&1 &
nohup fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 > /var/log/ixtenex-asset/fastcgi.log 2>&1 &

# 5. nginx on 127.0.0.1:8080
cat > /etc/nginx/conf.d/ixtenex-asset.conf <<CONF
server {
    listen 127.0.0.1:8080;
    root $WEB;
    client_max_body_size 20m;
    location / {
        include /etc/nginx/fastcgi_params;
        fastcgi_param PATH_INFO "";
        fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        fastcgi_pass 127.0.0.1:9000;
        fastcgi_read_timeout 300;
    }
}
CONF
if pgrep -x nginx >/dev/null; then nginx -s reload; else nginx; fi

for i in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' -m 60 http://127.0.0.1:8080/ || true)
  case $code in 000|502|503|504) ;; *) echo "Ixtenex Asset is up on http://127.0.0.1:8080/"; exit 0 ;; esac
  sleep 1
done
echo "Ixtenex Asset did not answer on http://127.0.0.1:8080/" >&2
exit 1
