#!/usr/bin/env bash
# Starts the API stand-in (stubs/ApiServer, its state in API-DATA, default api-data) on this
# machine's loopback, then the app on the device stand-in (stubs/Host), its data kept in
# DEVICE-DATA (default device-data); the app takes typed commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
data=$(realpath -m "${1:-device-data}")
api=$(realpath -m "${2:-api-data}")
dotnet build stubs/Host/Host.csproj -nologo -v quiet >/dev/null
dotnet build stubs/ApiServer/ApiServer.csproj -nologo -v quiet >/dev/null
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --state "$api" &
api_pid=$!
trap 'kill $api_pid 2>/dev/null' EXIT
for _ in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null && break
  sleep 0.1
done
dotnet stubs/Host/bin/Debug/net10.0/Host.dll --data "$data"
