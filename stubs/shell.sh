#!/bin/bash
# Stands in for the Windows shell (explorer.exe) of a desktop: starts the window manager (openbox) and
# the system tray (trayer, which holds the tray icons) on $DISPLAY, and keeps running as the desktop's
# shell until both end. Desktop.Prepare() starts it (ONYEYIRI_SHELL); stopping it stops them too.
: "${DISPLAY:?DISPLAY is not set}"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
openbox --sm-disable &
trayer --edge bottom --align right --widthtype pixel --width 120 --height 24 \
       --transparent false --tint 0x303030 &
wait
