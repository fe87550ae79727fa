#!/usr/bin/env bash
# Starts the example (the host's part) with the settings it needs: ./run.sh COMMAND [ARGS]
# Build first with `dotnet build` at the root. The store stand-in is started when
# it isn't answering, and is left running; stop it with `pkill -f OroStore.exe`.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${ORO_STORE_PORT:-8089}"

export ORO_CONNECTION_STRING="${ORO_CONNECTION_STRING:-http://127.0.0.1:$port/}"
export ORO_USER="${ORO_USER:-admin}"
export ORO_PASSWORD="${ORO_PASSWORD:-admin123}"
# The client's relay sits at a fixed address; the proxy setting points it at the store stand-in.
export http_proxy="http://127.0.0.1:$port/"

answering() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if ! answering; then
    nohup mono "$here/stubs/OroStore/bin/Debug/net48/OroStore.exe" "$port" > "${TMPDIR:-/tmp}/orostore.log" 2>&1 &
    for _ in $(seq 50); do answering && break; sleep 0.2; done
fi

exec mono "$here/example/bin/Debug/net48/Example.exe" "$@"
