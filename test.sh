#!/usr/bin/env bash
# Builds src, stubs, tests and example, then runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
dotnet build example/Example.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
export MONO_IOMAP=all
status=0
rm -f tests/bin/results.xml
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/GalveVel.Tests.dll \
  -noappdomain -xml tests/bin/results.xml "$@" || status=$?
passed=$(grep -o 'passed="[0-9]*"' tests/bin/results.xml | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' tests/bin/results.xml | head -1 | tr -dc 0-9)
echo "xunit: ${passed:-0} passed, ${failed:-0} failed"
exit $status
