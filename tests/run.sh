#!/usr/bin/env bash
# Builds everything and runs the tests: first the release build against the API stand-in (and the
# tests that need no build mode), then, in a process of its own, the debug build on the app's mocks.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Pelsaza.Organizer.sln
dotnet test tests/Pelsaza.Organizer.Tests --no-build --filter "Build!=Debug"
ORGANIZER_TEST_BUILD=debug dotnet test tests/Pelsaza.Organizer.Tests --no-build --filter "Build=Debug"
