#!/bin/sh
# Stand-in for Video\unregisterCamera.bat, which unregisters the virtual camera on Windows.
# Prints its name, its arguments and the folder it runs in.
echo "$(basename "$0")" "$@" "$(pwd)"
