#!/usr/bin/env bash
# Stand-in for the handheld's files and registry: writes the SKU file \SYSTEM\SKUA (/SYSTEM/SKUA
# under MONO_IOMAP=all) and the registry values the programs read into Mono's registry
# (MONO_REGISTRY_PATH, else /etc/mono/registry). Each value can be changed by the variable named
# beside it; SKU= (empty) removes the SKU file, as on a terminal without one. It also installs the
# stand-in connection programs (connect.sh) as the \Windows programs WINDOWS_PROGRAMS names;
# WINDOWS_PROGRAMS= installs neither. \Windows\Unlock.exe is never installed.
set -eu
MFR_ID=${MFR_ID-MFR01}
SKU=${SKU-6160STD000H00}
SERIAL=${SERIAL-SN0000000001}
PLATFORM=${PLATFORM-{733fbced-d7f5-46db-99d5-b96a8a7efdb8\}}
ORIG_NAME=${ORIG_NAME-CP60}
BATT_TIMEOUT=${BATT_TIMEOUT-180}
AC_TIMEOUT=${AC_TIMEOUT-600}
RIL_STATE=${RIL_STATE-2}
BT_PREV_ON=${BT_PREV_ON-1}
BT_STATE=${BT_STATE-8}
WINDOWS_PROGRAMS=${WINDOWS_PROGRAMS-BT_Connect.exe GPRSConnect.exe}

mkdir -p /SYSTEM
if [ -n "$SKU" ]; then
  # Three 16-byte fields, NUL-padded ASCII: manufacturer ID, SKU, serial number.
  { printf '%s' "$MFR_ID" | head -c 16 | dd bs=16 conv=sync status=none
    printf '%s' "$SKU" | head -c 16 | dd bs=16 conv=sync status=none
    printf '%s' "$SERIAL" | head -c 16 | dd bs=16 conv=sync status=none; } > /SYSTEM/SKUA
else
  rm -f /SYSTEM/SKUA
fi

mkdir -p /Windows
for program in BT_Connect.exe GPRSConnect.exe; do
  rm -f "/Windows/$program"
  case " $WINDOWS_PROGRAMS " in
    *" $program "*) install -m 755 "$(dirname "$0")/connect.sh" "/Windows/$program" ;;
  esac
done

root=${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine
# key (lower case, as Mono keeps it), then name type value triples
key() {
  local dir="$root/$1"; shift
  mkdir -p "$dir"
  { echo "<values>"
    while [ $# -gt 0 ]; do echo "<value name=\"$1\" type=\"$2\">$3</value>"; shift 3; done
    echo "</values>"; } > "$dir/values.xml"
}
key "windows ce tools" Platform string "$PLATFORM"
key ident OrigName string "$ORIG_NAME"
key system/currentcontrolset/control/power/timeouts BattSuspendTimeout int "$BATT_TIMEOUT" ACSuspendTimeout int "$AC_TIMEOUT"
key software/microsoft/ril LastEquipmentState int "$RIL_STATE"
key drivers/builtin/bthpwr PrevOn int "$BT_PREV_ON"
key system/state/hardware Bluetooth int "$BT_STATE"
