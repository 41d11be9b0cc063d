#!/usr/bin/env bash
# Starts DorteTec on the device stand-in: ./start.sh [Cliente|Manager|Admin] [Standard|Team]  (default: Cliente Standard).
# Builds, starts the Firebase server stand-in on 127.0.0.1:9000 (data file firebase-data.json) unless one answers there,
# then runs the launcher; standard input goes to the screen (commands, one a line), so a script can be piped in.
set -euo pipefail
cd "$(dirname "$0")"

answers() { (exec 3<>/dev/tcp/127.0.0.1/9000) 2>/dev/null; }

build() { local out; out=$(dotnet build "$1" -nologo -v q -clp:ErrorsOnly 2>&1) || { echo "$out" >&2; exit 1; }; }
build stubs/FirebaseServer/FirebaseServer.csproj
build stubs/AndroidLauncher/AndroidLauncher.csproj

if ! answers; then
    # The server's lines (verification and reset links) go to standard error, apart from the screen.
    setsid dotnet run --no-build --project stubs/FirebaseServer -- --port 9000 --data firebase-data.json >&2 </dev/null &
    server=$!
    trap 'kill -- -"$server" 2>/dev/null || true' EXIT
    for _ in $(seq 150); do answers && break; sleep 0.1; done
    answers || { echo "The Firebase server stand-in does not answer on 127.0.0.1:9000." >&2; exit 1; }
fi

dotnet run --no-build --project stubs/AndroidLauncher -- "${1:-Cliente}" "${2:-Standard}"
