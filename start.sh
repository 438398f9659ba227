#!/usr/bin/env bash
# Builds the site and serves src/ on http://127.0.0.1:8080/certificados.aspx until stopped.
set -e
cd "$(dirname "$0")"
dotnet build src
prefix=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$prefix"' EXIT
trap exit INT TERM
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$prefix" -e stderr -c "$PWD/nginx.conf" &
echo "Site: http://127.0.0.1:8080/certificados.aspx"
wait
