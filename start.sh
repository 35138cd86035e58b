#!/bin/bash
# Starts the mobile site on this machine: builds it if needed, starts the stand-ins it needs, Mono's FastCGI
# server for the site root web/ and nginx in front of it, then prints the URL.
#   ./start.sh        start (does nothing but print the URL when already running)
#   ./start.sh stop   stop the processes this script started (by the pids it recorded in .run/)
# Needs Debian's mono-complete, mono-fastcgi-server4 and nginx-light, and the dotnet SDK for the build.
set -euo pipefail

ROOT="$(cd "$(dirname "$0")" && pwd)"
SITE="$ROOT/web"
RUN="$ROOT/.run"
PORT=8080
FASTCGI_PORT=9000
URL="http://127.0.0.1:$PORT/"

running() {
	local file="$RUN/$1.pid" pid
	[ -f "$file" ] || return 1
	pid="$(cat "$file")"
	kill -0 "$pid" 2>/dev/null && grep -q "$2" "/proc/$pid/cmdline" 2>/dev/null
}

stop_one() {
	local file="$RUN/$1.pid" pid
	if running "$1" "$2"; then
		pid="$(cat "$file")"
		kill "$pid"
		for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
		echo "stopped $1 ($pid)"
	fi
	rm -f "$file"
}

stop_all() {
	stop_one nginx nginx
	stop_one fastcgi fastcgi-mono-server
	stop_stand_ins
}

build_if_needed() {
	local dll="$SITE/bin/Mobile.dll"
	if [ ! -f "$dll" ] || [ -n "$(find "$ROOT" -path "$RUN" -prune -o -path '*/bin' -prune -o -path '*/obj' -prune -o \
			\( -name '*.cs' -o -name '*.csproj' -o -name '*.props' \) -newer "$dll" -print -quit)" ]; then
		(cd "$ROOT" && dotnet build Mobile.sln)
	fi
}

# --- Stand-ins -----------------------------------------------------------------------------------------------
# The maker's licence servers: stubs/Licence on 127.0.0.1:8081, which Web.config's defaultProxy points the
# registration service's fixed address at. SQL Server: stubs/SqlServer on 127.0.0.1:1433 with the login below, its
# databases in .run/sql (the sample account sets of stubs/SqlServer/seed, created on the first start).
SQL_USER=sa
SQL_PASSWORD=Mobile-2026

start_stand_ins() {
	nohup mono "$ROOT/stubs/Licence/bin/Licence.exe" --port 8081 >"$RUN/log/licence.log" 2>&1 </dev/null &
	echo $! >"$RUN/licence.pid"
	if [ ! -f "$RUN/sql/master.db" ]; then
		sh "$ROOT/stubs/SqlServer/seed/seed.sh" "$RUN/sql" >"$RUN/log/seed.log" 2>&1
	fi
	nohup mono "$ROOT/stubs/SqlServer/bin/SqlServer.exe" --port 1433 --user "$SQL_USER" --password "$SQL_PASSWORD" \
		--data "$RUN/sql" >"$RUN/log/sqlserver.log" 2>&1 </dev/null &
	echo $! >"$RUN/sqlserver.pid"
	for _ in $(seq 100); do grep -q listening "$RUN/log/sqlserver.log" && break; sleep 0.2; done
}

stop_stand_ins() {
	stop_one licence Licence.exe
	stop_one sqlserver SqlServer.exe
}
# ------------------------------------------------------------------------------------------------------------

start_fastcgi() {
	MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/:$SITE/" "/socket=tcp:127.0.0.1:$FASTCGI_PORT" \
		>"$RUN/log/fastcgi.log" 2>&1 </dev/null &
	echo $! >"$RUN/fastcgi.pid"
}

start_nginx() {
	mkdir -p "$RUN/nginx-temp"
	cat >"$RUN/nginx.conf" <<EOF
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/log/nginx-error.log;
events { worker_connections 64; }
http {
	access_log $RUN/log/nginx-access.log;
	client_body_temp_path $RUN/nginx-temp/body;
	fastcgi_temp_path $RUN/nginx-temp/fastcgi;
	proxy_temp_path $RUN/nginx-temp/proxy;
	uwsgi_temp_path $RUN/nginx-temp/uwsgi;
	scgi_temp_path $RUN/nginx-temp/scgi;
	client_max_body_size 20m;
	server {
		listen 127.0.0.1:$PORT;
		root $SITE;
		location / {
			fastcgi_index Default.aspx;
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
		}
	}
}
EOF
	nohup nginx -c "$RUN/nginx.conf" -e "$RUN/log/nginx-error.log" >"$RUN/log/nginx.log" 2>&1 </dev/null &
	echo $! >"$RUN/nginx.pid"
}

wait_until_up() {
	local code
	for _ in $(seq 240); do
		code="$(curl -s --max-time 300 -o /dev/null -w '%{http_code}' "$URL" || true)"
		case "$code" in 000|502|503|504) sleep 0.5 ;; *) return 0 ;; esac
	done
	return 1
}

if [ "${1:-}" = "stop" ]; then
	stop_all
	exit 0
fi

if running nginx nginx && running fastcgi fastcgi-mono-server && running licence Licence.exe && running sqlserver SqlServer.exe; then
	echo "$URL"
	exit 0
fi
stop_all
mkdir -p "$RUN/log"
build_if_needed
start_stand_ins
start_fastcgi
start_nginx
if ! wait_until_up; then
	echo "the site did not answer at $URL; see $RUN/log/" >&2
	stop_all
	exit 1
fi
echo "$URL"
