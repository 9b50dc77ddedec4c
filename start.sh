#!/bin/bash
# Builds and starts the blog on http://127.0.0.1:$PORT/ : the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 and nginx. Ctrl-C stops all three.
# WEB (site root, default ./web), PORT (default 8080) and RUN (work folder) may be set; NOBUILD=1 skips the build.
set -e
cd "$(dirname "$0")"
WEB=$(realpath "${WEB:-web}")
PORT=${PORT:-8080}
RUN=$(realpath -m "${RUN:-.run}")
if [ -z "$NOBUILD" ]; then
    dotnet build src/Ralnelia.Blog.csproj -nologo -v q
    dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
fi
mkdir -p "$RUN" "$WEB/temp" "$WEB/upfile"
DBPORT=$(sed -n 's/.*Data Source=127\.0\.0\.1,\([0-9]*\).*/\1/p' "$WEB/web.config")
sed -e "s|@USER@|$(id -un) $(id -gn)|" -e "s|@RUN@|$RUN|g" -e "s|@WEB@|$WEB|g" -e "s|@PORT@|$PORT|g" conf/nginx.conf > "$RUN/nginx.conf"
rm -f "$RUN/fastcgi.sock"
pids=()
stop() { kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null; exit 0; }
trap stop INT TERM
mono stubs/SqlServer/bin/SqlServer.exe "$DBPORT" "$WEB/App_Data/Ralnelia.db" "$WEB/App_Data/Ralnelia.sql" &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$WEB" /socket=unix:"$RUN/fastcgi.sock" > "$RUN/fastcgi.log" 2>&1 &
pids+=($!)
nginx -p "$RUN" -c "$RUN/nginx.conf" &
pids+=($!)
echo "Ralnelia Blog: http://127.0.0.1:$PORT/  (admin: http://127.0.0.1:$PORT/admin/Default.aspx)"
echo "Admin account: admin@example.com / t123456"
wait
