#!/usr/bin/env bash
# Builds Solution Manager and the Visual Studio 2008 stand-in, then runs one of:
#   bash run.sh test    the tests, under Xvfb, with HOME in a fresh temporary folder
#   bash run.sh start   the stand-in with the add-in installed in $HOME/Visual Studio 2008/Addins
set -euo pipefail
cd "$(dirname "$0")"

# Mono runs the net48 builds; Xvfb gives Windows Forms a display.
if ! dpkg -s mono-devel libgdiplus xvfb xauth >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libgdiplus xvfb xauth
fi

# The code builds its paths with backslashes.
export MONO_IOMAP=all

case "${1:-}" in
    test)
        dotnet build tests/SolutionManager.Tests -c Release -nologo -v q
        packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
        export HOME=$(mktemp -d)
        log="$HOME/tests.log"
        status=0
        xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
            tests/SolutionManager.Tests/bin/Release/net48/SolutionManager.Tests.dll -parallel none -noshadow \
            | tee "$log" || status=$?
        sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" \
            | awk '{ printf "tests: %d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
        exit $status
        ;;
    start)
        dotnet build src -c Release -nologo -v q
        dotnet build stubs/VisualStudio -c Release -nologo -v q
        addins="$HOME/Visual Studio 2008/Addins"
        addinFile="$addins/SolutionManager - For Testing.AddIn"
        mkdir -p "$addins"
        [ -f "$addinFile" ] || cp "src/SolutionManager - For Testing.AddIn" "$addinFile"
        sed -i "s|<Assembly>.*</Assembly>|<Assembly>$PWD/src/bin/Release/net48/SolutionManager.dll</Assembly>|" "$addinFile"
        export PATH="$PWD/stubs:$PATH"
        if [ -n "${DISPLAY:-}" ]; then
            exec mono stubs/VisualStudio/bin/Release/net48/VisualStudio.exe
        fi
        exec xvfb-run -a mono stubs/VisualStudio/bin/Release/net48/VisualStudio.exe
        ;;
    *)
        echo "usage: bash run.sh test|start" >&2
        exit 2
        ;;
esac
