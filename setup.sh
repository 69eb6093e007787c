#!/usr/bin/env bash
# Installs what building and running the game needs (Debian, as root, no stdin).
set -e
export DEBIAN_FRONTEND=noninteractive
# fontconfig: MGCB finds "DejaVu Sans" with fc-match.
pkgs="xvfb xauth libsdl2-2.0-0 libopenal-dev libfreeimage-dev libfreetype-dev fontconfig fonts-dejavu-core ffmpeg"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update
  apt-get install -y $missing </dev/null
fi
# MGCB's song processor looks only for mgcb-ffmpeg / mgcb-ffprobe on PATH.
for t in ffmpeg ffprobe; do
  command -v "mgcb-$t" >/dev/null 2>&1 || ln -sf "/usr/bin/$t" "/usr/local/bin/mgcb-$t"
done
