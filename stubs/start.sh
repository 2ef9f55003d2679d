#!/bin/sh
# Starts ElroNex with its stand-ins: builds the program and the native stand-ins, sets up and
# starts the vendor download server stand-in offering VERSION (default 2.0.8; "none" starts no
# server), then runs the exe from its own folder under Mono. Run as root (the server setup edits
# /etc/hosts and the trusted certificates; the server listens on port 443).
# The simulated ports and chips: HTBLLIB_PORTS, default "1:AT32F403A,3:AT32F435,4:-".
set -e
cd "$(dirname "$0")/.."
TOP=$(pwd)
make -s -C stubs
dotnet build src -v q -nologo
if [ "${1:-2.0.8}" != none ]; then
    sh stubs/setup-server.sh
    python3 stubs/server/make_site.py /tmp/elronex-site "${1:-2.0.8}"
    python3 stubs/server/vendor_server.py /tmp/elronex-site &
    trap "kill $!" EXIT
fi
cd src/bin/Debug/net48
HTBLLIB_PORTS="${HTBLLIB_PORTS:-1:AT32F403A,3:AT32F435,4:-}" MONO_IOMAP=all LD_LIBRARY_PATH="$TOP/stubs" mono ElroNex.exe
