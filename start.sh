#!/bin/sh
# Builds everything, starts ModuleSim (the modules of stubs/ports.ini) and the program under Mono.
#   ./start.sh             the program as on a desktop
#   ./start.sh controller [NAME]  the program as the stand-in controller of stubs/controller.ini,
#                                 named NAME (e.g. WP5231) when given
# ModuleSim ends when the program ends.
set -e
cd "$(dirname "$0")"
dotnet build DCON_Utility.slnx -nologo -v q
OUT=src/DCON_Utility_Pro_CE/bin/Debug/net48
CONTROLLER=
rm -f "$OUT/system/controller.ini"
if [ "$1" = controller ]; then
    CONTROLLER=stubs/controller.ini
    sed "s/^name=.*/name=${2:-WP8000}/" "$CONTROLLER" > "$OUT/system/controller.ini"
fi
mono stubs/ModuleSim/bin/Debug/net48/ModuleSim.exe stubs/ports.ini $CONTROLLER &
SIM=$!
trap 'kill $SIM' EXIT INT TERM
MONO_IOMAP=all mono "$OUT/DCON_Utility_Pro_CE.exe"
