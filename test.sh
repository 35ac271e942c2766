#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
log=$(mktemp)
export MONO_ENV_OPTIONS="${MONO_ENV_OPTIONS:---debug}"
# The program keeps its settings in the (Mono) registry under HOME: tests get a HOME of their own.
export NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}" DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}"
export HOME=$(mktemp -d)
# A test still running after 5 minutes ends the run and is named (a dialog nobody answers waits forever).
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test NorviTor.slnx -nologo --blame-hang-timeout 5m 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
sum() { grep -oE "$1: +[0-9]+" "$log" | awk '{s+=$2} END {print s+0}'; }
p=$(sum Passed); f=$(sum Failed); s=$(sum Skipped)
rm -f "$log"
echo "$p passed, $f failed, $s skipped"
if [ "$rc" -eq 0 ] && [ "$p" -eq 0 ]; then echo "no tests ran" >&2; exit 1; fi
exit "$rc"
