#!/usr/bin/env bash
# Builds, tests and starts TaldaTec (see README.md).
#   ./run.sh test   builds everything and runs all tests
#   ./run.sh 104    starts TaldaTec alpha ver0.104 with the stand-in board
#   ./run.sh 101    starts TaldaTec alpha ver0.101 with the stand-in board
#   ./run.sh deps   only installs the Debian packages that are missing
# The programs run in the present directory, where they keep TaldaTec.settings and img/.
set -euo pipefail
here=$PWD
top=$(cd "$(dirname "$0")" && pwd)
export DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1
tmp=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null || true; rm -rf "$tmp"' EXIT

deps() {
	local missing="" p
	for p in mono-devel xvfb xauth fonts-ipafont-gothic; do
		dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
	done
	if [ -n "$missing" ]; then
		apt-get update
		DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
	fi
}

build() {
	dotnet build "$top/tests/Tests.csproj" -nologo -v quiet -clp:ErrorsOnly
}

# The present DISPLAY, else an Xvfb of this run's own.
display() {
	if [ -z "${DISPLAY:-}" ]; then
		Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$tmp/display" >/dev/null 2>&1 &
		until [ -s "$tmp/display" ]; do sleep 0.1; done
		export DISPLAY=":$(cat "$tmp/display")"
	fi
}

start() {
	deps; build; display
	mono "$top/stubs/BoardServer/bin/Debug/net48/BoardServer.exe" "$top/stubs/board" 0 > >(tee "$tmp/board.log") &
	until grep -q "127.0.0.1:" "$tmp/board.log" 2>/dev/null; do sleep 0.1; done
	cd "$here"
	http_proxy="http://$(grep -o "127.0.0.1:[0-9]*" "$tmp/board.log")" mono "$top/$1/bin/Debug/net48/$1.exe"
}

case "${1:-}" in
	deps) deps ;;
	test)
		deps; build; display
		rc=0
		mono --debug "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
			"$top/tests/bin/Debug/net48/Tests.dll" -noappdomain | tee "$tmp/test.log" || rc=$?
		sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$tmp/test.log" |
			{ read -r total errors failed && echo "xunit: $((total - failed)) passed, $((failed + errors)) failed"; } || true
		exit $rc ;;
	104) start TaldaTec104 ;;
	101) start TaldaTec101 ;;
	*) sed -n '2,8s/^# \{0,1\}//p' "$0"; exit 2 ;;
esac
