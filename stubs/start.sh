#!/bin/bash
# Starts the tray program on Linux: builds both programs, sets up the stand-ins and, when DISPLAY is
# unset, starts an Xvfb display with the stand-in shell first (stubs/env.sh).
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
dotnet build "$ROOT/BS_Hotkey_Hook_Service/BriririxService.csproj" -nologo -v q
FIRST_DISPLAY=10
. "$ROOT/stubs/env.sh"
[ -n "$STARTED_DISPLAY" ] && echo "The tray program runs on display $STARTED_DISPLAY (look: import -display $STARTED_DISPLAY -window root shot.png)"
[ -n "$STARTED_DISPLAY" ] && trap 'kill $SHELL_PID $XVFB 2>/dev/null' EXIT
mono "$ROOT/bin/nSpaces.exe"
