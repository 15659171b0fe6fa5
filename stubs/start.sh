#!/bin/bash
# Starts the tray program on Linux: builds both programs, sets up the stand-ins (stubs/setup.sh) and,
# when DISPLAY is unset, starts an Xvfb display with the stand-in shell (stubs/shell.sh) first.
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
dotnet build "$ROOT/002_BSHotkeyHookService/BriririxService.csproj" -nologo -v q
"$ROOT/stubs/setup.sh" > /dev/null
export MONO_IOMAP=all ONYEYIRI_SHELL="$ROOT/stubs/shell.sh" LD_PRELOAD="$ROOT/bin/libwin32.so"
if [ -z "$DISPLAY" ]; then
    n=10
    while [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1280x800x24 > /dev/null 2>&1 &
    export DISPLAY=:$n
    while [ ! -e /tmp/.X11-unix/X$n ]; do sleep 0.2; done
    "$ROOT/stubs/shell.sh" > /dev/null 2>&1 &
    sleep 1
    echo "The tray program runs on display :$n (look: import -display :$n -window root shot.png)"
fi
exec mono "$ROOT/bin/nSpaces.exe"
