#!/usr/bin/env python3
"""Stand-in for the Google / Microsoft sign-in services (OAuth 2.0 authorization code flow with PKCE).

It cannot sign anybody in for real: /authorize approves at once as the e-mail address given on the
command line and redirects to the app's loopback address with a code; /deny refuses with
error=access_denied. /token exchanges the code (the PKCE verifier is checked) or a refresh token for
tokens, /userinfo returns the address for an access token, and /introspect answers Dovecot's oauth2
passdb, so IMAP and SMTP XOAUTH2 logins work with the tokens it issued.
Usage: signin_server.py PORT EMAIL
"""
import base64, hashlib, json, secrets, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlencode, urlsplit, parse_qs

PORT, EMAIL = int(sys.argv[1]), sys.argv[2]
codes, access, refresh = {}, set(), set()


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body=None, location=None):
        self.send_response(status)
        if location:
            self.send_header("Location", location)
        data = json.dumps(body).encode() if body is not None else b""
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path in ("/authorize", "/deny"):
            if url.path == "/deny":
                answer = {"error": "access_denied", "state": q.get("state", "")}
            else:
                code = secrets.token_urlsafe(16)
                codes[code] = (q["code_challenge"], q["redirect_uri"])
                answer = {"code": code, "state": q.get("state", "")}
            self.reply(302, location=q["redirect_uri"] + "?" + urlencode(answer))
        elif url.path == "/userinfo":
            token = self.headers.get("Authorization", "").removeprefix("Bearer ")
            self.reply(200, {"email": EMAIL}) if token in access else self.reply(401, {"error": "invalid_token"})
        else:
            self.reply(404, {"error": "not_found"})

    def do_POST(self):
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode()).items()}
        if self.path == "/introspect":
            self.reply(200, {"active": True, "email": EMAIL} if form.get("token") in access else {"active": False})
            return
        if form.get("grant_type") == "authorization_code":
            challenge, redirect = codes.pop(form.get("code"), (None, None))
            verifier = form.get("code_verifier", "").encode()
            computed = base64.urlsafe_b64encode(hashlib.sha256(verifier).digest()).rstrip(b"=").decode()
            valid = challenge == computed and redirect == form.get("redirect_uri")
        else:
            valid = form.get("refresh_token") in refresh
        if not valid:
            self.reply(400, {"error": "invalid_grant"})
            return
        tokens = {"access_token": secrets.token_urlsafe(24), "refresh_token": secrets.token_urlsafe(24),
                  "expires_in": 3600, "token_type": "Bearer"}
        access.add(tokens["access_token"])
        refresh.add(tokens["refresh_token"])
        self.reply(200, tokens)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
