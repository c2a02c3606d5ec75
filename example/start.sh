#!/usr/bin/env bash
# Starts the API stand-in on 127.0.0.1:5080 and the app against it on the stand-in phone.
# Arguments go to the app: [debug|staging] [APP_DATA_FOLDER].
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Pelsaza.Organizer.sln -v quiet -nologo
dotnet run --project stubs/ApiServer --no-build -- --urls http://127.0.0.1:5080 > "${API_LOG:-/tmp/pelsaza-api.log}" &
api=$!
trap 'kill $api' EXIT
sleep 3
ORGANIZER_HOST=http://127.0.0.1:5080 dotnet run --project example --no-build -- "$@"
