#!/bin/sh
# Stand-in for the handheld's connection programs \Windows\BT_Connect.exe and
# \Windows\GPRSConnect.exe, which setup.sh installs under those names. Started, it appends
# "<its own file name> started" and its arguments to the device log ($DEVICE_LOG, else standard
# error) and ends.
line="$(basename "$0") started${*:+ $*}"
if [ -n "${DEVICE_LOG-}" ]; then echo "$line" >> "$DEVICE_LOG"; else echo "$line" >&2; fi
