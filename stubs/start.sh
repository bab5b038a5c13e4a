#!/usr/bin/env bash
# Starts the program under Mono with its stand-ins, on the current display or, where there is
# none, under xvfb-run. "start.sh test" builds and runs the tests instead.
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/standins.sh

if [ "${1:-}" = "test" ]; then
    exec xvfb-run -a dotnet test tests/WeakPasswords.Tests
fi

dotnet build src -nologo -v quiet
if [ -n "${DISPLAY:-}" ]; then
    exec mono src/bin/Debug/net48/WeakPasswords.exe
else
    exec xvfb-run -a mono src/bin/Debug/net48/WeakPasswords.exe
fi
