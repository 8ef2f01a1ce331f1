#!/usr/bin/env python3
"""Stand-in for the update server (http://update.example/ and the Updater's URL): serves a folder
(stubs/server, or the second argument) on 127.0.0.1 at the port given as the first argument.
A request in proxy form (the whole URL in its request line, as wget sends it through http_proxy)
is answered by that URL's path.  Usage: server.py PORT [FOLDER]"""
import functools, http.server, os, sys, urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        if not self.path.startswith("/"):
            self.path = urllib.parse.urlsplit(self.path).path
        super().do_GET()


folder = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "server")
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), functools.partial(Handler, directory=folder)).serve_forever()
