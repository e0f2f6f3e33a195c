#!/usr/bin/env bash
# Starts the game-server stand-in on 127.0.0.1 and the game beside it; the player's actions come from standard
# input, one a line (see README). The first argument is the save folder (default: save).
set -euo pipefail
cd "$(dirname "$0")"
port=${CRICKET_SERVER_PORT:-5080}
dotnet build -nologo -v q "-clp:NoSummary;ErrorsOnly" stubs/GameServer/GameServer.csproj >&2
dotnet build -nologo -v q "-clp:NoSummary;ErrorsOnly" host/Host.csproj >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
CRICKET_API_HOST="http://127.0.0.1:$port" dotnet host/bin/Debug/net10.0/CricketHost.dll "${1:-save}"
