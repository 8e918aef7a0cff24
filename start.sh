#!/usr/bin/env bash
# Starts the stand-in order server on 127.0.0.1:${1:-8765}, then the program in run/,
# where its settings file OrderPlusCe.ini.txt and its database live. Needs an X display.
set -e
cd "$(dirname "$0")"
port=${1:-8765}
dotnet build -v q src/OrderPlusCe.csproj
dotnet build -v q stubs/OrderServer/OrderServer.csproj
mkdir -p run && cd run
[ -f OrderPlusCe.ini.txt ] || printf 'HOSTIP=127.0.0.1:%s\nSYNCUSR=1\nSYNCPWD=1\n' "$port" > OrderPlusCe.ini.txt
mono ../stubs/OrderServer/bin/Debug/net48/OrderServer.exe "$port" orderserver.db </dev/null &
server=$!
trap 'kill $server' EXIT
MONO_IOMAP=all mono ../src/bin/Debug/net48/OrderPlusCe.exe
