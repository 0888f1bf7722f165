#!/usr/bin/env bash
# Installs, builds, starts the web application on port 8081 for the tests, runs them, then stops it.
set -e
cd "$(dirname "$0")"
./build.sh
PORT=8081 ./start.sh --no-build > /dev/null 2>&1 &
SERVER_PID=$!
trap 'kill $SERVER_PID 2>/dev/null; wait $SERVER_PID 2>/dev/null || true' EXIT
export PHOTOEDITOR_URL=http://127.0.0.1:8081/
for i in $(seq 1 60); do
  curl -s -o /dev/null "${PHOTOEDITOR_URL}Default.aspx" && break
  sleep 2
done
dotnet test tests/PhotoEditor.Tests --no-build -nologo
