#!/usr/bin/env bash
# Builds everything, starts the content service stand-in on 127.0.0.1:8765 (the address in
# src/App.config), signs its user in and opens the program; the stand-in stops with the program.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ZalneLin.slnx -nologo -v quiet
stub=stubs/ContentService/bin/Debug/net48/ContentService.exe
mono "$stub" --sign-in "${SIGN_IN_EMAIL:-driver@example.com}"
mono "$stub" --port 8765 &
service=$!
trap 'kill $service' EXIT
for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/8765) 2>/dev/null && break; sleep 0.2; done
# The program keeps RWStorage/ in its working directory: its own folder, as on Windows.
cd src/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono ZalneLin.exe; else xvfb-run -a -s "-screen 0 1280x800x24" mono ZalneLin.exe; fi
