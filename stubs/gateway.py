#!/usr/bin/env python3
"""Stand-in for the mesh gateway, a device that is not rebuilt here.

It opens a pseudo-terminal pair in raw mode, prints the port's path as its first line, and
reads the frames that Send writes: 87 40 11, bytes 3-4 the payload length plus 8 (low byte
first), bytes 5-6 the dst address, byte 9 the channel, byte 10 the rate, bytes 11-12 the
payload length, the payload from byte 13, and last the CRC16 over every byte before it.
Each frame whose CRC checks is answered with the frame that Send's receive handler reads:
87 40 and two header bytes, bytes 4-5 the data length (the frame is that plus 8 bytes),
bytes 6-7 the origin address (the dst address it was sent to), bytes 8-9 the signal value,
bytes 10-16 zero, bytes 17-18 the payload length, the payload, and the CRC16.
"""
import os
import pty
import tty

SIGNAL = -60


def crc16(data):
    """Send.CRC16: reflected, polynomial 0xA001, start 0; returned low byte first."""
    crc = 0
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes([crc & 0xFF, crc >> 8])


def answer(frame):
    payload = frame[13:-2]
    body = bytes([0x87, 0x40, 0x00, 0x00]) + (len(payload) + 13).to_bytes(2, "little") + frame[5:7]
    body += (SIGNAL & 0xFFFF).to_bytes(2, "little") + bytes(7) + len(payload).to_bytes(2, "little") + payload
    return body + crc16(body)


def main():
    master, slave = pty.openpty()
    tty.setraw(master)
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    pending = b""
    while True:
        pending += os.read(master, 4096)
        while True:
            start = pending.find(b"\x87\x40\x11")
            if start < 0:
                pending = pending[-2:]
                break
            pending = pending[start:]
            if len(pending) < 5 or len(pending) < pending[3] + pending[4] * 256 + 7:
                break
            size = pending[3] + pending[4] * 256 + 7
            frame, pending = pending[:size], pending[size:]
            if crc16(frame[:-2]) != frame[-2:]:
                print("CRC failed, no answer:", frame.hex(" ").upper(), flush=True)
                continue
            os.write(master, answer(frame))
            print("got:", frame.hex(" ").upper(), flush=True)


if __name__ == "__main__":
    main()
