#!/usr/bin/env python3
"""Stand-in for the eQSL.cc web site, for running and testing eQSLMaster on a machine without it.

It serves, on 127.0.0.1 and the port given on the command line, the pages that eQSLMaster reads:
login, the inbox and archive month lists, month listings and the callsign search, the card and
icon images, and the confirm, reject and archive forms. Accounts and cards come from
eqsl_data.json beside this file; confirmations, rejections and archiving change only this
process's copy of them.

    python3 stubs/eqsl_stub.py 8080
"""
import http.cookies
import http.server
import json
import os
import secrets
import struct
import sys
import urllib.parse
import zlib
from datetime import datetime

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, "eqsl_data.json")) as data_file:
    DATA = json.load(data_file)
ACCOUNTS = {account["callsign"]: account for account in DATA["accounts"]}
SESSIONS = {}   # session cookie -> account
REMINDERS = {}  # SetReminder number -> (account, listing query)
LOGIN_PAGE = ('<HTML><BODY><FORM ACTION="LoginFinish.cfm" METHOD="POST">Callsign <INPUT NAME="Callsign"> '
              'Password <INPUT NAME="EnteredPassword" TYPE="PASSWORD"></FORM></BODY></HTML>')


def png(width, height, rgb):
    """A plain PNG of one colour, with a darker band along its bottom."""
    dark = bytes(c // 2 for c in rgb)
    rows = []
    for y in range(height):
        rows.append(b"\0" + (dark if y >= height * 4 // 5 else bytes(rgb)) * width)

    def chunk(kind, body):
        return struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body))

    header = struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", header) + chunk(b"IDAT", zlib.compress(b"".join(rows)))
            + chunk(b"IEND", b""))


def colour(qslid):
    n = int(qslid)
    return (90 + n * 37 % 160, 90 + n * 71 % 160, 90 + n * 13 % 160)


def find_card(account, qslid):
    return next((card for card in account["cards"] if card["qslid"] == qslid), None)


def month_of(card):
    return card["date"][:7].replace("-", " ")


def selector_page(account, archive):
    counts = {}
    for card in account["cards"]:
        if card["folder"] == archive:
            counts[month_of(card)] = counts.get(month_of(card), 0) + 1
    links = "".join('<TR><TD>%s</TD><TD><A HREF="InBox.cfm?Archive=%d&Reject=0&LimitDateMonth=%s">%d</A></TD></TR>\n'
                    % (month, archive == "archive", month.replace(" ", "%20"), count)
                    for month, count in sorted(counts.items()))
    return ("<HTML><BODY><!-- Effective '%s' -->\n<TABLE>\n%s</TABLE></BODY></HTML>" % (DATA["effective"], links))


def listing_cards(account, query):
    folder = "archive" if query.get("Archive") == "1" else "inbox"
    cards = [card for card in account["cards"] if card["folder"] == folder]
    if "LimitDateMonth" in query:
        return [card for card in cards if month_of(card) == query["LimitDateMonth"]]
    if "LimitCallsign" in query:
        low = datetime.strptime(query.get("LimitDateLo", "01/01/1900"), "%m/%d/%Y")
        high = datetime.strptime(query.get("LimitDateHi", "12/31/2999"), "%m/%d/%Y")
        return [card for card in cards if card["call"].startswith(query["LimitCallsign"].upper())
                and low <= datetime.strptime(card["date"][:10], "%Y-%m-%d") <= high]
    return cards


def listing_page(account, query):
    rows = []
    for line, card in enumerate(listing_cards(account, query), 1):
        display = urllib.parse.urlencode([("Callsign", card["call"]), ("VisitorCallsign", account["callsign"]),
                                          ("QSODate", card["date"]), ("Band", card["band"]), ("Mode", card["mode"])],
                                         quote_via=urllib.parse.quote)
        details = ", ".join(value for value in (card["call"], card["name"], card["qth"], card["country"]))
        answer = ""
        if card["awaiting"]:
            answer = ('<A HREF="ConfirmQSO.cfm?QSLID=%s">Confirm</A> <A HREF="RejectQSO.cfm?QSLID=%s">Reject</A>'
                      % (card["qslid"], card["qslid"]))
        rows.append('<TR><TD><INPUT TYPE="HIDDEN" NAME="QSLIDLine%d" VALUE="%s"><INPUT TYPE="CHECKBOX" NAME="CheckedLine%d"></TD>'
                    '<TD><IMG SRC="../icons/icon_%s.png" WIDTH="64" HEIGHT="40"></TD>'
                    '<TD><A HREF="DisplayeQSL.cfm?%s">%s</A></TD><TD>%s</TD>'
                    '<TD><A HREF="SendMail.cfm?ContactHamID=%s" onmouseover="showAltMsg(\'%s\')">Mail</A></TD>'
                    '<TD>%s</TD><TD>%s</TD></TR>\n'
                    % (line, card["qslid"], line, card["qslid"], display, card["call"], card["date"][:16],
                       card["hamid"], details, card["report"], answer))
    return ('<HTML><BODY><FORM ACTION="ArchiveeQSLs.cfm" METHOD="POST"><TABLE>\n<TR><TH>Sel</TH><TH>Icon</TH>'
            '<TH>Call</TH><TH>QSO</TH><TH>Mail</TH><TH>RST</TH><TH></TH></TR>\n%s</TABLE></FORM></BODY></HTML>'
            % "".join(rows))


def hidden_form(action, card, fields):
    inputs = "".join('<INPUT TYPE="HIDDEN" NAME="%s" VALUE="%s">\n' % (name, card[key]) for name, key in fields)
    return '<HTML><BODY><form ACTION="%s" METHOD="POST">\n%s</form></BODY></HTML>' % (action, inputs)


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        self.handle_request({})

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        self.handle_request(dict(urllib.parse.parse_qsl(self.rfile.read(length).decode())))

    def handle_request(self, form):
        url = urllib.parse.urlsplit(self.path)
        path = url.path.lower()
        query = dict(urllib.parse.parse_qsl(url.query))
        if path == "/qslcard/loginfinish.cfm":
            return self.login(form)
        if path.startswith("/icons/icon_"):
            return self.image(path[len("/icons/icon_"):-len(".png")], 64, 40)
        if path.startswith("/cffileservlet/_cf_image/_cfi_"):
            return self.image(path.rsplit("_", 1)[1].split(".")[0], 600, 380)
        cookies = http.cookies.SimpleCookie(self.headers.get("Cookie", ""))
        account = SESSIONS.get(cookies["EQSLSESSION"].value) if "EQSLSESSION" in cookies else None
        if account is None:
            return self.send_page(LOGIN_PAGE)
        if path == "/qslcard/inboxselector.cfm":
            return self.send_page(selector_page(account, "archive" if query.get("Archive") == "1" else "inbox"))
        if path == "/qslcard/inbox.cfm":
            if "SetReminder" in query:
                reminded, query = REMINDERS.get(query["SetReminder"], (None, {}))
                if reminded is not account:
                    return self.send_page("<HTML><BODY>The reminder has expired.</BODY></HTML>")
            elif not account["paying"]:
                number = str(len(REMINDERS) + 1)
                REMINDERS[number] = (account, query)
                return self.send_page('<HTML><BODY>Please support eQSL.cc. <A HREF="Inbox.cfm?SetReminder=%s">'
                                      'No I cannot afford it now, remind me later</A></BODY></HTML>' % number)
            return self.send_page(listing_page(account, query))
        if path == "/qslcard/displayeqsl.cfm":
            card = next((card for card in account["cards"] if card["call"] == query.get("Callsign")
                         and card["date"] == query.get("QSODate")), None)
            if card is None:
                return self.send_page("<HTML><BODY>No such eQSL.</BODY></HTML>")
            return self.send_page('<HTML><BODY><IMG SRC="/images/logo.gif"><IMG SRC="/CFFileServlet/_cf_image/_cfi_%s.%s">'
                                  '</BODY></HTML>' % (card["qslid"], "jpg" if card.get("jpeg") else "png"))
        card = find_card(account, form.get("QSLID", query.get("QSLID")))
        if path == "/qslcard/confirmqso.cfm" and card and card["awaiting"]:
            return self.send_page(hidden_form("UpdateLog.cfm", card, [("QSLID", "qslid"), ("Callsign", "call"),
                                                                      ("QSODate", "date"), ("Band", "band"), ("Mode", "mode")]))
        if path == "/qslcard/updatelog.cfm" and card:
            if not card["awaiting"]:
                return self.send_page("<HTML><BODY>Duplicate entry, this QSO is in your log already.</BODY></HTML>")
            card["awaiting"] = False
            return self.send_page("<HTML><BODY>Log entry added for %s at %s.</BODY></HTML>" % (card["call"], form.get("QSOTime")))
        if path == "/qslcard/rejectqso.cfm" and card and card["awaiting"] and card["folder"] == "inbox":
            if self.command == "GET":
                return self.send_page(hidden_form("RejectQSO.cfm", card, [("QSLID", "qslid"), ("Callsign", "call")]))
            card["folder"] = "rejected"
            return self.send_page("<HTML><BODY>Done! The eQSL from %s was rejected.</BODY></HTML>" % card["call"])
        if path == "/qslcard/archiveeqsls.cfm":
            if form.get("CrossCheck") != account["hamid"]:
                return self.send_page("<HTML><BODY>Error: the cross check does not match your account.</BODY></HTML>")
            moved = 0
            for line in range(1, int(form.get("MaxLines", "0")) + 1):
                card = find_card(account, form.get("QSLIDLine%d" % line))
                if card and card["folder"] == "inbox" and form.get("CheckedLine%d" % line) == "on":
                    card["folder"] = "archive"
                    moved += 1
            if moved == 0:
                return self.send_page("<HTML><BODY>No eQSL was moved.</BODY></HTML>")
            return self.send_page("<HTML><BODY>%d eQSLs archived.</BODY></HTML>" % moved)
        self.send_page("<HTML><BODY>Not found.</BODY></HTML>", 404)

    def login(self, form):
        account = ACCOUNTS.get(form.get("Callsign", "").upper())
        if account is None or account["password"] != form.get("EnteredPassword"):
            return self.send_page("<HTML><BODY>Callsign or password error. " + LOGIN_PAGE + "</BODY></HTML>")
        session = secrets.token_hex(8)
        SESSIONS[session] = account
        cookies = [("EQSLSESSION", session), ("LOGINCALLSIGN", account["callsign"]), ("LOGINHAMID", account["hamid"])]
        self.send_page("<HTML><BODY>Welcome %s</BODY></HTML>" % account["callsign"], 200,
                       [("Set-Cookie", "%s=%s; Path=/" % cookie) for cookie in cookies])

    def image(self, qslid, width, height):
        card = next((card for account in DATA["accounts"] for card in account["cards"] if card["qslid"] == qslid), None)
        if card is None:
            return self.send_page("<HTML><BODY>Not found.</BODY></HTML>", 404)
        if card.get("jpeg") and width > 64:
            with open(os.path.join(HERE, "card.jpg"), "rb") as jpeg:
                return self.send_body(jpeg.read(), "image/jpeg")
        self.send_body(png(width, height, colour(qslid)), "image/png")

    def send_page(self, html, status=200, headers=()):
        self.send_body(html.encode(), "text/html; charset=UTF-8", status, headers)

    def send_body(self, body, content_type, status=200, headers=()):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler)
    print("eQSL.cc stand-in on http://127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
