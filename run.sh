#!/bin/bash
# The project's commands (as root on Debian): ./run.sh install | test | example
set -euo pipefail
cd "$(dirname "$0")"

# Xvfb for the windows, the CUPS PDF printer and the SQL Server stand-in on a new database; all stop on exit.
services() {
  if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 & XVFB=$!
    export DISPLAY=:99
    for _ in $(seq 50); do [ -S /tmp/.X11-unix/X99 ] && break; sleep 0.2; done
  fi
  pgrep -x cupsd >/dev/null || cupsd
  for _ in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.2; done
  lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
  lpadmin -d PDF
  dotnet build stubs/SqlServer -nologo -v q
  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$(mktemp -d)/BRATAZA.db" 1433 \
    EvnoNo/sql/BRATAZAListProfile.sql ObdaZo/sql/ObdaZo.sql & SQL=$!
  trap 'kill $SQL ${XVFB:-} 2>/dev/null' EXIT
  for _ in $(seq 100); do (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.3; done
}

case "${1:-}" in
  install)
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libgdiplus xvfb xauth cups printer-driver-cups-pdf poppler-utils xdg-utils
    # Label each PDF with its job number, so copies of one document don't overwrite each other.
    sed -i 's/^#\?Label .*/Label 1/' /etc/cups/cups-pdf.conf ;;
  test)
    services
    dotnet test BRATAZA.sln ;;
  example)
    services
    dotnet build example -nologo -v q
    cd example/bin/Debug/net48 && mono Example.exe ;;
  *)
    echo "usage: $0 install | test | example" >&2; exit 2 ;;
esac
