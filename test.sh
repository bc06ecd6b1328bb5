#!/usr/bin/env bash
# Builds the whole solution, then runs the tests (under Mono).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build CyveNo.sln -nologo -v:q -clp:NoSummary
dotnet test tests/CyveNo.Tests/CyveNo.Tests.csproj --no-build -nologo
