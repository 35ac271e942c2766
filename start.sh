#!/usr/bin/env bash
# Builds the program, starts the office server stand-in on 127.0.0.1:${PORT:-8089} and starts the
# program, under the user's X display or under xvfb-run where there is none.
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-8089}"
dotnet build NorviTor.slnx -nologo -v q
# GPS assistance data comes from the stand-in server (setting EphemerisUrl, kept in the Mono registry).
reg="$HOME/.mono/registry/CurrentUser/software/norvitor"
mkdir -p "$reg"
[ -f "$reg/values.xml" ] || echo '<values></values>' > "$reg/values.xml"
grep -q 'name="EphemerisUrl"' "$reg/values.xml" || sed -i "s|</values>|<value name=\"EphemerisUrl\" type=\"string\">http://127.0.0.1:$PORT/eeservice/packedephemeris.ee</value></values>|" "$reg/values.xml"
mono stubs/OfficeServer/bin/Debug/net48/OfficeServer.exe "$PORT" &
server=$!
trap 'kill $server 2>/dev/null' EXIT INT TERM
exe=NorviTor/bin/Debug/net48/NorviTor.exe
if [ -n "${DISPLAY:-}" ]; then mono --debug "$exe"; else xvfb-run -a mono --debug "$exe"; fi
