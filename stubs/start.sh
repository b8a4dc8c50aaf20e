#!/usr/bin/env bash
# Starts the updater against stand-ins, as a user would: builds it, lays out the run folder run/app
# (updater.exe, its .config pointed at the local server, the stand-in Amouzesh.exe at 1.0.0.0) and the
# server folder run/server/AppsUpdate/main (AmUp, Release.exe at 1.1.0.0, updater.exe), serves it with
# python3's http.server on 127.0.0.1, and stops the server when the updater ends.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8765}
app=run/app srv=run/server/AppsUpdate/main
rm -rf run && mkdir -p $app $srv

dotnet build src -o run/updater
dotnet build stubs -p:FileVersion=1.0.0.0 -o run/old
dotnet build stubs -p:FileVersion=1.1.0.0 -o run/new
cp run/updater/updater.exe run/updater/updater.exe.config run/old/Amouzesh.exe $app
sed -i "s|value=\"[^\"]*\"|value=\"http://127.0.0.1:$port/AppsUpdate/main/\"|" $app/updater.exe.config
cp run/updater/updater.exe $srv/updater.exe
cp run/new/Amouzesh.exe $srv/Release.exe

# AmUp: the application's version, Release.exe's SHA1, the updater's version, updater.exe's SHA1.
sha1() { sha1sum "$1" | cut -c1-40 | tr a-f A-F; }
printf '%s\n' 1.1.0.0 "$(sha1 $srv/Release.exe)" 1.0.0.0 "$(sha1 $srv/updater.exe)" > $srv/AmUp

python3 -m http.server $port --bind 127.0.0.1 --directory run/server &
trap 'kill $!' EXIT
cd $app && MONO_IOMAP=all mono updater.exe
