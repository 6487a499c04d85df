#!/usr/bin/env bash
# Builds and starts ExameAnalysis on 127.0.0.1: the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 with the web root, and nginx in front of it. `./start.sh stop` stops them.
# Ports and folders can be set: SQL_PORT (must match Web.config), WEB_PORT, FCGI_PORT, RUN_DIR, WEB_ROOT.
set -euo pipefail
cd "$(dirname "$0")"
RUN_DIR=${RUN_DIR:-$PWD/run}
WEB_ROOT=${WEB_ROOT:-$PWD/004_ExameAnalysis/src}
SQL_PORT=${SQL_PORT:-14330}
WEB_PORT=${WEB_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
export MONO_IOMAP=all

stop() {
  for name in nginx fastcgi sqlserver; do
    if [ -f "$RUN_DIR/$name.pid" ]; then
      kill "$(cat "$RUN_DIR/$name.pid")" 2>/dev/null || true
      rm -f "$RUN_DIR/$name.pid"
    fi
  done
}

wait_port() {
  for _ in $(seq 1 120); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "nothing listens on port $1" >&2
  return 1
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop
mkdir -p "$RUN_DIR/nginx"

if [ "${SKIP_BUILD:-}" != 1 ]; then
  dotnet build ExameAnalysis.slnx -nologo -v q
  dotnet build stubs/SqlServer -c Release -nologo -v q -o "$PWD/stubs/SqlServer/bin/out"
fi

dotnet stubs/SqlServer/bin/out/SqlServer.dll --port "$SQL_PORT" --db "$RUN_DIR/ExamAnalysis.db" \
  --schema 005_SQLServerDAL/ExamAnalysis.sql > "$RUN_DIR/sqlserver.log" 2>&1 &
echo $! > "$RUN_DIR/sqlserver.pid"
wait_port "$SQL_PORT"

fastcgi-mono-server4 /applications=/:"$WEB_ROOT" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
  > "$RUN_DIR/fastcgi.log" 2>&1 &
echo $! > "$RUN_DIR/fastcgi.pid"
wait_port "$FCGI_PORT"

cat > "$RUN_DIR/nginx/nginx.conf" <<CONF
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $RUN_DIR/nginx/body;
  fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
  proxy_temp_path $RUN_DIR/nginx/proxy;
  uwsgi_temp_path $RUN_DIR/nginx/uwsgi;
  scgi_temp_path $RUN_DIR/nginx/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $WEB_ROOT;
    index Login.aspx;
    location ~ \.(js|css|png|gif|jpg|ico|html)\$ { }
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$RUN_DIR/nginx/nginx.conf"
wait_port "$WEB_PORT"
echo "ExameAnalysis: http://127.0.0.1:$WEB_PORT/Login.aspx"
