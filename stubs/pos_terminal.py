#!/usr/bin/env python3
"""Stand-in for the ECR card terminal (the device) that Galleza.Ecr.Bridge pays on; it only lets the library run.

usage: python3 stubs/pos_terminal.py POS_PORT EVENT_PORT CARD_WAIT_SECONDS

Listens on 127.0.0.1. At POS_PORT it answers melecr's ECHO and SALE requests (stubs/melecr.c); at EVENT_PORT the
cancel "ECR0101Q/01" of a running sale. Every message is a 2-byte big-endian length, then ASCII text.
A sale waits CARD_WAIT_SECONDS for the test card, then is approved, unless a cancel came first: then it is declined.
"""
import datetime
import itertools
import socket
import socketserver
import struct
import sys
import threading

POS_PORT, EVENT_PORT, CARD_WAIT = int(sys.argv[1]), int(sys.argv[2]), float(sys.argv[3])
stans = itertools.count(1)
lock = threading.Lock()
running_sale = None  # set by a cancel while a sale waits for the card


def receive(sock):
    length = struct.unpack(">H", sock.recv(2, socket.MSG_WAITALL))[0]
    return sock.recv(length, socket.MSG_WAITALL).decode("ascii")


def send(sock, text):
    data = text.encode("ascii")
    sock.sendall(struct.pack(">H", len(data)) + data)


def sell(session_no, amount):
    global running_sale
    cancelled = threading.Event()
    with lock:
        running_sale = cancelled
    declined = cancelled.wait(CARD_WAIT)
    with lock:
        running_sale = None
    stan = next(stans)
    now = datetime.datetime.now()
    return [session_no, "33" if declined else "0", "000000", "VISA", amount, amount, "4761739001010010", "01",
            "000001", f"{stan:06d}", f"{now:%y%j}{stan:07d}", f"{stan % 1000000:06d}", "12345678", f"{now:%Y%m%d%H%M%S}"]


class Pos(socketserver.BaseRequestHandler):
    def handle(self):
        fields = receive(self.request).split("/", 2)
        if fields[:2] == ["ECR0101Q", "ECHO"]:
            send(self.request, "ECR0101R/0/" + fields[2])
        elif fields[:2] == ["ECR0101Q", "SALE"]:
            request = fields[2].split("/")
            send(self.request, "ECR0101R/" + "/".join(sell(request[0], request[1])))


class Event(socketserver.BaseRequestHandler):
    def handle(self):
        code = "02"  # Invalid: not a cancel
        if receive(self.request) == "ECR0101Q/01":
            with lock:
                code = "00" if running_sale else "01"
                if running_sale:
                    running_sale.set()
        send(self.request, "ECR0101R/" + code)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    pos, events = Server(("127.0.0.1", POS_PORT), Pos), Server(("127.0.0.1", EVENT_PORT), Event)
    threading.Thread(target=events.serve_forever, daemon=True).start()
    print(f"pos_terminal listening on 127.0.0.1:{POS_PORT} (pos) and :{EVENT_PORT} (events)", flush=True)
    pos.serve_forever()
