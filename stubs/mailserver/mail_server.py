#!/usr/bin/env python3
"""Stand-in for the mail server that MptWebMailClient posts to; not part of the product.

Listens on 127.0.0.1 for POSTed mail_request XML documents. Each readable request becomes one folder
in OUTBOX: mail.txt (from, to, cc, bcc, subject, body) and every attachment decoded to its own file.
The answer is <response status="true" error="" errornumber="0"/>. A request that cannot be read, or
an address without '@', is refused with status="false", an error text and a non-zero errornumber,
and nothing is written.

Usage: python3 mail_server.py PORT OUTBOX
"""
import base64
import http.server
import os
import sys
import threading
import xml.etree.ElementTree as ET
from xml.sax.saxutils import quoteattr

lock = threading.Lock()


def addresses(root, tag):
    return [a.get("id", "") for a in root.findall(tag + "/address")]


def deliver(outbox, body):
    """Writes the mail into the outbox; returns (error text, error number), ("", 0) when sent."""
    try:
        root = ET.fromstring(body)
        if root.tag != "mail_request":
            raise ValueError("root element is not mail_request")
        attachments = [(os.path.basename(a.get("name", "")), base64.b64decode(a.get("data", ""), validate=True))
                       for a in root.findall("attchments/attachment")]
    except (ET.ParseError, ValueError) as e:
        return "Unreadable mail request: %s" % e, 1
    fields = {tag: addresses(root, tag) for tag in ("from", "to", "cc", "bcc")}
    if not fields["to"]:
        return "No recipient", 2
    for address in sum(fields.values(), []):
        if "@" not in address:
            return "Invalid address: %s" % address, 3
    subject = root.find("subject")
    with lock:
        folder = os.path.join(outbox, "%04d" % (len(os.listdir(outbox)) + 1))
        os.makedirs(folder)
    with open(os.path.join(folder, "mail.txt"), "w", encoding="utf-8") as mail:
        for tag in ("from", "to", "cc", "bcc"):
            mail.write("%s: %s\n" % (tag, ", ".join(fields[tag])))
        mail.write("subject: %s\n\n%s" % (subject.get("value", "") if subject is not None else "",
                                          root.findtext("body", "")))
    for name, data in attachments:
        with open(os.path.join(folder, name or "attachment"), "wb") as out:
            out.write(data)
    return "", 0


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        error, number = deliver(self.server.outbox, body)
        reply = '<response status="%s" error=%s errornumber="%d"/>' % (
            "false" if number else "true", quoteattr(error), number)
        data = reply.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.outbox = sys.argv[2]
    os.makedirs(server.outbox, exist_ok=True)
    print("mail server stand-in on http://127.0.0.1:%s/, outbox %s" % (sys.argv[1], sys.argv[2]), flush=True)
    server.serve_forever()
