#!/usr/bin/env python3
"""Stand-in for SQL Server (the service database of MPTMailClient); not part of the product.

Speaks just enough TDS 7.4 on 127.0.0.1 for System.Data.SqlClient: pre-login (no encryption),
login, and RPC calls of usp_MI_Notifications_i. Each call is stored as one notification row, a JSON
object a line, appended to ROWFILE, and its new identity (1, 2, 3, ... per file) is returned in
@NotificationID. Any other procedure, or a SQL batch, gets error 2812 as SQL Server gives for an
unknown procedure.

Usage: python3 tds_server.py PORT ROWFILE
"""
import datetime
import json
import os
import socketserver
import struct
import sys
import threading

PROCEDURE = "usp_MI_Notifications_i"
PRELOGIN, LOGIN7, RPC, BATCH, REPLY = 0x12, 0x10, 0x03, 0x01, 0x04
PACKET_SIZE = 4096
lock = threading.Lock()


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(token, status, count=0):
    return bytes([token]) + struct.pack("<HHQ", status, 0, count)


def error(number, message):
    body = struct.pack("<iBB", number, 1, 16) + us_varchar(message) + b_varchar("sqlserver-stub") + b_varchar("") + struct.pack("<i", 1)
    return b"\xAA" + struct.pack("<H", len(body)) + body


def prelogin_reply():
    # VERSION, ENCRYPTION = 2 (not supported, so the client does not start TLS), INSTOPT, MARS.
    options = [(0x00, bytes([16, 0, 0, 0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x04, b"\x00")]
    offset = len(options) * 5 + 1
    head, data = b"", b""
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return head + b"\xFF" + data


def login_reply():
    # Collation SQL_Latin1_General_CP1_CI_AS (code page 1252): the client needs it for varchar.
    env = b"\x07" + b"\x05\x09\x04\xD0\x00\x34" + b"\x00"
    ack = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("sqlserver-stub") + bytes([16, 0, 0, 0])
    return (b"\xE3" + struct.pack("<H", len(env)) + env + b"\xAD" + struct.pack("<H", len(ack)) + ack
            + done(0xFD, 0))


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def text(self, chars):
        return self.take(chars * 2).decode("utf-16-le")


def read_value(r):
    """Reads one parameter's TYPE_INFO and value, as SqlClient sends them."""
    kind = r.unpack("B")
    if kind in (0x26, 0x68, 0x6F):  # INTN, BITN, DATETIMN
        r.take(1)
        raw = r.take(r.unpack("B"))
        if not raw:
            return None
        if kind == 0x26:
            return int.from_bytes(raw, "little", signed=True)
        if kind == 0x68:
            return raw != b"\x00"
        days, ticks = struct.unpack("<iI", raw)
        moment = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
        return moment.isoformat(sep=" ")
    if kind == 0xA7:  # VARCHAR
        r.take(7)
        length = r.unpack("<H")
        if length == 0xFFFF:
            return None
        raw = r.take(length)
    elif kind == 0x23:  # TEXT
        r.take(9)
        length = r.unpack("<I")
        if length == 0xFFFFFFFF:
            return None
        raw = r.take(length)
    else:
        raise ValueError("type 0x%02X is not handled by this stand-in" % kind)
    return raw.decode("cp1252")


def queue_row(rowfile, values):
    with lock:
        rows = 0
        if os.path.exists(rowfile):
            with open(rowfile, encoding="utf-8") as existing:
                rows = sum(1 for line in existing if line.strip())
        row = {"NotificationID": rows + 1}
        row.update(values)
        with open(rowfile, "a", encoding="utf-8") as out:
            out.write(json.dumps(row) + "\n")
        return rows + 1


def rpc_reply(payload, rowfile):
    r = Reader(payload)
    r.take(r.unpack("<I") - 4)  # ALL_HEADERS
    length = r.unpack("<H")
    name = "sp#%d" % r.unpack("<H") if length == 0xFFFF else r.text(length)
    r.take(2)  # option flags
    if name.split(".")[-1].strip("[]") != PROCEDURE:
        return error(2812, "Could not find stored procedure '%s'." % name) + done(0xFE, 0x02)
    values, outputs, ordinal = {}, [], 0
    while r.pos < len(r.data):
        param = r.text(r.unpack("B"))
        status = r.unpack("B")
        value = read_value(r)
        if status & 0x01:
            outputs.append((ordinal, param))
        else:
            values[param.lstrip("@")] = value
        ordinal += 1
    identity = queue_row(rowfile, values)
    reply = b"\x79" + struct.pack("<i", 0)
    for ordinal, param in outputs:
        reply += (b"\xAC" + struct.pack("<H", ordinal) + b_varchar(param) + b"\x01" + struct.pack("<IH", 0, 1)
                  + b"\x26\x04\x04" + struct.pack("<i", identity))
    return reply + done(0xFE, 0x10, 1)


class Handler(socketserver.BaseRequestHandler):
    def receive(self):
        kind, payload = None, b""
        while True:
            head = self.read(8)
            if head is None:
                return None, None
            kind, status, length = head[0], head[1], struct.unpack(">H", head[2:4])[0]
            payload += self.read(length - 8) or b""
            if status & 0x01:
                return kind, payload

    def read(self, n):
        data = b""
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, payload):
        chunk = PACKET_SIZE - 8
        parts = [payload[i:i + chunk] for i in range(0, len(payload), chunk)] or [b""]
        for i, part in enumerate(parts):
            status = 0x01 if i == len(parts) - 1 else 0x00
            self.request.sendall(struct.pack(">BBHHBB", REPLY, status, len(part) + 8, 0, i + 1, 0) + part)

    def handle(self):
        while True:
            kind, payload = self.receive()
            if kind is None:
                return
            if kind == PRELOGIN:
                self.send(prelogin_reply())
            elif kind == LOGIN7:
                self.send(login_reply())
            elif kind == RPC:
                self.send(rpc_reply(payload, self.server.rowfile))
            elif kind == BATCH:
                batch = Reader(payload)
                batch.take(batch.unpack("<I") - 4)
                text = batch.take(len(payload)).decode("utf-16-le").strip()
                self.send(error(2812, "Could not find stored procedure '%s'." % text) + done(0xFD, 0x02))


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    server = Server(("127.0.0.1", int(sys.argv[1])), Handler)
    server.rowfile = sys.argv[2]
    print("sqlserver stand-in listening on 127.0.0.1:%s, rows in %s" % (sys.argv[1], sys.argv[2]), flush=True)
    server.serve_forever()
