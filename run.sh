#!/bin/bash
# Compila o site e o stand-in do SQL Server e serve o site em http://127.0.0.1:8080/ até ser interrompido
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
dotnet build stubs/SqlServer -v q -nologo -o stubs/SqlServer/bin
# Pasta temporária para o pid, os logs e os arquivos temporários do nginx, fora do repositório
tmp=$(mktemp -d)
chmod 755 "$tmp"
mkdir "$tmp/logs"
ln -s "$PWD/src" "$tmp/src"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$tmp"' EXIT
trap 'exit 0' INT TERM
dotnet stubs/SqlServer/bin/SqlServer.dll src/App_Data/Escola.sql &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$tmp" -c "$PWD/nginx.conf" &
wait -n
