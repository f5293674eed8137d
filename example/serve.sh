#!/usr/bin/env bash
# serve.sh [port [fastcgi port]]: builds the library into the example site's bin/ and serves the site on
# 127.0.0.1:<port> (default 8080) with fastcgi-mono-server4 on 127.0.0.1:<fastcgi port> (default port + 1)
# behind nginx, in the foreground; both servers end when this script ends.
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
fastcgi_port=${2:-$((port + 1))}
dotnet build "$site/../src/BraraVik.csproj" -nologo -v q -o "$site/bin"
mcs -target:library -r:System.Web.dll -out:"$site/bin/GMDatePicker.dll" "$site/../stubs/GMDatePicker.cs"

run=$(mktemp -d)
chmod 755 "$run"   # nginx's workers run as nobody and keep request bodies here
pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; wait || true; rm -rf "$run"; }
trap stop EXIT
trap 'exit 0' INT TERM

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        index Default.aspx;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_index Default.aspx;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param HTTP_HOST \$http_host;
        }
    }
}
CONF

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$fastcgi_port" &
pids+=($!)
nginx -c "$run/nginx.conf" -p "$run" &
pids+=($!)
echo "serving $site on http://127.0.0.1:$port/"
wait -n
