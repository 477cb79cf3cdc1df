#!/usr/bin/env bash
# Starts both sites on 127.0.0.1 and serves them until stopped (Ctrl+C):
#   UserHandlerWeb  http://127.0.0.1:${USER_PORT:-8080}/
#   Game.FrontWeb   http://127.0.0.1:${FRONT_PORT:-8081}/
# It builds both sites, creates src/UserHandlerWeb/App_Data/ObteVel.db from ObteVel.sql when the
# database is missing, and runs one fastcgi-mono-server4 (port ${FASTCGI_PORT:-9000}) behind nginx.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
user_port=${USER_PORT:-8080}
front_port=${FRONT_PORT:-8081}
fastcgi_port=${FASTCGI_PORT:-9000}

dotnet build "$root/Sites.sln" -nologo -v q

app_data=$root/src/UserHandlerWeb/App_Data
if [ ! -f "$app_data/ObteVel.db" ]; then
    sqlite3 "$app_data/ObteVel.db" < "$app_data/ObteVel.sql"
fi

run=$(mktemp -d)
sed -e "s#__ROOT__#$root#g" -e "s#__USER_PORT__#$user_port#g" \
    -e "s#__FRONT_PORT__#$front_port#g" -e "s#__FASTCGI_PORT__#$fastcgi_port#g" \
    "$root/host/nginx.conf" > "$run/nginx.conf"

fastcgi-mono-server4 /socket=tcp:127.0.0.1:$fastcgi_port \
    /applications=127.0.0.1:$user_port:/:$root/src/UserHandlerWeb,127.0.0.1:$front_port:/:$root/src/Game/FrontWeb &
mono_pid=$!
trap 'kill $mono_pid 2>/dev/null; rm -rf "$run"' EXIT

echo "UserHandlerWeb: http://127.0.0.1:$user_port/  Game.FrontWeb: http://127.0.0.1:$front_port/"
nginx -p "$run" -c "$run/nginx.conf"
