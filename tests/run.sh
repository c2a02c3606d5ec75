#!/usr/bin/env bash
# Builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Pelsaza.Organizer.sln
dotnet test Pelsaza.Organizer.sln --no-build
