#!/usr/bin/env bash
# Starts (start) or stops (stop) the stand-in servers on 127.0.0.1: the Google Sheets API stand-in on 8701, the
# Slack webhook receiver on 8702 and DynamoDB (dynalite) on 8703. Needs `npm ci` run once in stubs/dynamodb.
set -u
cd "$(dirname "$0")/.."
mkdir -p run
case "${1:-}" in
  start)
    node stubs/google-sheets/server.js 8701 > run/sheets.log 2>&1 & echo $! > run/sheets.pid
    node stubs/Slack.Webhooks/receiver.js 8702 > run/slack.log 2>&1 & echo $! > run/slack.pid
    node stubs/dynamodb/start.js 8703 > run/dynamodb.log 2>&1 & echo $! > run/dynamodb.pid
    for i in $(seq 1 100); do
      grep -q "DynamoDB (dynalite) on" run/dynamodb.log && grep -q . run/sheets.log && grep -q . run/slack.log && exit 0
      sleep 0.2
    done
    echo "servers did not start:"; cat run/*.log; bash "$0" stop; exit 1 ;;
  stop)
    for name in sheets slack dynamodb; do
      [ -f run/$name.pid ] && kill "$(cat run/$name.pid)" 2>/dev/null; rm -f run/$name.pid
    done ;;
  *) echo "usage: $0 start|stop"; exit 2 ;;
esac
