#!/usr/bin/env bash
# Installs Mono from Debian's packages when missing, builds the program, the stand-in and the tests,
# and runs every test under Mono with a fresh HOME, so the journal, memory and registry stay apart.
set -euo pipefail
cd "$(dirname "$0")"
pkgs="mono-runtime mono-devel libmono-system-web-extensions4.0-cil libmono-system-management4.0-cil"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
  sudo=""; [ "$(id -u)" -eq 0 ] || sudo="sudo"
  $sudo apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq --no-install-recommends $pkgs
fi
dotnet build tests/AtlasStartupWpf.Tests
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
scratch=$(mktemp -d)
trap 'rm -rf "$scratch"' EXIT
HOME="$scratch" XDG_CONFIG_HOME="$scratch/.config" mono "$runner" tests/AtlasStartupWpf.Tests/bin/Debug/net48/AtlasStartupWpf.Tests.dll
