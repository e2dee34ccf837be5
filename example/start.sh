#!/bin/bash
# Starts the example site on 127.0.0.1: builds MiteTo into example/bin, runs the SQL Server
# stand-in on a database made from sql/Zy_Spell.sql, then fastcgi-mono-server4 and nginx.
set -e
cd "$(dirname "$0")/.."
SQL_PORT=14330        # the port in example/web.config
FASTCGI_PORT=9000
WEB_PORT=${WEB_PORT:-8080}
RUN=$(mktemp -d)
SITE=$PWD/example

dotnet build MiteTo.csproj
dotnet build stubs/SqlServer/SqlServer.csproj
mkdir -p example/bin
cp bin/Debug/net48/MiteTo.dll example/bin/

/usr/bin/python3 - "$RUN/MiteTo.db" <<'PY'
import sqlite3, sys
db = sqlite3.connect(sys.argv[1])
db.executescript(open("sql/Zy_Spell.sql", encoding="utf-8").read())
db.executemany("insert into Zy_Spell (Chn_Name, Py_First, Zy_First) values (?, ?, ?)", [
    ("中", "z", "ㄓ"), ("文", "w", "ㄨ"), ("拼", "p", "ㄆ"), ("音", "y", "ㄧ"),
    ("汉", "h", "ㄏ"), ("字", "z", "ㄗ"), ("大", "d", "ㄉ"), ("小", "x", "ㄒ")])
db.commit()
PY

cat > "$RUN/nginx.conf" <<NGINX
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $SITE;
        location / {
            index Default.aspx;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
NGINX

trap 'kill $(jobs -p) 2>/dev/null' EXIT
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe $SQL_PORT "$RUN/MiteTo.db" &
fastcgi-mono-server4 --applications=/:$SITE --socket=tcp:127.0.0.1:$FASTCGI_PORT &
nginx -c "$RUN/nginx.conf" &
echo "MiteTo example: http://127.0.0.1:$WEB_PORT/"
wait
