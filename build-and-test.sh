#!/usr/bin/env bash
# Builds MakeST.sln and runs every test project under Mono; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete || exit 1
fi
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MSBUILDDISABLENODEREUSE=1
dotnet build MakeST.sln -nologo -v:q || exit 1
log=$(mktemp)
# one test host at a time: Mono test hosts started side by side have crashed at start
dotnet test MakeST.sln --no-build -nologo -m:1 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
