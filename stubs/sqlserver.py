#!/usr/bin/env python3
"""Stand-in for SQL Server, so that HX_Load can run on a machine that has none.

A small TDS 7.4 server on 127.0.0.1 that keeps each database named at login in its own SQLite
file in the data folder and runs the SQL text it gets in SQLite. It answers only what
System.Data.SqlClient sends for this project: PRELOGIN (no encryption), LOGIN7 for the one user
it was started with, SQL batches, RPC sp_executesql and transaction begin, commit and rollback.

    python3 sqlserver.py --data DIR --user NAME --password PW [--port 1433] [SCHEMA.sql ...]

The schema files run in master when its file is made. With --port 0 a free port is taken; the
line "listening on 127.0.0.1:PORT" tells which.
"""
import argparse
import os
import socketserver
import sqlite3
import struct

SQL_BATCH, RPC, REPLY, TRANSACTION, LOGIN7, PRELOGIN = 0x01, 0x03, 0x04, 0x0E, 0x10, 0x12
INTN, FLTN, BITN, BIGVARBIN, BIGVARCHR, NVARCHAR = 0x26, 0x6D, 0x68, 0xA5, 0xA7, 0xE7
DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
DONE_MORE, DONE_ERROR, DONE_COUNT = 0x01, 0x02, 0x10
SELECT = 0xC1
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General, case-insensitive, code page 1252
PLP_NULL, MAX = 0xFFFFFFFFFFFFFFFF, 0xFFFF
TM_BEGIN, TM_COMMIT, TM_ROLLBACK = 5, 7, 8


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def envchange(kind, new, old):
    return token(0xE3, bytes([kind]) + new + old)


def done(kind, status, count=0, command=0):
    return struct.pack('<BHHQ', kind, status, command, count)


def error(number, message, severity=16):
    text = struct.pack('<H', len(message)) + message.encode('utf-16-le')
    return token(0xAA, struct.pack('<iBB', number, 1, severity) + text
                 + b_varchar('sqlserver stand-in') + b_varchar('') + struct.pack('<i', 1))


def plp(data):
    if data is None:
        return struct.pack('<Q', PLP_NULL)
    chunk = struct.pack('<I', len(data)) + data if data else b''
    return struct.pack('<Q', len(data)) + chunk + struct.pack('<I', 0)


def column(values):
    """TYPE_INFO and a value writer for one result column, from the values SQLite gave."""
    kinds = {type(v) for v in values if v is not None}
    if kinds == {int}:
        return bytes([INTN, 8]), lambda v: b'\x00' if v is None else b'\x08' + struct.pack('<q', v)
    if kinds and kinds <= {int, float}:
        return bytes([FLTN, 8]), lambda v: b'\x00' if v is None else b'\x08' + struct.pack('<d', v)
    if kinds == {bytes}:
        return struct.pack('<BH', BIGVARBIN, MAX), plp
    return (struct.pack('<BH', NVARCHAR, MAX) + COLLATION,
            lambda v: plp(None if v is None else str(v).encode('utf-16-le')))


def result_set(cursor):
    rows = cursor.fetchall()
    columns = [column([row[i] for row in rows]) for i in range(len(cursor.description))]
    out = [b'\x81', struct.pack('<H', len(columns))]
    for (type_info, _), description in zip(columns, cursor.description):
        out += [struct.pack('<IH', 0, 1), type_info, b_varchar(description[0])]
    for row in rows:
        out.append(b'\xD1')
        out += [write(value) for (_, write), value in zip(columns, row)]
    return b''.join(out), len(rows)


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, size):
        self.pos += size
        return self.data[self.pos - size:self.pos]

    def unpack(self, fmt):
        value, = struct.unpack_from(fmt, self.data, self.pos)
        self.pos += struct.calcsize(fmt)
        return value

    def text(self, chars):
        return self.take(2 * chars).decode('utf-16-le')

    def skip_headers(self):
        self.pos += struct.unpack_from('<I', self.data, self.pos)[0]

    def value(self):
        """One RPC parameter's TYPE_INFO and value."""
        kind = self.unpack('B')
        if kind in (INTN, FLTN, BITN):
            self.take(1)
            raw = self.take(self.unpack('B'))
            if not raw:
                return None
            if kind == FLTN:
                return struct.unpack('<d' if len(raw) == 8 else '<f', raw)[0]
            return int.from_bytes(raw, 'little', signed=True)
        if kind in (NVARCHAR, BIGVARCHR, BIGVARBIN):
            size = self.unpack('<H')
            if kind != BIGVARBIN:
                self.take(len(COLLATION))
            raw = self.plp() if size == MAX else self.varbytes()
            if raw is None or kind == BIGVARBIN:
                return raw
            return raw.decode('utf-16-le' if kind == NVARCHAR else 'cp1252')
        raise ValueError('parameter type 0x%02X is not handled' % kind)

    def varbytes(self):
        size = self.unpack('<H')
        return None if size == MAX else self.take(size)

    def plp(self):
        if self.unpack('<Q') == PLP_NULL:
            return None
        chunks = []
        size = self.unpack('<I')
        while size:
            chunks.append(self.take(size))
            size = self.unpack('<I')
        return b''.join(chunks)


class Session(socketserver.BaseRequestHandler):
    def setup(self):
        self.packet_size = 4096
        self.db = None
        self.transaction = 0

    def read(self, size):
        parts, left = [], size
        while left:
            part = self.request.recv(left)
            if not part:
                raise EOFError
            parts.append(part)
            left -= len(part)
        return b''.join(parts)

    def receive(self):
        parts = []
        while True:
            kind, status, length = struct.unpack('>BBH', self.read(8)[:4])
            parts.append(self.read(length - 8))
            if status & 1:
                return kind, b''.join(parts)

    def send(self, data):
        room = self.packet_size - 8
        starts = range(0, len(data), room) or [0]
        for number, start in enumerate(starts, 1):
            chunk = data[start:start + room]
            last = start + room >= len(data)
            self.request.sendall(struct.pack('>BBHHBB', REPLY, last, len(chunk) + 8, 0, number % 256, 0)
                                 + chunk)

    def handle(self):
        try:
            while True:
                kind, data = self.receive()
                if kind == PRELOGIN:
                    # VERSION and ENCRYPTION (NOT_SUP), each at its offset, then the terminator.
                    self.send(struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 0xFF) + bytes([12, 0, 0, 0, 0, 0, 2]))
                elif kind == LOGIN7:
                    if not self.login(data):
                        return
                else:
                    self.request_of(kind, Reader(data))
        except (EOFError, ConnectionError):
            pass
        finally:
            if self.db:
                self.db.close()

    def login(self, data):
        def field(at):
            offset, chars = struct.unpack_from('<HH', data, at)
            return data[offset:offset + 2 * chars]
        user = field(40).decode('utf-16-le')
        # The password's bytes come with their halves swapped and XORed with 0xA5.
        password = bytes(((b ^ 0xA5) >> 4) | (((b ^ 0xA5) & 0x0F) << 4) for b in field(44))
        if (user, password.decode('utf-16-le')) != (self.server.user, self.server.password):
            self.send(error(18456, "Login failed for user '%s'." % user, 14) + done(DONE, DONE_ERROR))
            return False
        database = field(68).decode('utf-16-le') or 'master'
        self.db = self.server.open(database)
        requested = struct.unpack_from('<I', data, 8)[0] or self.packet_size
        ack = b'\x01' + bytes([0x74, 0, 0, 4]) + b_varchar('sqlserver stand-in') + bytes([12, 0, 0, 0])
        self.send(envchange(1, b_varchar(database), b_varchar('master'))
                  + envchange(7, bytes([len(COLLATION)]) + COLLATION, b'\x00')
                  + token(0xAD, ack)
                  + envchange(4, b_varchar(str(requested)), b_varchar(str(self.packet_size)))
                  + done(DONE, 0))
        self.packet_size = requested
        return True

    def request_of(self, kind, reader):
        final = DONEPROC if kind == RPC else DONE
        try:
            reader.skip_headers()
            if kind == SQL_BATCH:
                rows, status, count, command = self.run(reader.data[reader.pos:].decode('utf-16-le'), {})
                reply = rows + done(DONE, status, count, command)
            elif kind == RPC:
                reply = self.rpc(reader)
            elif kind == TRANSACTION:
                reply = self.transact(reader.unpack('<H'))
            else:
                raise ValueError('request type 0x%02X is not handled' % kind)
        except (sqlite3.Error, ValueError) as e:
            reply = error(50000, str(e)) + done(final, DONE_ERROR)
        self.send(reply)

    def run(self, sql, params):
        """The statement's rows, if any, and its DONE status, count and command."""
        cursor = self.db.execute(sql, params)
        if cursor.description:
            rows, count = result_set(cursor)
            return rows, DONE_COUNT, count, SELECT
        return b'', DONE_COUNT if cursor.rowcount >= 0 else 0, max(cursor.rowcount, 0), 0

    def rpc(self, reader):
        size = reader.unpack('<H')
        proc = reader.unpack('<H') if size == MAX else reader.text(size)
        reader.take(2)
        params = []
        while reader.pos < len(reader.data):
            name = reader.text(reader.unpack('B'))
            reader.take(1)
            params.append((name, reader.value()))
        if proc != 10:
            raise ValueError('only sp_executesql is handled, not %s' % proc)
        # sp_executesql: the statement, the parameters' declarations, then the parameters.
        bound = {name.lstrip('@'): value for name, value in params[2:]}
        rows, status, count, command = self.run(params[0][1], bound)
        return (rows + done(DONEINPROC, status | DONE_MORE, count, command)
                + b'\x79' + struct.pack('<i', 0) + done(DONEPROC, 0))

    def transact(self, request):
        if request == TM_BEGIN:
            self.db.execute('BEGIN')
            self.transaction += 1
            change = envchange(8, b'\x08' + struct.pack('<q', self.transaction), b'\x00')
        elif request in (TM_COMMIT, TM_ROLLBACK):
            self.db.execute('COMMIT' if request == TM_COMMIT else 'ROLLBACK')
            change = envchange(9 if request == TM_COMMIT else 10, b'\x00', b'\x08' + struct.pack('<q', self.transaction))
        else:
            raise ValueError('transaction request %d is not handled' % request)
        return change + done(DONE, 0)


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True

    def __init__(self, options):
        super().__init__(('127.0.0.1', options.port), Session)
        self.user, self.password, self.data = options.user, options.password, options.data
        os.makedirs(self.data, exist_ok=True)
        if not os.path.exists(os.path.join(self.data, 'master.db')):
            db = self.open('master')
            for schema in options.schema:
                with open(schema, encoding='utf-8') as f:
                    db.executescript(f.read())
            db.close()

    def open(self, database):
        return sqlite3.connect(os.path.join(self.data, database + '.db'), isolation_level=None, timeout=30)


def main():
    parser = argparse.ArgumentParser(description='SQL Server stand-in on SQLite')
    parser.add_argument('--port', type=int, default=1433)
    parser.add_argument('--data', required=True, help='folder of the databases')
    parser.add_argument('--user', required=True)
    parser.add_argument('--password', required=True)
    parser.add_argument('schema', nargs='*', help='SQL files run in master when it is made')
    options = parser.parse_args()
    server = Server(options)
    print('listening on 127.0.0.1:%d' % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
