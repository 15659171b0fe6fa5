# Sourced by stubs/start.sh and stubs/test.sh after the build: sets up the stand-ins (stubs/setup.sh),
# exports what they need and, when DISPLAY is unset, starts an Xvfb display (the first free one from
# FIRST_DISPLAY up) with the stand-in shell (stubs/shell.sh).
"$ROOT/stubs/setup.sh" > /dev/null
export MONO_IOMAP=all ONYEYIRI_SHELL="$ROOT/stubs/shell.sh" LD_PRELOAD="$ROOT/bin/libwin32.so"
if [ -z "$DISPLAY" ]; then
    n=$FIRST_DISPLAY
    while [ -e /tmp/.X11-unix/X$n ] || [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
    Xvfb :$n -noreset -screen 0 1280x800x24 > /dev/null 2>&1 &
    XVFB=$!
    export DISPLAY=:$n
    while [ ! -e /tmp/.X11-unix/X$n ]; do sleep 0.2; done
    "$ROOT/stubs/shell.sh" > /dev/null 2>&1 &
    SHELL_PID=$!
    sleep 1
    STARTED_DISPLAY=:$n
fi
