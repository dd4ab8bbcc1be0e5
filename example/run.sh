#!/usr/bin/env bash
# Starts the example site on 127.0.0.1: bash example/run.sh   (PORT=8080 by default; Ctrl-C stops it)
# Builds the parts, lays out the site in example/run/site, starts fastcgi-mono-server4 behind nginx.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
port=${PORT:-8080}
fcgi=$((port + 1))
run=$here/run
site=$run/site
url=http://127.0.0.1:$port

rm -rf "$site" && mkdir -p "$site/bin" "$site/Resources" "$run/tmp"
dotnet build "$here/Host/ExampleHost.csproj" -o "$site/bin" -v q -nologo >"$run/build.log" || { cat "$run/build.log"; exit 1; }
cp -r "$here/site/." "$site/"
sed -i "s|<add key=\"SiteUrl\" value=\"[^\"]*\" />|<add key=\"SiteUrl\" value=\"$url\" />|" "$site/web.config"
# each part's .ascx goes where its _ascxPath constant names it
grep -rhoE '~/_CONTROLTEMPLATES/[^"]+\.ascx' "$root"/0*/ --include=*.cs | sort -u | while read -r ascx; do
  src=$(find "$root"/0* -name "$(basename "$ascx")" | head -1)
  if [ -n "$src" ]; then install -D -m 644 "$src" "$site/${ascx#\~/}"; fi
done
# SharePoint's setup folder: control templates and field types of every part, and their layouts pages
for dir in $(find "$root"/0* -type d -name TEMPLATE); do
  if [ -d "$dir/CONTROLTEMPLATES" ]; then cp -r "$dir/CONTROLTEMPLATES/." "$site/_CONTROLTEMPLATES/"; fi
  if [ -d "$dir/XML" ]; then mkdir -p "$site/TEMPLATE/XML" && cp -r "$dir/XML/." "$site/TEMPLATE/XML/"; fi
  if [ -d "$dir/FEATURES" ]; then mkdir -p "$site/TEMPLATE/FEATURES" && cp -r "$dir/FEATURES/." "$site/TEMPLATE/FEATURES/"; fi
done
for dir in $(find "$root"/0* -type d -iname LAYOUTS); do
  (cd "$dir" && find . -name '*.as[hp]x' -exec install -D -m 644 {} "$site/_layouts/{}" \;)
done
mkdir -p "$site/App_Data" "$site/_vti_bin" && cp "$here/rivers.owl" "$site/App_Data/"
find "$root"/0* -name '*.svc' -exec cp {} "$site/_vti_bin/" \;
# the .resx files where SPUtility reads them
find "$root"/0* -name '*.resx' -exec cp {} "$site/Resources/" \;

# Mono's machine web.config names System.Web.Entity (not shipped by Debian) for the asp: prefix
mkdir -p "$run/etc" && rm -rf "$run/etc/mono" && cp -r /etc/mono "$run/etc/mono"
sed -i '/System.Web.Entity/d' "$run/etc/mono/4.5/web.config"

cat >"$run/nginx.conf" <<NGINX
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/tmp/body; fastcgi_temp_path $run/tmp/fastcgi; proxy_temp_path $run/tmp/proxy;
  uwsgi_temp_path $run/tmp/uwsgi; scgi_temp_path $run/tmp/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
NGINX

cleanup() { kill $mono_pid $nginx_pid 2>/dev/null; wait 2>/dev/null; }
trap 'cleanup; exit 0' INT TERM
MONO_CFG_DIR=$run/etc fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi >"$run/mono.log" 2>&1 &
mono_pid=$!
nginx -c "$run/nginx.conf" &
nginx_pid=$!
echo "Example site: $url/"
wait
