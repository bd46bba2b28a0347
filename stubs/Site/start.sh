#!/usr/bin/env bash
# Stand-in SharePoint web front end: serves the built site folder (out/site, made by `dotnet build`)
# at http://127.0.0.1:PORT/sites/quavator/ through Debian's fastcgi-mono-server4 behind nginx, in the
# foreground until stopped (SIGTERM or Ctrl-C stops both servers).
set -eu
port=${1:-8080}
here=$(cd "$(dirname "$0")" && pwd)
site=$(cd "$here/../../out/site" && pwd)
run=$(mktemp -d /tmp/quavator-site.XXXXXX)
sock="$run/mono.sock"
sed -e "s|@PORT@|$port|g" -e "s|@RUN@|$run|g" -e "s|@SOCK@|$sock|g" "$here/nginx.conf" > "$run/nginx.conf"
fastcgi-mono-server4 "/applications=/sites/quavator:$site" "/socket=unix:$sock" "/logfile=$run/mono.log" &
mono_pid=$!
nginx_pid=
trap 'kill $mono_pid $nginx_pid 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
# nginx's workers may run as another user: they must be able to open the socket.
chmod 755 "$run"
for _ in $(seq 100); do [ -S "$sock" ] && break; sleep 0.1; done
chmod 666 "$sock"
nginx -c "$run/nginx.conf" -p "$run" &
nginx_pid=$!
echo "Serving $site at http://127.0.0.1:$port/sites/quavator/"
wait -n $mono_pid $nginx_pid
