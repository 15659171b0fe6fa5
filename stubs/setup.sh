#!/bin/bash
# setup.sh - the Linux set-up of the stand-ins for Windows: builds bin/libwin32.so (user32/gdi32/WmCpyDta) and
# the service's launcher, maps those DLL names to the library beside each nSpaces.exe and
# BriririxService.managed.exe (Mono dllmap), and creates the registry keys Windows has (Mono's registry starts
# empty). Run it from anywhere, after building the programs.
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
LIB="$ROOT/bin/libwin32.so"
mkdir -p "$ROOT/bin"

gcc -shared -fPIC -O2 -o "$LIB" "$ROOT/stubs/win32/win32.c" -lX11 -lpthread -ldl

# Windows finds the hotkey service by its process name, BriririxService; under Mono every program is named
# after the runtime. So bin/BriririxService.exe becomes a small native launcher (stubs/service/launcher.c)
# that runs the service's assembly, kept as BriririxService.managed.exe.
find "$ROOT/bin" "$ROOT/tests" -path '*/bin/*' -name BriririxService.exe 2>/dev/null |
while read -r service; do
    dir="$(dirname "$service")"
    if [ "$(head -c 2 "$service")" = "MZ" ]; then
        mv -f "$service" "$dir/BriririxService.managed.exe"
        gcc -O2 -o "$service" -DMANAGED="\"$dir/BriririxService.managed.exe\"" "$ROOT/stubs/service/launcher.c"
    fi
done

MAPS=""
for dll in user32 gdi32 WmCpyDta; do
    MAPS+="  <dllmap dll=\"$dll.dll\" target=\"$LIB\"/>"$'\n'"  <dllmap dll=\"$dll\" target=\"$LIB\"/>"$'\n'
done
find "$ROOT/bin" "$ROOT/tests" -path '*/bin/*' \( -name nSpaces.exe -o -name BriririxService.managed.exe \) 2>/dev/null |
while read -r exe; do
    cfg="$exe.config"
    if [ -f "$cfg" ] && grep -q '<configuration' "$cfg"; then
        # keep what is there: drop our old maps, put the current ones right after <configuration>
        sed -e 's#<dllmap dll="\(user32\|gdi32\|WmCpyDta\)\(\.dll\)\?"[^>]*/>##g' \
            -e 's#<configuration\([^>]*\)/>#<configuration\1></configuration>#' "$cfg" | grep -v '^[[:space:]]*$' |
            awk -v maps="$MAPS" 'BEGIN {sub(/\n$/, "", maps)} !done && sub(/<configuration[^>]*>/, "&\n" maps) {done=1} {print}' > "$cfg.new"
        mv "$cfg.new" "$cfg"
    else
        printf '<configuration>\n%s</configuration>\n' "$MAPS" > "$cfg"
    fi
    echo "dllmap: $cfg"
done

mcs -nologo -out:"$ROOT/bin/RegistryKeys.exe" "$ROOT/stubs/registry/RegistryKeys.cs"
mono "$ROOT/bin/RegistryKeys.exe"
echo "libwin32: $LIB; registry keys in place"
