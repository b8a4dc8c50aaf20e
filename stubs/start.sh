#!/usr/bin/env bash
# Starts the updater against stand-ins, as a user would: builds it, lays out the run folder run/app
# (updater.exe at 1.0.0.0, its .config pointed at the local server, the stand-in Amouzesh.exe at 1.0.0.0)
# and the server folder run/server/AppsUpdate/main (AmUp, Release.exe at 1.1.0.0, updater.exe at 1.0.0.1),
# serves it with python3's http.server on 127.0.0.1, and stops the server when the updater ends.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8765}
app=run/app srv=run/server/AppsUpdate/main
rm -rf run && mkdir -p $app $srv

dotnet build src -p:FileVersion=1.0.0.0 -o run/updater-1.0.0.0
dotnet build src -p:FileVersion=1.0.0.1 -o run/updater-1.0.0.1
dotnet build stubs -p:FileVersion=1.0.0.0 -o run/Amouzesh-1.0.0.0
dotnet build stubs -p:FileVersion=1.1.0.0 -o run/Amouzesh-1.1.0.0
cp run/updater-1.0.0.0/updater.exe run/updater-1.0.0.0/updater.exe.config run/Amouzesh-1.0.0.0/Amouzesh.exe $app
sed -i "s|value=\"[^\"]*\"|value=\"http://127.0.0.1:$port/AppsUpdate/main/\"|" $app/updater.exe.config
cp run/updater-1.0.0.1/updater.exe $srv/updater.exe
cp run/Amouzesh-1.1.0.0/Amouzesh.exe $srv/Release.exe

# AmUp: the application's version, Release.exe's SHA1, the updater's version, updater.exe's SHA1.
sha1() { sha1sum "$1" | cut -c1-40 | tr a-f A-F; }
printf '%s\n' 1.1.0.0 "$(sha1 $srv/Release.exe)" 1.0.0.1 "$(sha1 $srv/updater.exe)" > $srv/AmUp

python3 -m http.server $port --bind 127.0.0.1 --directory run/server &
trap 'kill $!' EXIT
cd $app && MONO_IOMAP=all mono updater.exe
# After a self-update the updater has restarted itself as a new process: wait for that one too.
while pgrep -f "$PWD/updater.exe" > /dev/null; do sleep 1; done
