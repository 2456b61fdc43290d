#!/bin/sh
# Stand-in for Audio\Install.bat, which installs the virtual audio driver on Windows.
# Prints its name, its arguments and the folder it runs in.
echo "$(basename "$0")" "$@" "$(pwd)"
