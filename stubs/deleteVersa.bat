#!/bin/sh
# Stand-in for deleteVersa.bat, which removes the virtual camera's earlier install on Windows.
# Prints its name, its arguments and the folder it runs in.
echo "$(basename "$0")" "$@" "$(pwd)"
