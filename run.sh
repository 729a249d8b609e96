#!/usr/bin/env bash
# Starts the company server stand-in and the app together; the app reaches the server through
# HTTP_PROXY. Type the phone's commands (see README) on standard input.
set -euo pipefail
cd "$(dirname "$0")"
port="${FCM_SERVER_PORT:-5080}"
dotnet build FCMNotifications.slnx -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
HTTP_PROXY="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/example.dll
