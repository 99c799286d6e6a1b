#!/usr/bin/env python3
"""Stand-in for the board, on a pseudo terminal linked at the path given (default /dev/ttyUSB0).

It prints each line it receives; keeps the bytes of each S record whose checksum holds at the
record's address; answers a G request with one S record of the bytes asked for (unwritten bytes
read as FF); and sends each line typed on its standard input to the program with CR LF."""
import os
import select
import sys
import tty


def check_sum(text):
    """The rule of HexCom.checkSum: 256 minus the sum of the character codes, as two hex digits."""
    return "%02X" % ((256 - (sum(map(ord, text)) & 0xFF)) & 0xFF)


def answer(line, memory):
    try:
        count = int(line[1:3], 16)
        address = int(line[3:11], 16)
    except ValueError:
        return None
    if line.startswith("S"):
        end = 13 + 2 * count
        if len(line) == end + 2 and line[end:] == check_sum(line[:end]):
            for i in range(count):
                memory[address + i] = int(line[13 + 2 * i:15 + 2 * i], 16)
    elif line.startswith("G"):
        record = "S%02X%08X00" % (count, address)
        record += "".join("%02X" % memory.get(address + i, 0xFF) for i in range(count))
        return record + check_sum(record)
    return None


def main():
    link = sys.argv[1] if len(sys.argv) > 1 else "/dev/ttyUSB0"
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    print("board on " + link, flush=True)
    memory = {}
    received = b""
    typed = b""
    inputs = [master, 0]
    while True:
        ready = select.select(inputs, [], [])[0]
        if master in ready:
            received += os.read(master, 4096)
            while b"\n" in received:
                line, received = received.split(b"\n", 1)
                line = line.rstrip(b"\r").decode("ascii", "replace")
                print(line, flush=True)
                reply = answer(line, memory)
                if reply:
                    os.write(master, (reply + "\r\n").encode("ascii"))
        if 0 in ready:
            data = os.read(0, 4096)
            if not data:
                inputs.remove(0)
            typed += data
            while b"\n" in typed:
                line, typed = typed.split(b"\n", 1)
                os.write(master, line.rstrip(b"\r") + b"\r\n")


if __name__ == "__main__":
    main()
