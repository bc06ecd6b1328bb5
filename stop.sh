#!/usr/bin/env bash
# Stops what start.sh started.
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/run"
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null
for p in fastcgi stubs; do
  if [ -f "$RUN/$p.pid" ]; then kill "$(cat "$RUN/$p.pid")" 2>/dev/null; rm -f "$RUN/$p.pid"; fi
done
pkill -f "fastcgi-mono-server4.*$ROOT/CyveNo/src" 2>/dev/null
echo "CyveNo stopped."
