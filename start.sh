#!/usr/bin/env bash
# Starts the site on 127.0.0.1: fastcgi-mono-server4 behind nginx, with a fresh SQLite database
# made from App_Data/Schema.sql where none exists. Prints the site's address.
#   ./start.sh [port] [webroot]     start (port 8080, webroot src/Dranero.SourceSharp/Service)
#   ./start.sh stop [webroot]       stop
set -e
here=$(cd "$(dirname "$0")" && pwd)
if [ "$1" = stop ]; then
	run=$(cd "${2:-$here/src/Dranero.SourceSharp/Service}" && pwd)/App_Data/run
	for pid in "$run"/*.pid; do [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true; rm -f "$pid"; done
	exit 0
fi
port=${1:-8080}
root=$(cd "${2:-$here/src/Dranero.SourceSharp/Service}" && pwd)
run=$root/App_Data/run
[ -f "$root/bin/Dranero.SourceSharp.Service.dll" ] || dotnet build "$here/Backend.sln" -v q
mkdir -p "$run"
[ -f "$root/App_Data/SourceSharp.db" ] || sqlite3 "$root/App_Data/SourceSharp.db" < "$root/App_Data/Schema.sql"
sed "s|PORT|$port|g; s|ROOT|$root|g; s|RUN|$run|g" "$root/nginx.conf" > "$run/nginx.conf"
rm -f "$run/fastcgi.sock"
nohup fastcgi-mono-server4 /applications=/:"$root" /socket=unix:"$run/fastcgi.sock" > "$run/mono.log" 2>&1 &
echo $! > "$run/mono.pid"
nginx -c "$run/nginx.conf" -g "user root;"
for i in $(seq 1 120); do
	curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" && echo "http://127.0.0.1:$port/" && exit 0
	sleep 1
done
echo "the site did not answer; see $run/mono.log" >&2
exit 1
