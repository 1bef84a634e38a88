#!/usr/bin/env python3
"""Stand-in tile server for OSM Explorer: the real OSM and MapQuest tile servers can't be reached
here. Answers GET /osm/{z}/{x}/{y}.png and /mapquest/{z}/{x}/{y}.png with a plain 256x256 PNG
placeholder tile: a flat colour for each source, with a darker border so the tile grid shows.
Usage: tileserver.py [port]   (default 8077, on localhost only)"""
import re, struct, sys, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

COLOURS = {"osm": ((242, 239, 233), (200, 196, 188)), "mapquest": ((222, 234, 246), (170, 190, 215))}


def png(fill, border):
    rows = b"".join(b"\0" + b"".join(bytes(border if x in (0, 255) or y in (0, 255) else fill) for x in range(256))
                    for y in range(256))
    chunk = lambda kind, data: struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 256, 256, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


TILES = {source: png(*colours) for source, colours in COLOURS.items()}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        match = re.fullmatch(r"/(osm|mapquest)/\d+/\d+/\d+\.png", self.path)
        if not match:
            self.send_error(404)
            return
        body = TILES[match.group(1)]
        self.send_response(200)
        self.send_header("Content-Type", "image/png")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("localhost", int(sys.argv[1]) if len(sys.argv) > 1 else 8077), Handler).serve_forever()
