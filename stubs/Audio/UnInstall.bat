#!/bin/sh
# Stand-in for Audio\UnInstall.bat, which removes the virtual audio driver on Windows.
# Prints its name, its arguments and the folder it runs in.
echo "$(basename "$0")" "$@" "$(pwd)"
