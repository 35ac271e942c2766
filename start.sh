#!/usr/bin/env bash
# Builds and starts the program, under the user's X display or under xvfb-run where there is none.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build NorviTor.slnx -nologo -v q
exe=002_NorviTor/bin/Debug/net48/NorviTor.exe
if [ -n "${DISPLAY:-}" ]; then exec mono --debug "$exe"; else exec xvfb-run -a mono --debug "$exe"; fi
