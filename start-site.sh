#!/usr/bin/env bash
# Starts the site in the foreground: fastcgi-mono-server4 serves the web root 001_syveNex/web over
# FastCGI, and nginx in front of it answers on http://127.0.0.1:${SITE_PORT:-8080}/.
# SITE_ROOT serves another copy of the web root. Build first (see README.md). Stop with Ctrl-C; both processes end with this script.
set -eu
root="${SITE_ROOT:-$(cd "$(dirname "$0")" && pwd)/001_syveNex/web}"
port="${SITE_PORT:-8080}"
fcgi_port="${FASTCGI_PORT:-9000}"
run="$(mktemp -d "${TMPDIR:-/tmp}/syvenex-site.XXXXXX")"
mkdir -p "$run/tmp"

cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    client_max_body_size 20m;
    charset utf-8;
    server {
        listen 127.0.0.1:$port;
        server_name 127.0.0.1;
        location / {
            root $root;
            index index.aspx;
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

# The zip tool's paths are written with backslashes; Mono maps them with MONO_IOMAP.
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:"$fcgi_port" /printlog=false &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fcgi 2>/dev/null; wait 2>/dev/null; rm -rf "$run"' EXIT INT TERM
echo "site: http://127.0.0.1:$port/"
wait -n $web $fcgi
