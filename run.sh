#!/usr/bin/env bash
# Starts the example (the host's part) with the settings it needs: ./run.sh COMMAND [ARGS]
# Build first with `dotnet build` (or `dotnet test`) at the root.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

export ORO_CONNECTION_STRING="${ORO_CONNECTION_STRING:-http://127.0.0.1:8089/}"
export ORO_USER="${ORO_USER:-admin}"
export ORO_PASSWORD="${ORO_PASSWORD:-admin123}"

exec mono "$here/example/bin/Debug/net48/Example.exe" "$@"
