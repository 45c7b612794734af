#!/usr/bin/env bash
# Serves this folder (Web.config, Default.aspx, bin/getpicture.dll) on http://127.0.0.1:PORT/ :
# Mono's fastcgi-mono-server4 runs the ASP.NET site, nginx on loopback passes every request to it.
# Stops both on Ctrl-C or SIGTERM.   Usage: 005_getpicture/serve.sh [port]   (default 8005)
set -eu
site=$(cd "$(dirname "$0")" && pwd)
port=${1:-8005}
run=$(mktemp -d /tmp/getpicture.XXXXXX)
mono_pid= nginx_pid=
stop() { trap - INT TERM EXIT; kill $nginx_pid $mono_pid 2>/dev/null || true; wait; rm -rf "$run"; exit $1; }
trap "stop 0" INT TERM
trap "stop 1" EXIT
cat > "$run/nginx.conf" <<CONF
daemon off;
master_process off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path $run; fastcgi_temp_path $run; proxy_temp_path $run; scgi_temp_path $run; uwsgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
fastcgi-mono-server4 --applications=/:"$site" --root="$site" --socket=unix:"$run/fastcgi.sock" &
mono_pid=$!
while [ ! -S "$run/fastcgi.sock" ] && kill -0 "$mono_pid" 2>/dev/null; do sleep 0.2; done
nginx -e stderr -c "$run/nginx.conf" &
nginx_pid=$!
echo "getpicture: http://127.0.0.1:$port/Default.aspx (Ctrl-C stops)"
wait -n
