#!/usr/bin/env bash
# MellaTo on Mono.   ./run.sh test  builds everything and runs the tests;   ./run.sh start  builds and starts the program.
set -eo pipefail
cd "$(dirname "$0")"

PACKAGES="mono-runtime libmono-system-windows-forms4.0-cil libmono-system-runtime4.0-cil xvfb xauth gcc make
  libcairo2-dev libx11-dev libxres-dev libgdk-pixbuf-2.0-dev fonts-dejavu-core binutils-mingw-w64-i686"
if [ "$(id -u)" = 0 ]; then
	missing=$(for p in $PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
	if [ -n "$missing" ]; then
		apt-get update -qq
		DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
	fi
fi

dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly

case "$1" in
test)
	cd bin
	nunit=~/.nuget/packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe
	xvfb-run -a -s "-screen 0 480x640x24" mono "$nunit" Tests.dll --noresult | tee nunit.log || true
	counts=$(sed -n 's/^ *Test Count: [0-9]*, Passed: \([0-9]*\), Failed: \([0-9]*\),.*/\1 passed, \2 failed/p' nunit.log)
	echo "$counts"
	case "$counts" in
	*" 0 failed") exit 0 ;;
	*) exit 1 ;;
	esac
	;;
start)
	cd bin
	if [ -z "$DISPLAY" ]; then
		exec xvfb-run -a -s "-screen 0 480x640x24" mono MellaTo.exe
	fi
	exec mono MellaTo.exe
	;;
*)
	echo "usage: ./run.sh test | start" >&2
	exit 2
	;;
esac
