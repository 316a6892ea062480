#!/usr/bin/env bash
# Builds the engine stand-in (engine.c): libCantabileCore.so with gcc, for the tests on Linux, and
# CantabileCore.dll with x86_64-w64-mingw32-gcc, for the program under Wine (skipped when that
# compiler is missing: apt-get install gcc-mingw-w64-x86-64).
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -shared -fPIC -fvisibility=hidden -Wall -Wno-unused-parameter -o libCantabileCore.so engine.c -lm
if command -v x86_64-w64-mingw32-gcc >/dev/null; then
    x86_64-w64-mingw32-gcc -O2 -shared -Wall -Wno-unused-parameter -static-libgcc -o CantabileCore.dll engine.c
else
    echo "x86_64-w64-mingw32-gcc not found: CantabileCore.dll not built" >&2
fi
