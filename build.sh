#!/usr/bin/env bash
# Installs what is missing from Debian, then builds the solution (the web application's Bin included).
set -e
cd "$(dirname "$0")"
pkgs="mono-complete libgdiplus mono-fastcgi-server4 nginx-light"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $pkgs >/dev/null
fi
dotnet build PhotoEditor.sln -nologo -v q
