#!/bin/sh
# Setup for the vendor-server STAND-IN (stubs/server/vendor_server.py); run as root, any number
# of times. Makes a self-signed certificate for both host names URLDownload uses, makes the system
# and Mono trust it, and points both names at this machine in /etc/hosts.
# Needs: openssl, ca-certificates, ca-certificates-mono (cert-sync), python3.
set -e
CRT=/usr/local/share/ca-certificates/elronex-vendor.crt
KEY=/etc/ssl/private/elronex-vendor.key
NAMES="www.vendor-cn.example www.vendor-intl.example"
if [ ! -f "$CRT" ] || [ ! -f "$KEY" ]; then
    mkdir -p /usr/local/share/ca-certificates /etc/ssl/private
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=www.vendor-cn.example" \
        -addext "subjectAltName=DNS:www.vendor-cn.example,DNS:www.vendor-intl.example" \
        -keyout "$KEY" -out "$CRT" 2>/dev/null
fi
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null
grep -q "www.vendor-cn.example" /etc/hosts || echo "127.0.0.1 $NAMES" >> /etc/hosts
