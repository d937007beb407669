#!/usr/bin/env python3
"""Stand-in for the studio.example account and update server, for runs on this machine.

GET serves the files under stubs/sunucu/ (the update manifest guncelleme/hydrhino.json and the
package it names). Every POST, the sign-in among them, is refused with 403 and {"hata": "..."}:
no licence can be issued here.

Usage: python3 stubs/sunucu.py PORT   (binds 127.0.0.1:PORT)
"""
import functools
import http.server
import json
import os
import sys


class Sunucu(http.server.SimpleHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        govde = json.dumps({"hata": "Giriş reddedildi: bu sunucu lisans vermez."}).encode()
        self.send_response(403)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(govde)))
        self.end_headers()
        self.wfile.write(govde)


klasor = os.path.join(os.path.dirname(os.path.abspath(__file__)), "sunucu")
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), functools.partial(Sunucu, directory=klasor)).serve_forever()
