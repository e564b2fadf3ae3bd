#!/usr/bin/env bash
# Builds and serves the site folder (SITE, default src) at http://127.0.0.1:PORT/UI.Sign.Web/
# (PORT, default 8080) through fastcgi-mono-server4 behind nginx, until stopped.
set -e
cd "$(dirname "$0")"
SITE=$(realpath "${SITE:-src}")
PORT=${PORT:-8080}
FCGI_PORT=$((PORT + 1000))
dotnet build "$SITE" -nologo -v q
[ -f "$SITE/App_Data/HPAGFC.db" ] || sqlite3 "$SITE/App_Data/HPAGFC.db" < "$SITE/App_Data/Sign.sql"

RUN=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' TERM INT
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    charset utf-8;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/UI.Sign.Web:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT &
nginx -c "$RUN/nginx.conf" &
echo "serving http://127.0.0.1:$PORT/UI.Sign.Web/FrmSignProxy.aspx"
wait -n
