#!/usr/bin/env bash
# Starts the local stand-ins for the maker's servers (stubs/ApiServer and an FTP server from
# Debian's python3-pyftpdlib), points the program's settings at them and starts the program.
# Build first: dotnet build EvlaLia.sln. Without a screen: xvfb-run -a ./start.sh
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
API_PORT=${API_PORT:-5080}
FTP_PORT=${FTP_PORT:-2121}
RUN=${RUN:-${TMPDIR:-/tmp}/evlalia-run}
mkdir -p "$RUN/ftp"

mono stubs/ApiServer/bin/Debug/net48/ApiServer.exe "$API_PORT" stubs/ApiServer/Data "$RUN" &
API_PID=$!
/usr/bin/python3 - "$FTP_PORT" "$RUN/ftp" <<'EOF' &
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
authorizer = DummyAuthorizer()
# The accounts the program's settings name: one uploads, the other downloads.
authorizer.add_user("app_upload", "<upload-ftp-password>", sys.argv[2], perm="elrw")
authorizer.add_user("app_download", "<download-ftp-password>", sys.argv[2], perm="elr")
FTPHandler.authorizer = authorizer
FTPServer(("127.0.0.1", int(sys.argv[1])), FTPHandler).serve_forever()
EOF
FTP_PID=$!
trap 'kill $API_PID $FTP_PID 2>/dev/null' EXIT

# The settings store: one "key=value" line each in <local application data>/EvlaLia/Settings.txt.
SETTINGS="${XDG_DATA_HOME:-$HOME/.local/share}/EvlaLia/Settings.txt"
mkdir -p "$(dirname "$SETTINGS")"
touch "$SETTINGS"
set_setting() {
	grep -v "^$1=" "$SETTINGS" > "$SETTINGS.new" || true
	echo "$1=$2" >> "$SETTINGS.new"
	mv "$SETTINGS.new" "$SETTINGS"
}
set_setting ApiUrl "127.0.0.1:$API_PORT/Simulator"
set_setting DataIndexUrl "http://127.0.0.1:$API_PORT/EvlaLia.Index.gz"
set_setting ChangelogUrl "http://127.0.0.1:$API_PORT/changelog.txt"
set_setting UploadFtpServer "127.0.0.1:$FTP_PORT"
set_setting DownloadFtpServer "127.0.0.1:$FTP_PORT"

mono EvlaLia.Windows/bin/Debug/net48/EvlaLia.Windows.exe
# A restart (Program.Restart) starts a new copy before the old one ends: the stand-ins stay until no
# copy of the program of this user (the same HOME) is left.
running() { for p in $(pgrep -f EvlaLia.Windows.exe); do grep -qzx "HOME=$HOME" /proc/$p/environ 2>/dev/null && return; done; false; }
while running; do sleep 1; done
