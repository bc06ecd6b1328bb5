#!/usr/bin/env bash
# Starts CyveNo on http://127.0.0.1:8080: builds if needed, starts the stand-in servers,
# fastcgi-mono-server4 (Mono's ASP.NET) and nginx. Stop it with ./stop.sh.
set -eo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/run"
mkdir -p "$RUN/nginx-tmp" "$RUN/home" "$RUN/stubs"
cd "$ROOT"

if [ ! -f CyveNo/src/bin/CyveNo.dll ] || [ -n "$(find . -name '*.cs' -newer CyveNo/src/bin/CyveNo.dll -not -path '*/obj/*' -print -quit)" ]; then
  dotnet build CyveNo.sln -nologo -v:q -clp:NoSummary
fi

export HOME="$RUN/home"

STUB_EXE=stubs/CyveNoRemoteServices/bin/Debug/net48/CyveNoRemoteServices.exe
if [ -f "$STUB_EXE" ]; then
  nohup mono "$STUB_EXE" --records "$RUN/stubs" > "$RUN/stubs.log" 2>&1 &
  echo $! > "$RUN/stubs.pid"
fi

nohup fastcgi-mono-server4 --applications=/:"$ROOT/CyveNo/src" --socket=tcp:127.0.0.1:9000 \
  > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

sed "s|@ROOT@|$ROOT|g" deploy/nginx.conf.template > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf"

for i in $(seq 1 60); do
  code=$(curl -s -o /dev/null -w "%{http_code}" http://127.0.0.1:8080/Account/Login || true)
  if [ "$code" = "200" ]; then break; fi
  sleep 1
done
echo "CyveNo is up on http://127.0.0.1:8080/ (logs in $RUN)"
