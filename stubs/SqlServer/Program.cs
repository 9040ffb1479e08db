// Stand-in for Microsoft SQL Server: listens on 127.0.0.1, speaks the part of TDS 7.4 that Mono's
// System.Data.SqlClient uses, and hands every statement to SQLite (Microsoft.Data.Sqlite).
// Usage: SqlServer <database file> [port, 1433 by default] [T-SQL scripts run when the file is new]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

string file = args[0];
int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
bool created = !File.Exists(file);
using (var setup = Tds.Open(file))
    foreach (string script in created ? args.Skip(2) : [])
        new SqliteCommand(File.ReadAllText(script), setup).ExecuteNonQuery();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {file}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new Tds(client.GetStream(), file).Serve()) { IsBackground = true }.Start();
}

class Tds(NetworkStream stream, string file)
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    readonly MemoryStream _out = new();
    SqliteConnection _db;

    public static SqliteConnection Open(string file)
    {
        var db = new SqliteConnection("Data Source=" + file);
        db.Open();
        // getdate gives the local time as text, whereas SQL Server returns a datetime value.
        db.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        db.CreateFunction("convert", (string type, object value, long style) => Convert(type, value, style));
        return db;
    }

    /// <summary>T-SQL's convert for the types the project names; style 104 is dd.mm.yyyy.</summary>
    static object Convert(string type, object value, long style)
    {
        if (value == null) return null;
        string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        if (type.Contains("date"))
            return (style == 104 ? DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture) : DateTime.Parse(text, CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd HH:mm:ss.fff");
        if (type.Contains("char"))
            return style == 104 ? DateTime.Parse(text, CultureInfo.InvariantCulture).ToString("dd.MM.yyyy") : text;
        return value;
    }

    public void Serve()
    {
        using (_db = Open(file))
            try
            {
                while (Read() is var (type, body))
                {
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(); break;
                        case 0x01: Execute(Encoding.Unicode.GetString(body, Headers(body), body.Length - Headers(body)), []); break;
                        case 0x03: Rpc(body); break;
                        case 0x0E: Transaction(BitConverter.ToUInt16(body, Headers(body))); break;
                        default: Done(0xFD, 0, 0, 0); break;
                    }
                    Send();
                }
            }
            catch (IOException) { }
    }

    (byte, byte[])? Read()
    {
        var body = new MemoryStream();
        var header = new byte[8];
        byte type;
        do
        {
            if (!Fill(header)) return null;
            type = header[0];
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(data)) return null;
            body.Write(data);
        } while ((header[1] & 1) == 0);
        return (type, body.ToArray());
    }

    bool Fill(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send()
    {
        byte[] data = _out.ToArray();
        _out.SetLength(0);
        for (int offset = 0; offset == 0 || offset < data.Length; offset += 4088)
        {
            int size = Math.Min(4088, data.Length - offset);
            bool last = offset + size >= data.Length;
            // Packets are never larger than 4096 bytes and no packet size is reported. SQL Server
            // uses the size agreed at login.
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0]);
            stream.Write(data, offset, size);
        }
    }

    static int Headers(byte[] body) => body.Length >= 4 && BitConverter.ToInt32(body, 0) is var n && n >= 4 && n <= body.Length && n < 1024 ? n : 0;

    void PreLogin()
    {
        // VERSION and ENCRYPTION (2: not supported), then the terminator.
        _out.Write([0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2]);
    }

    void Login()
    {
        // The login packet is not read, so any login name, password and database name is accepted.
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write([0x74, 0, 0, 4]);
        BVarChar(ack, "SQL Server stand-in");
        ack.Write([16, 0, 0, 0]);
        Token(0xAD, ack.ToArray());
        EnvChange(7, [5, .. Collation, 0]);
        Done(0xFD, 0, 0, 0);
    }

    void Transaction(int request)
    {
        byte[] descriptor = [1, 0, 0, 0, 0, 0, 0, 0];
        Run(request == 5 ? "begin" : request == 7 ? "commit" : "rollback", []);
        // Every transaction gets the same descriptor, where SQL Server gives each transaction its
        // own.
        if (request == 5) EnvChange(8, [8, .. descriptor, 0]);
        else EnvChange((byte)(request == 7 ? 9 : 10), [0, 8, .. descriptor]);
        Done(0xFD, 0, 0, 0);
    }

    void Rpc(byte[] body)
    {
        var r = new BinaryReader(new MemoryStream(body, Headers(body), body.Length - Headers(body)));
        // The procedure name or id is skipped, so any RPC is run as sp_executesql, where SQL
        // Server would run the procedure named.
        int nameLength = r.ReadUInt16();
        if (nameLength == 0xFFFF) r.ReadUInt16();
        else r.ReadBytes(nameLength * 2);
        r.ReadUInt16();
        var values = new List<(string, object)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            values.Add((name, Value(r)));
        }
        // sp_executesql: the statement, its declarations, then the values.
        Execute((string)values[0].Item2, values.Skip(2).ToList(), 0xFE);
    }

    /// <summary>The value of an RPC parameter: int (INTN) or nvarchar, up to nvarchar(max) in chunks.</summary>
    static object Value(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26:
                r.ReadByte();
                int size = r.ReadByte();
                byte[] b = r.ReadBytes(size);
                return size == 0 ? null : size == 8 ? BitConverter.ToInt64(b) : size == 4 ? BitConverter.ToInt32(b) : size == 2 ? BitConverter.ToInt16(b) : b[0];
            case 0xE7:
                int max = r.ReadUInt16();
                r.ReadBytes(5);
                if (max != 0xFFFF)
                {
                    int length = r.ReadUInt16();
                    return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                }
                if (r.ReadUInt64() == ulong.MaxValue) return null;
                var plp = new MemoryStream();
                for (int chunk; (chunk = r.ReadInt32()) > 0;) plp.Write(r.ReadBytes(chunk));
                return Encoding.Unicode.GetString(plp.ToArray());
            default:
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }

    void Run(string sql, List<(string, object)> values, Action<SqliteDataReader> rows = null)
    {
        // convert(type, ...): the type name becomes a string that SQLite can parse.
        sql = Regex.Replace(sql, @"\bconvert\s*\(\s*(\w+)\s*,", "convert('$1',", RegexOptions.IgnoreCase);
        using var command = new SqliteCommand(sql, _db);
        foreach (var (name, value) in values)
            command.Parameters.AddWithValue(name.StartsWith('@') ? name : "@" + name, value ?? DBNull.Value);
        using var reader = command.ExecuteReader();
        do if (reader.FieldCount > 0) rows?.Invoke(reader);
        while (reader.NextResult());
        Affected = reader.RecordsAffected;
    }

    int Affected;

    void Execute(string sql, List<(string, object)> values, byte done = 0xFD)
    {
        try
        {
            long count = 0;
            Run(sql, values, reader =>
            {
                var table = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    table.Add(row);
                }
                Columns(reader, table);
                count += table.Count;
            });
            if (Affected >= 0) count = Affected;
            Done(done, 0x10, 0, count);
        }
        catch (SqliteException e)
        {
            var error = new MemoryStream();
            error.Write(BitConverter.GetBytes(50000));
            error.Write([1, 16]);
            error.Write(BitConverter.GetBytes((ushort)e.Message.Length));
            error.Write(Encoding.Unicode.GetBytes(e.Message));
            BVarChar(error, "stand-in");
            BVarChar(error, "");
            error.Write(BitConverter.GetBytes(1));
            Token(0xAA, error.ToArray());
            Done(done, 0x02, 0, 0);
        }
    }

    /// <summary>COLMETADATA and the ROWs: whole numbers as bigint (int where declared), the rest as nvarchar(max).</summary>
    void Columns(SqliteDataReader reader, List<object[]> table)
    {
        int n = reader.FieldCount;
        var types = new char[n];
        _out.WriteByte(0x81);
        _out.Write(BitConverter.GetBytes((ushort)n));
        for (int i = 0; i < n; i++)
        {
            var present = table.Select(row => row[i]).Where(v => v is not DBNull).ToList();
            // Types follow the values returned, not the declared columns. An all-null column
            // becomes text, and datetime, decimal and similar SQL Server types reach the client as
            // nvarchar.
            types[i] = present.Count > 0 && present.All(v => v is long) ? (reader.GetDataTypeName(i).Equals("int", StringComparison.OrdinalIgnoreCase) ? 'i' : 'l') : 's';
            _out.Write([0, 0, 0, 0, 1, 0]);
            if (types[i] == 's') _out.Write([0xE7, 0xFF, 0xFF, .. Collation]);
            else _out.Write([0x26, types[i] == 'i' ? (byte)4 : (byte)8]);
            BVarChar(_out, reader.GetName(i));
        }
        foreach (object[] row in table)
        {
            _out.WriteByte(0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = row[i];
                if (types[i] == 's')
                {
                    if (v is DBNull) { _out.Write(BitConverter.GetBytes(ulong.MaxValue)); continue; }
                    byte[] text = Encoding.Unicode.GetBytes(System.Convert.ToString(v, CultureInfo.InvariantCulture));
                    _out.Write(BitConverter.GetBytes((ulong)text.Length));
                    if (text.Length > 0) { _out.Write(BitConverter.GetBytes(text.Length)); _out.Write(text); }
                    _out.Write(BitConverter.GetBytes(0));
                }
                else if (v is DBNull) _out.WriteByte(0);
                else if (types[i] == 'i') { _out.WriteByte(4); _out.Write(BitConverter.GetBytes((int)(long)v)); }
                else { _out.WriteByte(8); _out.Write(BitConverter.GetBytes((long)v)); }
            }
        }
    }

    void Done(byte token, ushort status, ushort command, long count)
    {
        _out.WriteByte(token);
        _out.Write(BitConverter.GetBytes(status));
        _out.Write(BitConverter.GetBytes(command));
        _out.Write(BitConverter.GetBytes(count));
    }

    void EnvChange(byte type, byte[] values) => Token(0xE3, [type, .. values]);

    void Token(byte token, byte[] data)
    {
        _out.WriteByte(token);
        _out.Write(BitConverter.GetBytes((ushort)data.Length));
        _out.Write(data);
    }

    static void BVarChar(Stream s, string text)
    {
        s.WriteByte((byte)text.Length);
        s.Write(Encoding.Unicode.GetBytes(text));
    }
}
