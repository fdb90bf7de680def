#!/usr/bin/env bash
# Builds the whole solution, starts the stand-in servers, runs every test under Mono, stops the servers.
# Exits non-zero when the build or a test fails.
set -u
cd "$(dirname "$0")/.."
dotnet build Program.sln -nologo -v q || exit 1
bash stubs/servers.sh start || exit 1
trap 'bash stubs/servers.sh stop' EXIT
MONO_IOMAP=all mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Program.Tests/bin/Debug/net48/Program.Tests.dll -noshadow -xml run/test-results.xml
status=$?
passed=$(grep -o 'passed="[0-9]*"' run/test-results.xml | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' run/test-results.xml | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
