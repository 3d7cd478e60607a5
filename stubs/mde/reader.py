#!/usr/bin/env python3
"""Stand-in for the MDE tag reader on its serial line (38400 8N1), as 002_PortalPluginsManager talks
to it when MDE_Use_SerialCommDll is false (protocol: Utils/ImproxCommandsAndResponses.cs).

    reader.py DEVICES

It serves a pseudo-terminal. While the reader is plugged in (the folder DEVICES/mde/ exists) it
announces the port in DEVICES/ports/mde (the port path, then the description "MDE Reader") and
answers: the tag request with the first tag of DEVICES/mde/tag (one tag per line,
"<type> <hex code>"; no file or no tag: type 00), the synchronisation with the reader's serial
number, a command with a wrong CRC or length with an error frame; it notes each beep/LED command
in DEVICES/mde/signals. It ends when the process that started it ends."""
import binascii
import os
import select
import sys
import tty

HEADER, SYNC, REQUEST_TAG = "FD", "A5", "C000"
ERROR = "FF"
SERIAL = "8502B70000"
SIGNALS = {"LBG": "long beep, green LED", "LBR": "long beep, red LED"}


def crc(text):
    return "%04X" % binascii.crc_hqx(text.encode("ascii"), 0xFFFF)


def frame(body):
    return (body + crc(body) + "\r").encode("ascii")


def tag(folder):
    """(type, hex code) of the first tag in the tag file, or None."""
    try:
        with open(os.path.join(folder, "tag")) as f:
            for line in f:
                parts = line.split()
                if len(parts) == 2 and parts[0].isdigit() and 0 < int(parts[0]) < 256:
                    int(parts[1], 16)
                    return int(parts[0]), parts[1].upper()
    except (OSError, ValueError):
        pass
    return None


def answer(line, folder):
    if line.startswith("@"):
        with open(os.path.join(folder, "signals"), "a") as f:
            f.write(SIGNALS.get(line[1:], "unknown " + line[1:]) + "\n")
        return b""
    body, check = line[:-4], line[-4:]
    if not body.startswith(HEADER) or crc(body) != check or len(body) < 6:
        return frame(HEADER + ERROR)
    command = body[6:]
    if int(body[2:6], 16) * 2 != len(command):
        return frame(HEADER + ERROR)
    if command == SYNC:
        return frame(HEADER + SYNC + SERIAL)
    if command == REQUEST_TAG:
        found = tag(folder)
        kind, code = found if found else (0, "0")
        return frame(HEADER + REQUEST_TAG + SERIAL + "%02X" % kind + code.rjust(14, "0")[-14:])
    return frame(HEADER + ERROR)


def main():
    devices = sys.argv[1]
    folder = os.path.join(devices, "mde")
    announcement = os.path.join(devices, "ports", "mde")
    master, slave = os.openpty()
    tty.setraw(slave)
    port = os.ttyname(slave)
    parent = os.getppid()
    received = ""
    try:
        while os.getppid() == parent:
            plugged = os.path.isdir(folder)
            if plugged and not os.path.exists(announcement):
                os.makedirs(os.path.dirname(announcement), exist_ok=True)
                with open(announcement, "w") as f:
                    f.write(port + "\nMDE Reader\n")
            elif not plugged and os.path.exists(announcement):
                os.remove(announcement)
            if not select.select([master], [], [], 0.2)[0]:
                continue
            received += os.read(master, 1024).decode("latin-1")
            while "\n" in received:
                line, received = received.split("\n", 1)
                line = line.strip()
                if line and plugged:
                    os.write(master, answer(line, folder))
    finally:
        if os.path.exists(announcement):
            os.remove(announcement)


if __name__ == "__main__":
    main()
