#!/bin/sh
# Rebuild the placeholder content into ../Content.
# Needs: python3; the MonoGame content builder 3.8.3 as `mgcb` (or set MGCB, e.g. MGCB="dotnet mgcb");
# for the fonts: libfreetype-dev fontconfig fonts-dejavu-core; for the sounds: ffmpeg with mgcb-ffmpeg and
# mgcb-ffprobe links on PATH; for Sword.obj: libassimp5 linked in place of the tool's libassimp.so
# (see PLATFORM.md in the shared notes).
set -e
cd "$(dirname "$0")"
python3 gen.py
${MGCB:-mgcb} /@:Content.mgcb "$@"
