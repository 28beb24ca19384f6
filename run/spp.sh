#!/usr/bin/env bash
# Starts or stops SPP on http://127.0.0.1:8080: nginx in front of fastcgi-mono-server4, and a local
# SMTP sink on 127.0.0.1:2525 whose messages land in run/.state/mail.log.
# Usage: bash run/spp.sh start | stop
set -u
repo=$(cd "$(dirname "$0")/.." && pwd)
state=$repo/run/.state
app=$repo/003_PelmeTroSPPCustomPages/src

stop() {
  for name in nginx mono smtp; do
    f=$state/$name.pid
    [ -f "$f" ] || continue
    pid=$(cat "$f")
    kill "$pid" 2>/dev/null
    for _ in 1 2 3 4 5 6 7 8 9 10; do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -9 "$pid" 2>/dev/null
    rm -f "$f"
  done
  rm -f "$state/mono.sock"
}

start() {
  stop
  mkdir -p "$state/tmp"
  : > "$state/mail.log"
  (cd "$state" && exec python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >> "$state/mail.log" 2>&1) &
  echo $! > "$state/smtp.pid"
  # the themes setting is a path relative to the application root, so mono runs there
  (cd "$app" && exec mono /usr/lib/mono/4.5/fastcgi-mono-server4.exe /applications=/:"$app" \
      /socket=unix:"$state/mono.sock" > "$state/mono.log" 2>&1) &
  echo $! > "$state/mono.pid"
  for _ in $(seq 1 50); do [ -S "$state/mono.sock" ] && break; sleep 0.2; done
  chmod 666 "$state/mono.sock" 2>/dev/null
  nginx -p "$repo/" -c run/nginx.conf || { stop; exit 1; }
  echo "SPP is running at http://127.0.0.1:8080/ (mail: $state/mail.log)"
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: bash run/spp.sh start|stop"; exit 2 ;;
esac
