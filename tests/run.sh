#!/usr/bin/env bash
# Builds both parts and the tests, then runs the tests under Mono. The site tests start the site
# themselves (start-site.sh on a copy of the web root) and stop it when they end.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build 002_robotsadmin/robotsadmin.csproj -nologo -v q
dotnet build tests/SiteTests.csproj -nologo -v q
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
export MONO_IOMAP=all
# The Redis server of Common.RedisCacheHelper's tests (tests/App.config), stopped when this script ends.
redis-server --port 6391 --bind 127.0.0.1 --save '' >/dev/null &
redis=$!
trap 'kill "$redis"' EXIT
mono "$packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe" tests/bin/SiteTests.dll -parallel none -noshadow
