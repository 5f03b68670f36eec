#!/usr/bin/env bash
# Starts the site with its hosts and stand-ins, all on 127.0.0.1: the SQL Server stand-in (port 1433,
# as web/web.config says), vsftpd (2121, as the ftplogin row says), an SMTP server printing each mail
# (25, as App_Data/vtconfig.xml says), fastcgi-mono-server4 and nginx (WEB_PORT, default 8080).
# `./start.sh stop` ends what it started and waits (up to 10 s each) until it has exited
# (a zombie not yet reaped counts as exited: it holds no port).
# Logs, pids and the database live in data/.
set -e
cd "$(dirname "$0")"
ROOT=$PWD; WEB=$ROOT/web; DATA=$ROOT/data
WEB_PORT=${WEB_PORT:-8080}; FCGI_PORT=${FCGI_PORT:-9000}
SQL_DLL=stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll

stop() {
    for f in "$DATA"/*.pid; do
        [ -f "$f" ] || continue
        p=$(cat "$f"); kill "$p" 2>/dev/null || true
        for i in $(seq 1 50); do grep -qs '^State:\s*[^Z[:space:]]' /proc/$p/status || break; sleep 0.2; done
        rm -f "$f"
    done
}
if [ "$1" = stop ]; then stop; echo "stopped"; exit 0; fi
stop

waitport() { for i in $(seq 1 100); do (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 0.3; done; echo "port $1 did not open" >&2; exit 1; }
run() { name=$1; shift; setsid "$@" >"$DATA/$name.log" 2>&1 < /dev/null & echo $! >"$DATA/$name.pid"; }

[ -d web/bin ] && [ -f $SQL_DLL ] || dotnet build vtonepdm.slnx
mkdir -p "$DATA" web/ftpFiles web/folderFiles /var/run/vsftpd/empty
chown ftp:ftp web/ftpFiles web/folderFiles
chmod 755 "$WEB"

run sqlserver dotnet $SQL_DLL --port 1433 --db "$DATA/vtonepdm.db" --user sa --password vtonepdm --schema web/App_Data/vtonepdm.sql
waitport 1433
sed -e "s|@WEB@|$WEB|g; s|@FTP_PORT@|2121|; s|@PASV@|30000|; s|@PASV_MAX@|30100|" deploy/vsftpd.conf >"$DATA/vsftpd.conf"
run vsftpd vsftpd "$DATA/vsftpd.conf"
run smtp python3 -m smtpd -n -c DebuggingServer 127.0.0.1:25
(umask 000; MONO_IOMAP=all run fastcgi fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT)
mkdir -p "$DATA/nginx"
sed -e "s|@WEB@|$WEB|g; s|@PORT@|$WEB_PORT|; s|@FCGI@|$FCGI_PORT|; s|@DATA@|$DATA/nginx|g" deploy/nginx.conf >"$DATA/nginx.conf"
run nginx nginx -c "$DATA/nginx.conf" -p "$DATA/nginx"
waitport 2121; waitport 25; waitport $FCGI_PORT; waitport $WEB_PORT
echo "http://127.0.0.1:$WEB_PORT/login.aspx"
