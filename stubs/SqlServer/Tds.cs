// Stands in for Microsoft SQL Server (a small working replacement; no real SQL Server can be had here).
// Session: one TDS 7.4 connection (one thread), written from [MS-TDS]: PRELOGIN, LOGIN7, SQL batch,
// RPC sp_executesql, transaction manager requests, attention, the reset-connection status bit and
// messages split over packets both ways. Statements go to the Engine; rows come back as
// COLMETADATA/ROW/DONE with types from the declared column type, else from the values.
using System.Globalization;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Holds one connection's state: its id, the negotiated packet size, the packet counter, the open
/// transaction descriptor and the last identity. Run is the only entry point and owns the
/// TcpClient, disposing it when its loop ends.
/// </summary>
sealed class Session
{
    /// <summary>
    /// Shared by all sessions and incremented before use, so the first session gets id 51. Send
    /// writes this id into each packet header as the SPID.
    /// </summary>
    static int lastId = 50;
    /// <summary>
    /// Also shared, so every BEGIN across sessions gets a distinct nonzero descriptor; 0 in tx
    /// means no transaction is open.
    /// </summary>
    static long lastTx;
    // Chinese_PRC_CI_AS: LCID 0x0804, ignore case/width/kana, sort id 0.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    /// <summary>
    /// Base date for the TDS DATETIME and SMALLDATETIME day counts, used both when reading RPC
    /// parameters and when writing datetime cells.
    /// </summary>
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Engine engine;
    readonly string user, password;
    readonly int id = Interlocked.Increment(ref lastId);
    /// <summary>
    /// Starts at the TDS default. Login replaces it only after its reply has gone out, so that
    /// reply still travels in 4096-byte packets.
    /// </summary>
    int packetSize = 4096;
    /// <summary>
    /// Header packet number; as a byte it wraps from 255 to 0.
    /// </summary>
    byte packetNo;
    /// <summary>
    /// identity is handed to every Engine.Execute by reference, so its value carries from one
    /// statement of this session to the next.
    /// </summary>
    long tx, identity;
    bool loggedIn;

    public Session(TcpClient c, string db, string u, string p)
    {
        client = c; engine = new Engine(db); user = u; password = p;
        // NoDelay sends each packet at once instead of holding small writes back.
        c.NoDelay = true;
        net = c.GetStream();
    }

    /// <summary>
    /// Reads one whole message at a time and answers it in a fresh buffer. The loop ends on end of
    /// stream, on a failed login, or on a non-login request before login. Network and disposal
    /// errors end it quietly; others are logged to stderr. Either way, an open transaction is
    /// rolled back, the engine is closed and the socket is disposed.
    /// </summary>
    public void Run()
    {
        try
        {
            for (byte[] msg; (msg = Read(out byte type, out byte status)) != null;)
            {
                // Status 0x08 is RESETCONNECTION and 0x10 is RESETCONNECTIONSKIPTRAN. A reset
                // without the skip bit rolls back any transaction left open, before the new
                // request runs.
                if ((status & 0x08) != 0 && (status & 0x10) == 0) EndTx(false);
                var w = new BinaryWriter(new MemoryStream());
                bool go = Handle(type, msg, w);
                // Nothing is sent for an empty buffer. Login sends its own reply and then empties
                // the buffer, so this step skips it.
                if (w.BaseStream.Length > 0) Send(w);
                if (!go) break;
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("session " + id + ": " + e); }
        finally
        {
            // A rollback that fails here is ignored, so the engine and socket are still released.
            try { EndTx(false); } catch (SqlError) { }
            engine.Close();
            client.Dispose();
        }
    }

    /// <summary>
    /// Joins the packets of one message. Bytes 2 and 3 of each 8-byte header hold the big-endian
    /// packet length including the header, and status bit 0x01 marks the last packet. Type and
    /// status come from the first packet only. Returns null when the stream ends, even in
    /// mid-message.
    /// </summary>
    byte[] Read(out byte type, out byte status)
    {
        var body = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        for (bool first = true; ; first = false)
        {
            if (!Fill(h, 8)) return null;
            if (first) { type = h[0]; status = h[1]; }
            // Example: length bytes 0x01 0x00 give 256, so 248 body bytes follow.
            var b = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(b, b.Length)) return null;
            body.Write(b);
            if ((h[1] & 0x01) != 0) return body.ToArray();
        }
    }

    bool Fill(byte[] b, int n)
    {
        // Loops because NetworkStream.Read may return fewer bytes than asked; a return of 0 means
        // the peer closed the connection.
        for (int got = 0, k; got < n; got += k)
            if ((k = net.Read(b, got, n - got)) <= 0) return false;
        return true;
    }

    /// <summary>
    /// Splits the buffer into packets of packetSize bytes, header included. Every packet is typed
    /// 0x04 (tabular result), and only the last has status 1. Example: 5000 bytes at packetSize
    /// 4096 go out as bodies of 4088 and 912 bytes. GetBuffer avoids a copy, and only its first
    /// Length bytes are used.
    /// </summary>
    void Send(BinaryWriter w)
    {
        var ms = (MemoryStream)w.BaseStream;
        byte[] buf = ms.GetBuffer();
        int len = (int)ms.Length, room = packetSize - 8;
        var pkt = new byte[packetSize];
        for (int off = 0; off < len; off += room)
        {
            int n = Math.Min(room, len - off);
            pkt[0] = 0x04; pkt[1] = (byte)(off + n >= len ? 1 : 0);
            pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
            pkt[4] = (byte)(id >> 8); pkt[5] = (byte)id; pkt[6] = ++packetNo; pkt[7] = 0;
            Buffer.BlockCopy(buf, off, pkt, 8, n);
            net.Write(pkt, 0, n + 8);
        }
    }

    /// <summary>
    /// Returns false to end the session. PRELOGIN (0x12) and LOGIN7 (0x10) are taken at any time;
    /// any other type before a successful login closes the connection without a reply. Attention
    /// (0x06) gets a DONE with DONE_ATTN (0x20). SQL batch (0x01), RPC (0x03) and transaction
    /// manager (0x0E) requests go to their handlers. Anything else gets an error and a DONE with
    /// DONE_ERROR (0x02).
    /// </summary>
    bool Handle(byte type, byte[] d, BinaryWriter w)
    {
        switch (type)
        {
            case 0x12: PreLogin(w); return true;
            case 0x10: return loggedIn = Login(d, w);
        }
        if (!loggedIn) return false;
        switch (type)
        {
            case 0x06: Done(w, 0xFD, 0x20, 0, 0); return true;
            case 0x01:
                {
                    // A batch begins with ALL_HEADERS, whose first four bytes give its total
                    // length, so the UTF-16 statement text starts at that offset. RPC and
                    // transaction requests skip it the same way.
                    int p = BitConverter.ToInt32(d, 0);
                    string sql = Encoding.Unicode.GetString(d, p, d.Length - p);
                    Results(w, engine.Execute(sql, null, ref identity, out string err), err, false);
                    return true;
                }
            case 0x03: Rpc(d, w); return true;
            case 0x0E: TransactionRequest(d, w); return true;
            default: Error(w, 4002, "Unsupported TDS packet type " + type); Done(w, 0xFD, 0x02, 0, 0); return true;
        }
    }

    void PreLogin(BinaryWriter w)
    {
        // options VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID (empty), MARS (off); 5 bytes each + 0xFF
        byte[][] data = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        // Each option entry takes 5 bytes: token, big-endian offset and length. Offsets count from
        // the start of the message, so the first data starts after five entries and the 0xFF
        // terminator, at 26.
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.Write((byte)i); w.Write((byte)(off >> 8)); w.Write((byte)off);
            w.Write((byte)0); w.Write((byte)data[i].Length);
            off += data[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var b in data) w.Write(b);
    }

    /// <summary>
    /// Compares the login name without case and the password exactly against this session's
    /// credentials. On failure it writes error 18456 with class 14 and a DONE_ERROR, and the
    /// session ends. On success it reports the database (the requested one, else vtonepdm), the
    /// collation, a LOGINACK and the packet size. It sends that reply, then switches packetSize.
    /// </summary>
    bool Login(byte[] d, BinaryWriter w)
    {
        // Reads a LOGIN7 string from its offset/length pair at `at`, with the length counted in
        // UTF-16 characters. Pairs at 40, 44 and 68 are the user name, password and database;
        // offset 8 holds the requested packet size.
        string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        var pw = new byte[BitConverter.ToUInt16(d, 46) * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            // Undoes the LOGIN7 password scrambling: XOR each byte with 0xA5, then swap its two
            // nibbles.
            int b = d[BitConverter.ToUInt16(d, 44) + i] ^ 0xA5;
            pw[i] = (byte)((b << 4 | b >> 4) & 0xFF);
        }
        string login = Str(40);
        if (!string.Equals(login, user, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != password)
        {
            Error(w, 18456, "Login failed for user '" + login + "'.", 14);
            Done(w, 0xFD, 0x02, 0, 0);
            return false;
        }
        int size = BitConverter.ToInt32(d, 8);
        string dbName = Str(68);
        Env(w, 1, Ucs(dbName.Length > 0 ? dbName : "vtonepdm"), Ucs("master"));
        Env(w, 7, Collation, new byte[0]);
        byte[] prog = Ucs("Microsoft SQL Server");
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length + 4));
        w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 0x04 }); w.Write((byte)(prog.Length / 2)); w.Write(prog); w.Write(new byte[] { 11, 0, 0x08, 0x34 });
        // A requested size of 0 keeps 4096; other sizes are clamped to 512..32767, so 65536
        // becomes 32767.
        int newSize = size == 0 ? 4096 : Math.Clamp(size, 512, 32767);
        Env(w, 4, Ucs(newSize.ToString(CultureInfo.InvariantCulture)), Ucs("4096"));
        Done(w, 0xFD, 0, 0, 0);
        Send(w);
        w.BaseStream.SetLength(0);
        packetSize = newSize;
        return true;
    }

    /// <summary>
    /// Request type 5 begins a transaction, 7 commits and 8 rolls back; any other type gets only a
    /// DONE. The ENVCHANGE carries the new 8-byte descriptor on begin (type 8) and the old one on
    /// commit (9) or rollback (10). An engine SqlError becomes error 3902 with DONE_ERROR.
    /// </summary>
    void TransactionRequest(byte[] d, BinaryWriter w)
    {
        int kind = BitConverter.ToUInt16(d, BitConverter.ToInt32(d, 0));
        try
        {
            if (kind == 5)
            {
                engine.Begin(id);
                tx = Interlocked.Increment(ref lastTx);
                Env(w, 8, BitConverter.GetBytes(tx), new byte[0]);
            }
            else if (kind == 7 || kind == 8)
            {
                long old = tx;
                EndTx(kind == 7);
                Env(w, (byte)(kind == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(old));
            }
            Done(w, 0xFD, 0, 0, 0);
        }
        catch (SqlError e) { Error(w, 3902, e.Message); Done(w, 0xFD, 0x02, 0, 0); }
    }

    void EndTx(bool commit)
    {
        // tx is cleared before engine.End, so the session holds no descriptor even if End throws.
        tx = 0;
        engine.End(id, commit);
    }

    /// <summary>
    /// Only sp_executesql runs, given either by name or as ProcID 10. Any other ProcID becomes '#'
    /// plus its number, so the not-found message can name it. Parameter 0 is the statement and
    /// parameter 1 the declaration list; only named parameters after those become arguments, keyed
    /// without case. A parse failure or an unknown procedure gives error 2812 and a DONEPROC with
    /// DONE_ERROR, and nothing runs.
    /// </summary>
    void Rpc(byte[] d, BinaryWriter w)
    {
        int p = BitConverter.ToInt32(d, 0);
        int nameLen = BitConverter.ToUInt16(d, p); p += 2;
        string proc = "sp_executesql";
        if (nameLen == 0xFFFF) { if (BitConverter.ToUInt16(d, p) != 10) proc = "#" + BitConverter.ToUInt16(d, p); p += 2; }
        else { proc = Encoding.Unicode.GetString(d, p, nameLen * 2); p += nameLen * 2; }
        // Skips the two option-flag bytes after the procedure name.
        p += 2;
        var values = new List<object>();
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string err = null;
        try
        {
            // Parameters run to the end of the message or to a 0xFF or 0x80 batch separator byte.
            while (p < d.Length && d[p] != 0xFF && d[p] != 0x80)
            {
                int n = d[p++];
                string name = Encoding.Unicode.GetString(d, p, n * 2).Trim();
                // Skips the name and the status-flags byte that follows it.
                p += n * 2 + 1;
                object v = Value(d, ref p);
                // Strings that TSql.DateText maps to a value are replaced by that value; all
                // others stay as sent.
                if (v is string s) v = TSql.DateText(s) ?? s;
                values.Add(v);
                if (values.Count > 2 && name.Length > 0) args[name] = v;
            }
        }
        catch (Exception e) { err = "Bad RPC request: " + e.Message; }
        if (err == null && !string.Equals(proc, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            err = "Could not find stored procedure '" + proc + "'.";
        if (err != null) { Error(w, 2812, err); Done(w, 0xFE, 0x02, 0, 0); return; }
        Results(w, engine.Execute(values.Count > 0 ? values[0] as string ?? "" : "", args, ref identity, out err), err, true);
    }

    // One RPC parameter: TYPE_INFO and value, as .NET null/long/double/string/byte[].
    static object Value(byte[] d, ref int p)
    {
        // Each case sets len to the value's byte count and leaves p at the value; the string,
        // binary and text cases return directly. Nullable fixed types (INTN, BITN, FLTN, DATETIMN,
        // GUID) carry a max length and then an actual length, where 0 means NULL.
        byte t = d[p++];
        int len;
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:      // INTN BITN FLTN DATETIMN GUID
                p++; len = d[p++];
                break;
            // Fixed-length TINYINT, SMALLINT, INT and BIGINT here, and BIT, REAL, FLOAT, DATETIME
            // and SMALLDATETIME on the next lines. Their nonzero len means they never read as
            // NULL.
            case 0x30: len = 1; break; case 0x34: len = 2; break; case 0x38: len = 4; break; case 0x7F: len = 8; break;
            case 0x32: len = 1; break; case 0x3B: len = 4; break; case 0x3E: len = 8; break;
            case 0x3D: len = 8; break; case 0x3A: len = 4; break;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // n/var/char, var/binary
                {
                    int max = BitConverter.ToUInt16(d, p); p += 2;
                    int lcid = 0;
                    // Character types carry a 5-byte collation whose low 20 bits are the LCID;
                    // binary types have none. A max length of 0xFFFF marks a MAX type sent as PLP
                    // chunks.
                    if (t != 0xA5 && t != 0xAD) { lcid = BitConverter.ToInt32(d, p) & 0xFFFFF; p += 5; }
                    byte[] b;
                    if (max == 0xFFFF) b = Plp(d, ref p);
                    else
                    {
                        len = BitConverter.ToUInt16(d, p); p += 2;
                        // For types that are not MAX, an actual length of 0xFFFF is NULL.
                        if (len == 0xFFFF) return null;
                        b = d.AsSpan(p, len).ToArray(); p += len;
                    }
                    return b == null ? null : t == 0xA5 || t == 0xAD ? b : Text(t, lcid, b);
                }
            case 0x22: case 0x23: case 0x63:                              // IMAGE TEXT NTEXT
                {
                    // Skips the 4-byte max length of TEXT, NTEXT and IMAGE; a negative actual
                    // length below means NULL.
                    p += 4;
                    int lcid = 0;
                    if (t != 0x22) { lcid = BitConverter.ToInt32(d, p) & 0xFFFFF; p += 5; }
                    len = BitConverter.ToInt32(d, p); p += 4;
                    if (len < 0) return null;
                    byte[] b = d.AsSpan(p, len).ToArray(); p += len;
                    return t == 0x22 ? b : Text(t, lcid, b);
                }
            default: throw new NotSupportedException("Unsupported parameter type 0x" + t.ToString("X2"));
        }
        if (len == 0) return null;
        var v = d.AsSpan(p, len);
        p += len;
        if (t == 0x24) return new Guid(v).ToString();
        if (t == 0x6F || t == 0x3D || t == 0x3A)
        {
            // A 4-byte value is SMALLDATETIME: days, then minutes since 1900-01-01. An 8-byte
            // value is days, then 1/300-second ticks, turned into milliseconds by *10/3, so 300
            // ticks give 1000 ms. The text result drops milliseconds.
            DateTime dt = len == 4
                ? Epoch.AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v.Slice(2)))
                : Epoch.AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v.Slice(4)) * 10 / 3.0));
            return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
        // The conditional widens a 4-byte REAL to double, so both float types come back as double.
        if (t == 0x6D || t == 0x3B || t == 0x3E) return len == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
        // Integers of 1, 2, 4 or 8 bytes come back as long; 1-byte values, BIT included, are read
        // unsigned.
        return len switch { 1 => (long)v[0], 2 => (long)BitConverter.ToInt16(v), 4 => (long)BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
    }

    /// <summary>
    /// Reads a PLP value: an 8-byte total length, where all ones means NULL, then chunks that each
    /// start with a 4-byte length, ended by a zero-length chunk.
    /// </summary>
    static byte[] Plp(byte[] d, ref int p)
    {
        ulong total = BitConverter.ToUInt64(d, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = BitConverter.ToInt32(d, p)) != 0; p += n) { p += 4; ms.Write(d, p, n); }
        p += 4;
        return ms.ToArray();
    }

    /// <summary>
    /// nvarchar, nchar and ntext are UTF-16. Other text uses code page 936 when the collation LCID
    /// is 0x0804, and 1252 otherwise.
    /// </summary>
    static string Text(byte t, int lcid, byte[] b) =>
        (t == 0xE7 || t == 0xEF || t == 0x63 ? Encoding.Unicode : Encoding.GetEncoding(lcid == 0x0804 ? 936 : 1252)).GetString(b);

    // ---- results ----

    void Results(BinaryWriter w, List<Result> results, string err, bool inProc)
    {
        // Each result gets a DONE, or a DONEINPROC inside an RPC. DONE_MORE (0x01) is set on all
        // but the last, and DONE_COUNT (0x10) when a row count applies. For a batch, an error
        // follows as error 50000 plus a DONE_ERROR, and an empty result list still gets a closing
        // DONE. An RPC reply always ends with a RETURNSTATUS (0, or -6 on error) and a DONEPROC.
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        for (int i = 0; i < results.Count; i++)
        {
            Result r = results[i];
            if (r.Query) Rows(w, r);
            // An error still to be reported counts as more, so the last result keeps DONE_MORE
            // ahead of the error tokens.
            bool more = inProc || err != null || i < results.Count - 1;
            Done(w, done, (ushort)((more ? 0x01 : 0) | (r.Counted ? 0x10 : 0)), r.CurCmd, r.Count);
        }
        if (err != null) { Error(w, 50000, err); if (!inProc) Done(w, 0xFD, 0x02, 0, 0); }
        else if (results.Count == 0 && !inProc) Done(w, 0xFD, 0, 0, 0);
        if (inProc)
        {
            w.Write((byte)0x79); w.Write(err == null ? 0 : -6);
            Done(w, 0xFE, (ushort)(err == null ? 0 : 0x02), 0, 0);
        }
    }

    // column kinds: i int, L bigint, b bit, f float, d datetime, s nvarchar(4000), S nvarchar(max), x varbinary(max)
    static char Kind(Result r, int c)
    {
        // The declared type wins over the values and is matched by substring in this order, so
        // bigint is tested before int. An int column holding a value outside Int32, such as
        // 3000000000, widens to bigint. With no recognized declaration the values decide: any
        // byte[] gives varbinary, any string text, any double float, longs int or bigint,
        // otherwise nvarchar. Text over 4000 characters in any row makes the column nvarchar(max).
        string d = r.Decl[c];
        bool Any(Func<object, bool> f) => r.Rows.Any(row => f(row[c]));
        bool fits = !Any(v => v is long l && (l < int.MinValue || l > int.MaxValue));
        char text = Any(v => v is string s && s.Length > 4000) ? 'S' : 's';
        if (d.StartsWith("bit")) return 'b';
        if (d.StartsWith("bigint")) return 'L';
        if (d.Contains("int")) return fits ? 'i' : 'L';
        if (new[] { "float", "real", "doub", "dec", "numeric", "money" }.Any(d.Contains)) return 'f';
        if (d.Contains("date") || d.Contains("time")) return 'd';
        if (d.Contains("image") || d.Contains("binary") || d.Contains("blob")) return 'x';
        if (d.Contains("char") || d.Contains("text") || d.Contains("clob")) return text;
        if (Any(v => v is byte[])) return 'x';
        if (Any(v => v is string)) return text;
        if (Any(v => v is double)) return 'f';
        return Any(v => v is long) ? (fits ? 'i' : 'L') : 's';
    }

    /// <summary>
    /// Writes COLMETADATA once, then one ROW token per row in the kinds chosen here, so metadata
    /// and cells always agree. nvarchar(4000) is declared as 8000 bytes, and names longer than 128
    /// characters are cut.
    /// </summary>
    void Rows(BinaryWriter w, Result r)
    {
        int n = r.Names.Length;
        var kinds = new char[n];
        w.Write((byte)0x81); w.Write((ushort)n);
        for (int c = 0; c < n; c++)
        {
            kinds[c] = Kind(r, c);
            w.Write(0); w.Write((ushort)0x0009);                       // user type; nullable, updatable
            switch (kinds[c])
            {
                case 'i': w.Write((byte)0x26); w.Write((byte)4); break;
                case 'L': w.Write((byte)0x26); w.Write((byte)8); break;
                case 'b': w.Write((byte)0x68); w.Write((byte)1); break;
                case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                case 'd': w.Write((byte)0x6F); w.Write((byte)8); break;
                case 'x': w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                default: w.Write((byte)0xE7); w.Write((ushort)(kinds[c] == 'S' ? 0xFFFF : 8000)); w.Write(Collation); break;
            }
            string name = r.Names[c].Length > 128 ? r.Names[c].Substring(0, 128) : r.Names[c];
            w.Write((byte)name.Length); w.Write(Ucs(name));
        }
        foreach (object[] row in r.Rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < n; c++) Cell(w, kinds[c], row[c]);
        }
    }

    /// <summary>
    /// Integer, bit and float cells accept longs, doubles and numeric strings in invariant culture;
    /// bit cells also accept true/false. Anything else, null included, is written with zero length,
    /// which means NULL. A double in an integer column is truncated toward zero, so 2.7 gives 2.
    /// </summary>
    static void Cell(BinaryWriter w, char k, object v)
    {
        var inv = CultureInfo.InvariantCulture;
        double? num = v switch
        {
            long l => l, double x => x,
            string s when double.TryParse(s, NumberStyles.Float, inv, out double x) => x,
            string s when k == 'b' && bool.TryParse(s, out bool b) => b ? 1 : 0,
            _ => null
        };
        switch (k)
        {
            case 'i': case 'L': case 'b':
                int size = k == 'i' ? 4 : k == 'L' ? 8 : 1;
                w.Write((byte)(num == null ? 0 : size));
                if (num == null) break;
                long val = v is long lv ? lv : (long)num.Value;
                if (k == 'i') w.Write((int)val); else if (k == 'L') w.Write(val); else w.Write((byte)(val != 0 ? 1 : 0));
                break;
            case 'f':
                w.Write((byte)(num == null ? 0 : 8));
                if (num != null) w.Write(num.Value);
                break;
            case 'd':
                // Datetime cells take only strings that DateTime.TryParse accepts. The time
                // becomes 1/300-second ticks (00:00:01 is 300), capped at 25919999, the last tick
                // of a day.
                if (!(v is string ds && DateTime.TryParse(ds, inv, DateTimeStyles.None, out DateTime dt))) { w.Write((byte)0); break; }
                long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                w.Write((byte)8); w.Write((dt.Date - Epoch).Days); w.Write((uint)Math.Min(ticks, 25919999));
                break;
            case 'x':
                // Binary cells send a byte[] as it is and a string as UTF-8; any other value
                // becomes a PLP NULL.
                Plp(w, v as byte[] ?? (v is string xs ? Encoding.UTF8.GetBytes(xs) : null));
                break;
            default:
                // Text cells render byte[] as hex and doubles in round-trip form. nvarchar(4000)
                // values take a 2-byte byte-count prefix, with 0xFFFF for NULL; nvarchar(max)
                // values go as PLP.
                string text = v switch { null => null, byte[] b => Convert.ToHexString(b), double x => x.ToString("R", inv), _ => Convert.ToString(v, inv) };
                if (k == 'S') Plp(w, text == null ? null : Ucs(text));
                else if (text == null) w.Write((ushort)0xFFFF);
                else { w.Write((ushort)(text.Length * 2)); w.Write(Ucs(text)); }
                break;
        }
    }

    /// <summary>
    /// Writes the whole value as one PLP chunk plus the zero terminator. An empty array has no
    /// chunk, and null is the all-ones length alone.
    /// </summary>
    static void Plp(BinaryWriter w, byte[] b)
    {
        if (b == null) { w.Write(ulong.MaxValue); return; }
        w.Write((ulong)b.Length);
        if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
        w.Write(0);
    }

    // ---- tokens ----

    static byte[] Ucs(string s) => Encoding.Unicode.GetBytes(s);

    /// <summary>
    /// DONE, DONEPROC and DONEINPROC share this layout: token, status, current command and an
    /// 8-byte row count.
    /// </summary>
    static void Done(BinaryWriter w, byte token, ushort status, ushort cmd, long count)
    {
        w.Write(token); w.Write(status); w.Write(cmd); w.Write(count);
    }

    /// <summary>
    /// The 2-byte ENVCHANGE length counts the type byte and both 1-byte prefixes plus the values.
    /// Database and packet-size values are UTF-16, so their prefixes hold half the byte count.
    /// </summary>
    static void Env(BinaryWriter w, byte type, byte[] now, byte[] old)
    {
        bool chars = type == 1 || type == 4;                           // B_VARCHAR (length in chars) else B_VARBYTE
        w.Write((byte)0xE3); w.Write((ushort)(3 + now.Length + old.Length)); w.Write(type);
        w.Write((byte)(chars ? now.Length / 2 : now.Length)); w.Write(now);
        w.Write((byte)(chars ? old.Length / 2 : old.Length)); w.Write(old);
    }

    static void Error(BinaryWriter w, int number, string msg, byte cls = 16)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        byte[] text = Ucs(msg), server = Ucs("vtonepdm");
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write(cls);
        w.Write((ushort)msg.Length); w.Write(text);
        w.Write((byte)(server.Length / 2)); w.Write(server);
        w.Write((byte)0); w.Write(1);
    }
}
