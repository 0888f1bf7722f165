#!/usr/bin/env bash
# Installs, builds and serves the editor at http://127.0.0.1:${PORT:-8080}/ until stopped
# (fastcgi-mono-server4 behind nginx). With --no-build it only serves.
set -e
cd "$(dirname "$0")"
[ "$1" = "--no-build" ] || ./build.sh
PORT=${PORT:-8080}
FCGI_PORT=$((PORT + 1000))
WEB=$PWD/001_AurigmaPhotoEditor/web
RUN=$PWD/.run/$PORT
mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi;
  scgi_temp_path $RUN/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $WEB;
    location / {
      index Default.aspx;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
FCGI_PID=$!
nginx -c "$RUN/nginx.conf" -g 'daemon off;' &
NGINX_PID=$!
trap 'kill $NGINX_PID $FCGI_PID 2>/dev/null; wait' EXIT INT TERM
echo "Serving http://127.0.0.1:$PORT/"
wait
