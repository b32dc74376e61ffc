#!/usr/bin/env python3
"""Stand-in for the MFD's registration SOAP web service, a device these machines lack.

Serves the operations of src/RegistrationManagerService.cs over HTTPS on 127.0.0.1 with a
self-signed certificate made at start, checks HTTP Basic credentials and keeps the
registrations in memory by Name.  Usage: mfd.py PORT USERNAME PASSWORD CERTFILE (PORT 0: a free
one; it prints the port it listens on).  It writes its certificate, for 127.0.0.1, to CERTFILE."""
import base64, hashlib, http.server, os, ssl, subprocess, sys, tempfile
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape

NS = "urn:RegistrationManagerService"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
FIELDS = ("Name", "Url", "VendorName", "ToolsIconUrl", "SmallIconUrl", "DescriptionUrl", "Description", "IsDisabled")
VERSION = (1, 0, 0)
registrations = {}  # Name -> (fields, browser type)


class Fault(Exception):
    pass


def local(tag):
    return tag.rsplit("}", 1)[-1]


def children(element):
    return {local(child.tag): child for child in element}


def text(element, name):
    child = children(element).get(name)
    return child.text or "" if child is not None else None


def xml(name, value):
    if isinstance(value, dict):
        value = "".join(xml(k, v) for k, v in value.items() if v is not None)
    else:
        value = escape(str(value))
    return "<%s>%s</%s>" % (name, value, name)


def checksum(name):
    return hashlib.sha256(repr(registrations[name]).encode()).hexdigest()


def call(operation, request):
    if operation == "GetInterfaceVersion":
        return xml("InterfaceVersion", dict(zip(("MajorVersion", "MinorVersion", "Revision"), VERSION)))
    if operation == "PutRegistration":
        item = children(request).get("registration")
        fields = {f: text(item, f) for f in FIELDS} if item is not None else {}
        if not fields.get("Name"):
            raise Fault("A registration needs a Name")
        registrations[fields["Name"]] = (fields, text(request, "browserType"))
        return ""
    if operation == "ListRegistrations":
        return "".join(xml("element", {"name": name}) for name in registrations)
    name = text(request, "name")
    if name not in registrations:
        raise Fault("No registration named %s" % name)
    if operation == "GetRegistration":
        return xml("GetRegistrationResult", {"registration": registrations[name][0], "checksum": checksum(name)})
    if operation == "DeleteRegistration":
        if text(request, "checksum") != checksum(name):
            raise Fault("The checksum of %s does not match" % name)
        del registrations[name]
        return ""
    raise Fault("Unknown operation %s" % operation)


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        if self.headers.get("Authorization") != "Basic " + CREDENTIALS:
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="MFD"')
            self.send_header("Content-Length", "0")
            self.end_headers()
            return
        body = ET.fromstring(self.rfile.read(int(self.headers["Content-Length"])))
        request = next(iter(children(body)["Body"]))
        operation = local(request.tag)
        try:
            status, content = 200, '<%sResponse xmlns="%s">%s</%sResponse>' % (operation, NS, call(operation, request), operation)
        except Fault as fault:
            status, content = 500, "<soap:Fault><faultcode>soap:Client</faultcode>%s</soap:Fault>" % xml("faultstring", fault)
        data = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body></soap:Envelope>'
                % (SOAP, content)).encode()
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port, username, password, cert = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
    CREDENTIALS = base64.b64encode(("%s:%s" % (username, password)).encode()).decode()
    key = os.path.join(tempfile.mkdtemp(), "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1", "-subj", "/CN=127.0.0.1",
                    "-addext", "subjectAltName=IP:127.0.0.1", "-keyout", key, "-out", cert], check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    server = http.server.HTTPServer(("127.0.0.1", port), Handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print(server.server_address[1], flush=True)
    server.serve_forever()
