#!/usr/bin/env python3
"""Host stand-in: the active-tag reader, a TCP server on 127.0.0.1 speaking the reader's line
protocol as Reader.cs and StreamEngine.cs use it (commands and replies end in CR).

    python3 stubs/reader.py PORT TAGFILE

TAGFILE holds what the reader hears, one reader line per tag, for example
    H,00001234,GABCDEF,S80,P2
It is read anew every second; while reading (M,433 / M,40 / M,20) each line whose group was loaded
with G is sent once a second. A line in it starting with DD, or =,V, replaces the reader's
diagnostics or battery reply.
"""
import socket
import sys
import threading
import time

VERSION = "V,Mini Reader,BT-3.0c,DSP_40MHz,L"
REPLIES = {
    "VV": "VV,BT-3.0c,DSP_40MHz,F_433MHz",
    "YB": "=,YB,Mini,0030,ET5-106C8B,123456C8B,1,Override",
    ":ver": "=,ver,M310,920,Ubicom_08_06_02_25_06_26",
    ":get,model": "=,get,model,Mini Reader",
}


class Reader:
    def __init__(self, tagfile):
        self.tagfile = tagfile
        self.range = 8
        self.sensitivity = 1
        self.groups = set()
        self.reading = False
        self.events = 0
        self.lock = threading.Lock()

    def heard(self):
        try:
            with open(self.tagfile) as f:
                return [line.strip() for line in f if line.strip()]
        except OSError:
            return []

    def special(self, prefix, default):
        for line in self.heard():
            if line.startswith(prefix):
                return line
        return default

    def tag_lines(self):
        lines = []
        for line in self.heard():
            fields = line.split(",")
            if fields[0] in ("H", "M") and any(f[1:] in self.groups for f in fields[2:] if f.startswith("G")):
                lines.append(line)
        return lines

    def answer(self, cmd):
        """Returns the reply line to a command, or None for a command the reader takes silently."""
        print("reader: " + cmd, file=sys.stderr, flush=True)
        fields = cmd.split(",")
        with self.lock:
            if cmd in ("V", "J"):
                return cmd + VERSION[1:]
            if cmd in REPLIES:
                return REPLIES[cmd]
            if fields[0] == "R" and len(fields) <= 2:
                if len(fields) == 2:
                    self.range = int(fields[1])
                return "=,R,%d" % self.range
            if fields[0] == "S" and len(fields) <= 2:
                if len(fields) == 2:
                    self.sensitivity = int(fields[1])
                return "=,S,%d" % self.sensitivity
            if cmd == "WB":
                return self.special("=,V,", "=,V,6755 (Volts),97%")
            if cmd == "DD":
                return self.special("DD,", "DD,40,42,%d,0,%d,64" % (self.events, len(self.groups)))
            if cmd == "GR":
                self.groups.clear()
                return None
            if fields[0] == "G" and len(fields) > 2:
                self.groups.add(fields[1])
                return None
            if fields[0] == "M" and len(fields) == 2:
                self.reading = fields[1] in ("433", "40", "20")
                return None
            if fields[0] == "O":
                return None
        return "E,2"


def serve(reader, conn):
    stop = threading.Event()
    sending = threading.Lock()

    def send(line):
        with sending:
            conn.sendall((line + "\r").encode("ascii"))

    def beacons():
        while not stop.wait(1.0):
            with reader.lock:
                lines = reader.tag_lines() if reader.reading else []
                reader.events += len(lines)
            try:
                for line in lines:
                    send(line)
            except OSError:
                return

    threading.Thread(target=beacons, daemon=True).start()
    buf = ""
    try:
        while True:
            data = conn.recv(1024)
            if not data:
                break
            buf += data.decode("ascii", "replace")
            while "\r" in buf:
                cmd, buf = buf.split("\r", 1)
                cmd = cmd.strip()
                if cmd:
                    reply = reader.answer(cmd)
                    if reply is not None:
                        send(reply)
    except OSError:
        pass
    finally:
        stop.set()
        conn.close()


def main():
    port, tagfile = int(sys.argv[1]), sys.argv[2]
    reader = Reader(tagfile)
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen(1)
    print("reader: listening on %d" % port, file=sys.stderr, flush=True)
    while True:
        conn, _ = server.accept()
        threading.Thread(target=serve, args=(reader, conn), daemon=True).start()


if __name__ == "__main__":
    main()
