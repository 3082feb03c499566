#!/usr/bin/env python3
"""Stand-in for Azure AI Translator's translate call (Translator Text API 3.0).

It cannot translate: each text comes back marked as Polish, "[pl] " + the text it was sent, so a
caller sees its own text travel there and back. It checks the Ocp-Apim-Subscription-Key header
against KEY and answers 401 with Azure's error shape otherwise. DELAY (seconds) slows every answer.
Usage: translator_server.py PORT KEY [DELAY]
"""
import json, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

PORT, KEY = int(sys.argv[1]), sys.argv[2]
DELAY = float(sys.argv[3]) if len(sys.argv) > 3 else 0


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlsplit(self.path)
        texts = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
        time.sleep(DELAY)
        to = parse_qs(url.query).get("to", ["pl"])[0]
        if url.path != "/translate":
            status, body = 404, {"error": {"code": 404000, "message": "The requested resource was not found."}}
        elif self.headers.get("Ocp-Apim-Subscription-Key") != KEY:
            status, body = 401, {"error": {"code": 401000, "message": "The request is not authorized because credentials are missing or invalid."}}
        else:
            status, body = 200, [{"translations": [{"text": f"[{to}] {t['Text']}", "to": to}]} for t in texts]
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
