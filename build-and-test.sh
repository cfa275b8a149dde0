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
rc=0
# One test host at a time, each running its tests one after another: Mono 6.8 has crashed with
# SIGSEGV when several test hosts, or several test classes in one host, load types side by side.
# A host that still crashes is run once more.
for proj in $(grep -oE 'tests\\[^"]+\.Tests\.csproj' MakeST.sln | tr '\\' /); do
  for attempt in 1 2; do
    out=$(dotnet test "$proj" --no-build -nologo -- xUnit.ParallelizeTestCollections=false 2>&1)
    prc=$?
    grep -q "Test host process crashed" <<<"$out" || break
  done
  echo "$out"
  echo "$out" >>"$log"
  [ "$prc" -eq 0 ] || rc=$prc
done
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
