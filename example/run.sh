#!/usr/bin/env bash
# Starts the game: builds it, serves the update and statistics files on 127.0.0.1 (their
# requests show in the console), starts the game servers' stand-ins (TCP on SOCKET_SERVER_PORT,
# UDTLH on UDTLH_SERVER_PORT) and runs the host example under Mono. Lines typed on standard
# input reach the game ("click NAME", "quit").
set -e
cd "$(dirname "$0")/.."
PORT="${PORT:-8765}"
dotnet build example/Example.csproj -v q -nologo >/dev/null
dotnet build stubs/GameServers/GameServers.csproj -v q -nologo >/dev/null
python3 -m http.server "$PORT" --bind 127.0.0.1 --directory example/server >/dev/null &
SERVER=$!
export SOCKET_SERVER_PORT="${SOCKET_SERVER_PORT:-8766}"
export UDTLH_SERVER_PORT="${UDTLH_SERVER_PORT:-8767}"
mono stubs/GameServers/bin/Debug/net48/GameServers.exe &
GAME_SERVERS=$!
trap 'kill $SERVER $GAME_SERVERS 2>/dev/null' EXIT
sleep 0.5
export GAME_SERVER_URL="http://127.0.0.1:$PORT"
export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-$PWD/example/PersistentData}"
export UNITY_STREAMING_ASSETS_PATH="$PWD/src/StreamingAssets"
export UNITY_RESOURCES_PATH="$PWD/src/Resources"
mono example/bin/Debug/net48/Example.exe
