#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ProjectFluid.sln -nologo -v q
export MONO_IOMAP=all
# A run that hangs prints its threads (SIGQUIT) and is ended a minute later.
xvfb-run -a timeout -s QUIT -k 60 2700 mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/ProjectFluid.Tests/bin/Debug/net48/ProjectFluid.Tests.dll -parallel none
