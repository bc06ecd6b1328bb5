// Stands in for Microsoft SQL Server, a host program that can't run here. It speaks the part of TDS 7.4 that
// System.Data.SqlClient uses to call a stored procedure: PRELOGIN (no encryption), LOGIN7 (the catalog is the login's
// database), RPC requests with their parameters, and replies of result tables (COLMETADATA/ROW), output parameters
// (RETURNVALUE), row counts and errors. Each catalog is a set of procedures written in C# (CyveNoCatalog,
// CentralRegistrationCatalog); a procedure that isn't there answers SQL Server's "Could not find stored procedure".
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>What a procedure hands back: its result tables, its output parameters and the rows it changed.</summary>
    public class ProcedureResult
    {
        public List<DataTable> Tables { get; } = new List<DataTable>();
        public Dictionary<string, object> Outputs { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int? RowsAffected { get; set; }
    }

    /// <summary>A stored procedure: its arguments by parameter name (with '@'); null for SQL NULL or a default.</summary>
    public delegate ProcedureResult Procedure(IDictionary<string, object> args);

    public class TdsServer
    {
        private const byte TabularResult = 0x04, PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, Attention = 0x06;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");
        private readonly Dictionary<string, Dictionary<string, Procedure>> _catalogs;
        private readonly TcpListener _listener;

        public TdsServer(int port, Dictionary<string, Dictionary<string, Procedure>> catalogs)
        {
            _catalogs = catalogs;
            // Binds to the loopback address only, so only processes on the same machine can
            // connect; SQL Server can also listen on the machine's other addresses.
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                Dictionary<string, Procedure> catalog = null;
                var packetSize = 4096;
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case PreLogin:
                                WritePreLogin(reply);
                                break;
                            // The login's user name and password are never read, so any login
                            // succeeds when its database is one of the catalogs here; SQL Server
                            // checks the credentials.
                            case Login7:
                                packetSize = BitConverter.ToInt32(message, 8);
                                var database = Unicode(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70));
                                // An empty database name in the login also fails here with error
                                // 4060, whereas SQL Server would open the login's default
                                // database.
                                if (!_catalogs.TryGetValue(database, out catalog))
                                {
                                    WriteError(reply, 4060, $"Cannot open database \"{database}\" requested by the login. The login failed.", "");
                                    WriteDone(reply, 0xFD, 0x0002, 0, 0);
                                    break;
                                }

                                WriteLoginAck(reply, database, packetSize);
                                break;
                            case Rpc:
                                RunProcedure(reply, catalog, message);
                                break;
                            // Messages are answered one at a time, so an attention arrives only
                            // after its request has already been answered and is merely
                            // acknowledged; SQL Server cancels a request that is still running.
                            case Attention:
                                WriteDone(reply, 0xFD, 0x0020, 0, 0);
                                break;
                            // SQL batches and any other message type get error 50000 here; SQL
                            // Server would run the batch.
                            default:
                                WriteError(reply, 50000, "This SQL Server stand-in runs stored procedures only.", "");
                                WriteDone(reply, 0xFD, 0x0002, 0, 0);
                                break;
                        }

                        WriteMessage(stream, ((MemoryStream)reply.BaseStream).ToArray(), packetSize);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(stream, header)) return null;
                type = header[0];
                var data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, data)) return null;
                body.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);

            return body.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            return true;
        }

        private static void WriteMessage(Stream stream, byte[] body, int packetSize)
        {
            var chunk = Math.Max(512, packetSize) - 8;
            byte packetId = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(chunk, body.Length - offset);
                var last = offset + length >= body.Length;
                var header = new byte[] { TabularResult, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(body, offset, length);
                offset += length;
            } while (offset < body.Length);

            stream.Flush();
        }

        private static void WritePreLogin(BinaryWriter w)
        {
            // Options VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID, MARS, then their data.
            var data = new[] { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var offset = data.Length * 5 + 1;
            for (var i = 0; i < data.Length; i++)
            {
                w.Write((byte)i);
                WriteUInt16BigEndian(w, offset);
                WriteUInt16BigEndian(w, data[i].Length);
                offset += data[i].Length;
            }

            w.Write((byte)0xFF);
            foreach (var item in data) w.Write(item);
        }

        private static void WriteLoginAck(BinaryWriter w, string database, int packetSize)
        {
            WriteEnvChange(w, 1, BVarChar(database), BVarChar(""));
            WriteEnvChange(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
            var program = BVarChar("Microsoft SQL Server");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + program.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(program);
            w.Write(new byte[] { 16, 0, 0, 0 });
            WriteEnvChange(w, 4, BVarChar(packetSize.ToString()), BVarChar(packetSize.ToString()));
            WriteDone(w, 0xFD, 0, 0, 0);
        }

        private static void WriteEnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        private static void WriteError(BinaryWriter w, int number, string message, string procedure)
        {
            var server = BVarChar(Dns.GetHostName());
            var proc = BVarChar(procedure);
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + proc.Length + 4));
            w.Write(number);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(server);
            w.Write(proc);
            w.Write(1);
        }

        /// <summary>A parameter's TYPE_INFO as the client sent it, kept to write an output value back in the same type.</summary>
        private class Parameter
        {
            public string Name;
            public bool IsOutput;
            public byte[] TypeInfo;
            public byte Type;
        }

        private void RunProcedure(BinaryWriter w, Dictionary<string, Procedure> catalog, byte[] m)
        {
            var p = BitConverter.ToInt32(m, 0); // past ALL_HEADERS
            var nameLength = BitConverter.ToUInt16(m, p);
            p += 2;
            // A procedure sent by ID (0xFFFF), such as sp_executesql, gets a '#'-prefixed name
            // that no catalog holds, so it fails as a missing procedure; SQL Server runs these
            // system procedures.
            var name = nameLength == 0xFFFF ? "#" + BitConverter.ToUInt16(m, p) : Unicode(m, p, nameLength);
            p += nameLength == 0xFFFF ? 2 : nameLength * 2;
            p += 2; // option flags
            var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var parameters = new List<Parameter>();
            string error = null;
            try
            {
                // Reading stops at the first batch separator (0x80 or 0xFF), so only the first RPC
                // of a batched message runs; SQL Server runs each one in turn.
                while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
                {
                    var parameter = new Parameter { Name = Unicode(m, p + 1, m[p]) };
                    p += 1 + m[p] * 2;
                    parameter.IsOutput = (m[p++] & 0x01) != 0;
                    var start = p;
                    parameter.Type = m[p];
                    args[parameter.Name] = ReadValue(m, ref p, start);
                    parameters.Add(parameter);
                    parameter.TypeInfo = m.Skip(start).Take(TypeInfoLength(m, start)).ToArray();
                }
            }
            catch (NotSupportedException e)
            {
                error = e.Message;
            }

            var key = name.Replace("[", "").Replace("]", "");
            // Only a leading "dbo." is stripped, so names with another schema or with a database
            // prefix are not found, unlike in SQL Server, which resolves them.
            key = key.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? key.Substring(4) : key;
            if (error == null && (catalog == null || !catalog.TryGetValue(key, out _)))
                error = $"Could not find stored procedure '{name}'.";

            ProcedureResult result = null;
            if (error == null)
            {
                try
                {
                    result = catalog[key](args);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }

            if (error != null)
            {
                // Every failure, a missing procedure included, is sent as error 50000 with
                // severity 16 and the procedure's key; SQL Server reports a missing procedure as
                // error 2812.
                WriteError(w, 50000, error, key);
                WriteDone(w, 0xFE, 0x0002, 0xE0, 0);
                return;
            }

            foreach (var table in result.Tables)
            {
                WriteTable(w, table);
                WriteDone(w, 0xFF, 0x0011, 0xC1, table.Rows.Count);
            }

            if (result.RowsAffected.HasValue) WriteDone(w, 0xFF, 0x0011, 0xC5, result.RowsAffected.Value);
            // The return status is always 0 here; SQL Server sends the value given by the
            // procedure's RETURN statement.
            w.Write((byte)0x79);
            w.Write(0);
            for (var i = 0; i < parameters.Count; i++)
            {
                if (!parameters[i].IsOutput) continue;
                // An output parameter that the procedure leaves unset comes back NULL here,
                // whereas SQL Server would return the value that was passed in.
                result.Outputs.TryGetValue(parameters[i].Name, out var value);
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                w.Write(BVarChar(parameters[i].Name));
                w.Write((byte)1);
                w.Write(0);
                w.Write((ushort)1);
                w.Write(parameters[i].TypeInfo);
                WriteValue(w, parameters[i].Type == 0x26 && parameters[i].TypeInfo[1] == 4 ? (byte)0x24 : parameters[i].Type, value);
            }

            WriteDone(w, 0xFE, 0, 0xE0, 0);
        }

        private static int TypeInfoLength(byte[] m, int p)
        {
            switch (m[p])
            {
                case 0x26: case 0x68: case 0x6E: case 0x6F: return 2;
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: return 8;
                // Parameters are accepted only as INTN, BITN, MONEYN, DATETIMEN or the
                // char/varchar/nchar/nvarchar types; any other type, such as decimal or
                // uniqueidentifier, fails the call here, though SQL Server accepts it.
                default: throw new NotSupportedException($"Parameter type 0x{m[p]:X2} is not supported by this SQL Server stand-in.");
            }
        }

        /// <summary>Reads a parameter's TYPE_INFO and value at p (moving p past them).</summary>
        private static object ReadValue(byte[] m, ref int p, int start)
        {
            var type = m[p];
            p += TypeInfoLength(m, start);
            if (type == 0xE7 || type == 0xA7 || type == 0xEF || type == 0xAF)
            {
                if (BitConverter.ToUInt16(m, start + 1) == 0xFFFF) throw new NotSupportedException("(max) parameters are not supported by this SQL Server stand-in.");
                var length = BitConverter.ToUInt16(m, p);
                p += 2;
                if (length == 0xFFFF) return null;
                p += length;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(m, p - length, length) : Latin1.GetString(m, p - length, length);
            }

            var size = m[p++];
            p += size;
            switch (size == 0 ? 0 : type)
            {
                case 0: return null;
                case 0x68: return m[p - 1] != 0;
                case 0x26: return size == 1 ? m[p - 1] : size == 2 ? BitConverter.ToInt16(m, p - 2) : size == 4 ? BitConverter.ToInt32(m, p - 4) : (object)BitConverter.ToInt64(m, p - 8);
                case 0x6E: return size == 4 ? BitConverter.ToInt32(m, p - 4) / 10000m : (((long)BitConverter.ToInt32(m, p - 8) << 32) | BitConverter.ToUInt32(m, p - 4)) / 10000m;
                default:
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, p - 8)).AddMilliseconds(BitConverter.ToUInt32(m, p - 4) * 10 / 3.0);
            }
        }

        private static void WriteTable(BinaryWriter w, DataTable table)
        {
            w.Write((byte)0x81);
            w.Write((ushort)table.Columns.Count);
            var types = new List<byte>();
            foreach (DataColumn column in table.Columns)
            {
                var t = column.DataType;
                w.Write(0);
                w.Write((ushort)1);
                if (t == typeof(string))
                {
                    w.Write((byte)0xE7);
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                else
                {
                    // Decimal columns are sent as money, so any digits past the fourth decimal
                    // place are rounded away; SQL Server sends a result column in its own declared
                    // type.
                    var type = t == typeof(int) || t == typeof(long) ? (byte)0x26 : t == typeof(bool) ? (byte)0x68
                        : t == typeof(decimal) ? (byte)0x6E : t == typeof(DateTime) ? (byte)0x6F
                        : throw new NotSupportedException($"Column type {t.Name} is not supported by this SQL Server stand-in.");
                    w.Write(type);
                    w.Write((byte)(t == typeof(int) ? 4 : t == typeof(bool) ? 1 : 8));
                }

                types.Add(t == typeof(string) ? (byte)0xE7 : t == typeof(int) ? (byte)0x24 : t == typeof(long) ? (byte)0x26
                    : t == typeof(bool) ? (byte)0x68 : t == typeof(decimal) ? (byte)0x6E : (byte)0x6F);
                w.Write(BVarChar(column.ColumnName));
            }

            foreach (DataRow row in table.Rows)
            {
                w.Write((byte)0xD1);
                for (var i = 0; i < types.Count; i++)
                    WriteValue(w, types[i], row.IsNull(i) ? null : row[i]);
            }
        }

        /// <summary>A value in the given type (0x24 stands for a 4-byte INTN).</summary>
        private static void WriteValue(BinaryWriter w, byte type, object value)
        {
            if (type == 0xE7 || type == 0xA7 || type == 0xEF || type == 0xAF)
            {
                if (value == null)
                {
                    w.Write((ushort)0xFFFF);
                    return;
                }

                var bytes = (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Latin1).GetBytes(Convert.ToString(value));
                w.Write((ushort)bytes.Length);
                w.Write(bytes);
                return;
            }

            if (value == null)
            {
                w.Write((byte)0);
                return;
            }

            switch (type)
            {
                case 0x24:
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value));
                    break;
                case 0x26:
                    w.Write((byte)8);
                    w.Write(Convert.ToInt64(value));
                    break;
                case 0x68:
                    w.Write((byte)1);
                    w.Write(Convert.ToBoolean(value));
                    break;
                case 0x6E:
                    var money = decimal.ToInt64(decimal.Round(Convert.ToDecimal(value) * 10000m));
                    w.Write((byte)8);
                    w.Write((int)(money >> 32));
                    w.Write((uint)money);
                    break;
                default:
                    var date = Convert.ToDateTime(value);
                    w.Write((byte)8);
                    w.Write((date.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
            }
        }

        private static string Unicode(byte[] m, int offset, int chars) => Encoding.Unicode.GetString(m, offset, chars * 2);

        private static byte[] BVarChar(string value) => new[] { (byte)value.Length }.Concat(Encoding.Unicode.GetBytes(value)).ToArray();

        private static void WriteUInt16BigEndian(BinaryWriter w, int value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }
    }
}
