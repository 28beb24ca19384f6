#!/usr/bin/env bash
# Builds the solution, starts SPP, runs every test (the page tests talk to the started program over
# HTTP and read its mail sink), and stops SPP again.
set -u
repo=$(cd "$(dirname "$0")/.." && pwd)
cd "$repo"
dotnet build SPP.slnx || exit 1
dotnet build tests/SPP.Tests || exit 1
bash run/spp.sh start || exit 1
export SPP_BASE_URL=http://127.0.0.1:8080 SPP_MAIL_LOG="$repo/run/.state/mail.log"
dotnet test tests/SPP.Tests --no-build
rc=$?
bash run/spp.sh stop
exit $rc
