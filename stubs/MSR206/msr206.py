#!/usr/bin/env python3
# Stand-in for the serial magstripe card encoder (the MSR206 command set the program's MSR206U
# class uses): a serial device on a pseudo-terminal. While DEVICES/magstripe/ exists the encoder is
# plugged in and announced in DEVICES/ports/magstripe (its port path, then "MSR206 Encoder").
# The card in front of it is the file DEVICES/magstripe/card: three lines, the data of tracks 1, 2
# and 3 without sentinels (an empty line is a blank track). Reads answer from the file, writes and
# erases change it; with no card file a card command waits for one until the next reset (ESC a).
#
#   python3 stubs/MSR206/msr206.py DEVICES
#
# It ends when the process that started it ends (stubs/run starts it before the program).
import os
import pty
import select
import sys
import tty

ESC, FS = 0x1B, 0x1C
devices = sys.argv[1]
folder = os.path.join(devices, "magstripe")
card = os.path.join(folder, "card")
announcement = os.path.join(devices, "ports", "magstripe")
# ISO track alphabets (sentinels excluded) and lengths.
ALPHABETS = [(set(range(0x20, 0x60)) - {0x25, 0x3F}, 76), (set(range(0x30, 0x40)) - {0x3B, 0x3F}, 37),
             (set(range(0x30, 0x40)) - {0x3B, 0x3F}, 104)]


def log(text):
    print("msr206: " + text, file=sys.stderr, flush=True)


def read_card():
    with open(card, encoding="latin-1") as f:
        lines = f.read().split("\n")
    return [line.rstrip("\r").encode("latin-1") for line in (lines + ["", "", ""])[:3]]


def write_card(tracks):
    with open(card, "w", encoding="latin-1") as f:
        f.write("".join(t.decode("latin-1") + "\n" for t in tracks))


def parse_block(block):
    """The tracks of a write block ESC s ESC 1 .. ESC 2 .. ESC 3 .. ? FS; None if malformed."""
    if block[:2] != bytes([ESC, ord("s")]) or block[-2:] != bytes([ord("?"), FS]):
        return None
    tracks = {}
    parts = block[2:-2].split(bytes([ESC]))
    if parts[0]:
        return None
    for part in parts[1:]:
        if not part or part[0] not in b"123":
            return None
        tracks[part[0] - ord("1")] = part[1:]
    return tracks


def card_command(command, argument):
    """Runs a read, write or erase on the card file; returns the reply."""
    tracks = read_card()
    if command == "r":
        block = bytes([ESC, ord("s")])
        for i, (start, data) in enumerate(zip((b"%", b";", b";"), tracks)):
            block += bytes([ESC, ord("1") + i]) + (start + data + b"?" if data else b"")
        status = b"0" if any(tracks) else b"1"
        log("read %r: %s" % (tracks, status.decode()))
        return block + bytes([ord("?"), FS, ESC]) + status
    if command == "w":
        written = parse_block(argument)
        if written is None:
            return bytes([ESC]) + b"2"
        for i, data in written.items():
            alphabet, length = ALPHABETS[i]
            if len(data) > length or any(c not in alphabet for c in data):
                log("write refused, track %d: %r" % (i + 1, data))
                return bytes([ESC]) + b"1"
            tracks[i] = data
        write_card(tracks)
        log("wrote %r" % tracks)
        return bytes([ESC]) + b"0"
    select_byte = argument[0]
    for i in range(3):
        if select_byte & (1 << i) or (i == 0 and select_byte == 0):
            tracks[i] = b""
    write_card(tracks)
    log("erased, select %02x" % select_byte)
    return bytes([ESC]) + b"0"


def main():
    master, slave = pty.openpty()
    tty.setraw(slave)  # the slave stays open here, so the master never sees a hang-up
    path = os.ttyname(slave)
    parent = os.getppid()
    received = b""
    waiting = None  # a card command (letter, argument) waiting for a card
    log("encoder on " + path)
    try:
        while os.getppid() == parent:
            plugged = os.path.isdir(folder)
            if plugged and not os.path.exists(announcement):
                os.makedirs(os.path.dirname(announcement), exist_ok=True)
                with open(announcement, "w") as f:
                    f.write(path + "\nMSR206 Encoder\n")
            elif not plugged and os.path.exists(announcement):
                os.remove(announcement)
            if select.select([master], [], [], 0.1)[0]:
                received += os.read(master, 4096)
            reply = b""
            while True:
                start = received.find(bytes([ESC]))
                received = received[start:] if start >= 0 else b""
                if len(received) < 2:
                    break
                command = chr(received[1])
                if command == "w":
                    end = received.find(bytes([ord("?"), FS]))
                    if end < 0:
                        break
                    waiting, received = ("w", received[2:end + 2]), received[end + 2:]
                elif command == "c":
                    if len(received) < 3:
                        break
                    waiting, received = ("c", received[2:3]), received[3:]
                else:
                    received = received[2:]
                    if command == "a":
                        waiting = None
                    elif command == "e":
                        reply += bytes([ESC]) + b"y"
                    elif command == "r":
                        waiting = ("r", b"")
                    elif command in "xy":
                        log("coercivity " + ("H" if command == "x" else "L"))
                        reply += bytes([ESC]) + b"0"
                    else:
                        reply += bytes([ESC]) + b"4"
            if waiting and plugged and os.path.isfile(card):
                reply += card_command(*waiting)
                waiting = None
            if reply:
                os.write(master, reply)
    finally:
        if os.path.exists(announcement):
            os.remove(announcement)


if __name__ == "__main__":
    main()
