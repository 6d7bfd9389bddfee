#!/usr/bin/env python3
"""Stand-in for SQL Server: speaks the part of TDS that System.Data.SqlClient uses on 127.0.0.1:14330
and runs each statement on an in-memory sqlite3 database made from src/schema.sql.
Usage: sqlserver.py [command...]; with a command it serves while the command runs and exits with its code."""
import datetime, os, re, socket, sqlite3, struct, subprocess, sys, threading

COLLATION = bytes.fromhex('0904d00034')
T_SQL = [(r'INT IDENTITY\(1,1\)', 'INTEGER'), (r'GETDATE\(\)', "datetime('now', 'localtime')"),
         (r'CONVERT\(\s*Datetime\s*,\s*(\w+)\s*\)', r'to_date(\1)')]
db = sqlite3.connect(':memory:', check_same_thread=False, isolation_level=None)
db.create_function('to_date', 1, lambda text: datetime.datetime.fromisoformat(text).isoformat())
lock = threading.Lock()


def translate(sql):
    for pattern, replacement in T_SQL:
        sql = re.sub(pattern, replacement, sql, flags=re.I)
    return sql


def text(s):
    return s.encode('utf-16-le')


def b_varchar(s):
    return bytes([len(s)]) + text(s)


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


def results(cursor):
    if not cursor.description:
        return done(0x10, max(cursor.rowcount, 0))
    rows = cursor.fetchall()
    ints = [all(type(row[i]) in (int, type(None)) for row in rows) for i in range(len(cursor.description))]
    out = struct.pack('<BH', 0x81, len(ints))
    for (name, *_), is_int in zip(cursor.description, ints):
        out += struct.pack('<IH', 0, 1) + (b'\x26\x04' if is_int else b'\xe7\x40\x1f' + COLLATION) + b_varchar(name)
    for row in rows:
        out += b'\xd1'
        for value, is_int in zip(row, ints):
            if value is None:
                out += b'\x00' if is_int else b'\xff\xff'
            elif is_int:
                out += struct.pack('<Bi', 4, value)
            else:
                encoded = text(str(value))
                out += struct.pack('<H', len(encoded)) + encoded
    return out + done(0x10, len(rows))


def execute(sql, params=()):
    try:
        with lock:
            return results(db.execute(translate(sql), params))
    except sqlite3.Error as e:
        message = str(e)
        body = struct.pack('<iBBH', 50000, 1, 16, len(message)) + text(message) + b_varchar('stand-in') + b'\x00'
        return token(0xAA, body + struct.pack('<i', 1)) + done(0x02)


def rpc(data):
    """sp_executesql: the statement, the declarations, then each parameter's value in turn."""
    pos, params = 6, []
    while pos < len(data):
        name = data[pos + 1:pos + 1 + 2 * data[pos]].decode('utf-16-le')
        pos += 1 + 2 * data[pos] + 1 + 1 + 2 + 5
        size, = struct.unpack_from('<H', data, pos)
        params.append((name[1:], None if size == 0xFFFF else data[pos + 2:pos + 2 + size].decode('utf-16-le')))
        pos += 2 + (0 if size == 0xFFFF else size)
    return execute(params[0][1], dict(params[2:]))


def reply(kind, data):
    if kind == 0x12:
        return bytes.fromhex('000010000601001600010200170001ff' '0e0000000000' '02' '00')
    if kind == 0x10:
        ack = b'\x01' + bytes.fromhex('74000004') + b_varchar('stand-in') + bytes(4)
        return token(0xE3, b'\x07\x05' + COLLATION + b'\x00') + token(0xAD, ack) + done(0)
    headers_length, = struct.unpack_from('<I', data)
    if kind == 0x01:
        return execute(data[headers_length:].decode('utf-16-le'))
    return rpc(data[headers_length:])


def receive(conn, size):
    data = b''
    while len(data) < size:
        chunk = conn.recv(size - len(data))
        if not chunk:
            raise ConnectionError
        data += chunk
    return data


def serve(conn):
    with conn:
        try:
            while True:
                data, last = b'', False
                while not last:
                    kind, status, length = struct.unpack('>BBH', receive(conn, 4))
                    data += receive(conn, length - 4)[4:]
                    last = status & 1
                out = reply(kind, data)
                while True:
                    chunk, out = out[:4088], out[4088:]
                    conn.sendall(struct.pack('>BBHHBB', 4, 0 if out else 1, len(chunk) + 8, 0, 1, 0) + chunk)
                    if not out:
                        break
        except ConnectionError:
            pass


def listen():
    while True:
        threading.Thread(target=serve, args=(listener.accept()[0],), daemon=True).start()


with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'schema.sql')) as schema:
    db.executescript(translate(schema.read()))
listener = socket.create_server(('127.0.0.1', 14330))
threading.Thread(target=listen, daemon=True).start()
sys.exit(subprocess.call(sys.argv[1:]) if sys.argv[1:] else threading.Event().wait())
