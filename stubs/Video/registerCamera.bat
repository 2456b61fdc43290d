#!/bin/sh
# Stand-in for Video\registerCamera.bat, which registers the virtual camera on Windows.
# Prints its name, its arguments and the folder it runs in.
echo "$(basename "$0")" "$@" "$(pwd)"
