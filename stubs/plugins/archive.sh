#!/bin/sh
# Stand-in for an installed archive plugin's command: copies the file it is given into an archive
# folder ($ARCHIVE_DIR, default /tmp/archive) and prints the arguments it got, also into archive.log there.
# Arguments: host window handle, source (host) name, file, source directory.
archive="${ARCHIVE_DIR:-/tmp/archive}"
mkdir -p "$archive"
cp "$3" "$archive/"
echo "archived: window=$1 source=$2 file=$3 folder=$4" | tee -a "$archive/archive.log"
