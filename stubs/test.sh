#!/bin/bash
# Builds the programs and the tests, sets up the stand-ins and runs the tests; when DISPLAY is unset
# they get an Xvfb display of their own with the stand-in shell (stubs/env.sh).
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
dotnet build "$ROOT/tests/nSpaces.Tests/nSpaces.Tests.csproj" -nologo -v q
FIRST_DISPLAY=20
. "$ROOT/stubs/env.sh"
[ -n "$STARTED_DISPLAY" ] && trap 'kill $SHELL_PID $XVFB 2>/dev/null' EXIT
dotnet test "$ROOT/tests/nSpaces.Tests/nSpaces.Tests.csproj" --no-build "$@"
