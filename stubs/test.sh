#!/bin/bash
# Builds the programs and the tests, sets up the stand-ins (stubs/setup.sh) and runs the tests; when
# DISPLAY is unset they get an Xvfb display of their own with the stand-in shell (stubs/shell.sh).
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
dotnet build "$ROOT/tests/nSpaces.Tests/nSpaces.Tests.csproj" -nologo -v q
"$ROOT/stubs/setup.sh" > /dev/null
export MONO_IOMAP=all ONYEYIRI_SHELL="$ROOT/stubs/shell.sh" LD_PRELOAD="$ROOT/bin/libwin32.so"
if [ -z "$DISPLAY" ]; then
    n=20
    while [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1280x800x24 > /dev/null 2>&1 &
    XVFB=$!
    export DISPLAY=:$n
    while [ ! -e /tmp/.X11-unix/X$n ]; do sleep 0.2; done
    "$ROOT/stubs/shell.sh" > /dev/null 2>&1 &
    SHELL_PID=$!
    trap 'kill $SHELL_PID $XVFB 2>/dev/null' EXIT
    sleep 1
fi
dotnet test "$ROOT/tests/nSpaces.Tests/nSpaces.Tests.csproj" --no-build "$@"
