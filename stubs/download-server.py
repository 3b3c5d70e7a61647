#!/usr/bin/env python3
"""Stand-in for the two vendor download hosts (content.cloudfiles.example/downloads/ and
downloads.example/storage/), which can't be reached here. Run as `download-server.py PORT`:
an HTTP proxy on 127.0.0.1 that answers each proxied GET from the file under this folder
whose path is the URL's path, with Content-Length, and 404 for what it doesn't hold.
Point the program at it with the Windows proxy setting (ProxyEnable 1, ProxyServer 127.0.0.1:PORT)."""
import http.server, os, sys, urllib.parse

ROOT = os.path.dirname(os.path.abspath(__file__))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        rel = urllib.parse.urlsplit(self.path).path.lstrip('/')
        path = os.path.normpath(os.path.join(ROOT, rel))
        if not path.startswith(ROOT + os.sep) or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as f:
            data = f.read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == '__main__':
    http.server.ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
