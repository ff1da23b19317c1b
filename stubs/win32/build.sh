#!/bin/bash
# build.sh - builds the Windows API stand-in written for this project into OUT/libwin32stub.so
# (App.config maps kernel32, user32, gdi32 and oleaut32 to it). Usage: build.sh OUT
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:?usage: build.sh OUT}"
mkdir -p "$out"
lib="$out/libwin32stub.so"
for f in "$here"/*.c "$here"/*.h; do
	[ "$lib" -nt "$f" ] || { exec gcc -O2 -Wall -Wextra -std=gnu11 -shared -fPIC -fvisibility=hidden \
		-o "$lib" "$here"/*.c -lpthread; }
done
