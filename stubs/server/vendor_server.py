#!/usr/bin/env python3
# STAND-IN for the vendor's download server (www.vendor-cn.example / www.vendor-intl.example),
# which FormMain's update check (URLDownload) reads over HTTPS. Not the real server.
# Serves the files of FOLDER under /download/ on port 443 with the certificate that
# stubs/setup-server.sh made; "Range: bytes=N-" is answered with 206, so a download resumes.
# Usage (as root): python3 vendor_server.py FOLDER [PORT]
import http.server
import os
import ssl
import sys

CERT = "/usr/local/share/ca-certificates/elronex-vendor.crt"
KEY = "/etc/ssl/private/elronex-vendor.key"


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        name = os.path.basename(self.path)
        path = os.path.join(FOLDER, name)
        if not self.path.startswith("/download/") or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            data = f.read()
        start = 0
        rng = self.headers.get("Range", "")
        if rng.startswith("bytes="):
            start = int(rng[6:].split("-")[0])
            self.send_response(206)
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, len(data) - 1, len(data)))
        else:
            self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(len(data) - start))
        self.end_headers()
        self.wfile.write(data[start:])


FOLDER = sys.argv[1]
server = http.server.ThreadingHTTPServer(("", int(sys.argv[2]) if len(sys.argv) > 2 else 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(CERT, KEY)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
