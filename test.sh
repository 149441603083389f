#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ProjectFluid.sln -nologo -v q
export MONO_IOMAP=all
log=$(mktemp)
# libgdiplus can corrupt its memory when Mono's finalizer thread frees a font that the window
# thread has drawn with (Mono's own ToolStrip code makes such fonts), and Mono then aborts in
# native code. A run that ends that way is run again, three runs at most.
for run in 1 2 3; do
  rc=0
  # A run that hangs prints its threads (SIGQUIT) and is ended a minute later.
  xvfb-run -a timeout -s QUIT -k 60 1200 mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/ProjectFluid.Tests/bin/Debug/net48/ProjectFluid.Tests.dll -parallel none 2>&1 | tee "$log" || rc=$?
  grep -q "Native Crash Reporting" "$log" || exit $rc
  echo "Mono aborted in native code (libgdiplus); the tests run again."
done
exit 1
