#!/usr/bin/env bash
# Builds every project and runs the tests under mono with xunit's console runner.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ExameAnalysis.slnx -nologo -v q
dotnet build stubs/SqlServer -c Release -nologo -v q -o "$PWD/stubs/SqlServer/bin/out"
dotnet build tests/Tests.csproj -nologo -v q
export MONO_IOMAP=all
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
