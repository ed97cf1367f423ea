#!/bin/bash
# Installs what is missing, builds the kernel32 stand-in and the solution, and runs the tests.
set -e
cd "$(dirname "$0")"

packages="mono-devel libmono-system-windows-forms4.0-cil xvfb xauth"
if ! dpkg -s $packages >/dev/null 2>&1; then
    sudo=""
    [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y $packages
fi

gcc -shared -fPIC -O2 -o stubs/kernel32.so stubs/kernel32.c
dotnet build Solution.sln

# A registry of its own, with no COM class registered.
export MONO_REGISTRY_PATH="$(mktemp -d)"
LD_PRELOAD="$PWD/stubs/kernel32.so" xvfb-run -a dotnet test Solution.sln --no-build
