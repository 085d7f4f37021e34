#!/usr/bin/env bash
# Makes the stand-in server's certificate: a local CA (added to Mono's trust store of this user)
# and one server certificate for the outside hosts the libraries call over https, so that
# https_proxy can send those requests to the stand-in server. Usage: make-cert.sh <folder>
set -euo pipefail
dir=${1:-$HOME/.standin}
mkdir -p "$dir"
[ -f "$dir/stand-in.pfx" ] && exit 0
# Made in a folder of its own and moved in, the pfx last, after its CA is trusted: a run beside
# this one (parallel test projects) never sees half-made files.
tmp=$(mktemp -d "$dir/new.XXXXXX")
cd "$tmp"
hosts="api.downloader.example store.downloader.example downloader.example service.example lookup.example
install.partners api.github.com github.com api.myip.com worldtimeapi.org checkout.paddle.com v3.paddleapi.com
data.fixer.io www.youtube.com youtube.com i.ytimg.com i3.ytimg.com vimeo.com player.vimeo.com api.dailymotion.com
www.dailymotion.com www.tiktok.com vm.tiktok.com vt.tiktok.com m.tiktok.com www.facebook.com fb.watch
www.instagram.com"
san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=Stand-in server CA" \
  -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=stand-in" 2>/dev/null
printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "${san%,}" > server.ext
openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out server.crt -days 3650 -extfile server.ext 2>/dev/null
# Mono reads only the older PKCS#12 ciphers.
openssl pkcs12 -export -out stand-in.pfx -inkey server.key -in server.crt -passout pass: \
  -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
cert-sync --user ca.crt >/dev/null
mv ca.crt ca.key server.crt server.key "$dir"/
mv stand-in.pfx "$dir"/
cd "$dir" && rm -rf "$tmp"
