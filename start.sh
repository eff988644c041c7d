#!/usr/bin/env bash
# Starts the app on the device stand-in (stubs/Host), its data kept in the folder given
# (default: device-data), and takes typed commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
data=$(realpath -m "${1:-device-data}")
dotnet build stubs/Host/Host.csproj -nologo -v quiet >/dev/null
exec dotnet stubs/Host/bin/Debug/net10.0/Host.dll --data "$data"
