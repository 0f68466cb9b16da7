// Stands in for SQL Server, which can't be installed here: a small TDS 7.4 server on 127.0.0.1.
// It speaks the part of the protocol that SqlClient uses for the plug-in's statements: PRELOGIN
// (no TLS), LOGIN7, SQL batches and sp_executesql calls with string and table-valued parameters,
// and answers with result sets, row counts or errors from the in-memory Database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpListener _listener;
        private readonly Database _database;

        public TdsServer(int port, string schemaScript)
        {
            _database = new Database(schemaScript);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptClients);
        }

        public int Port { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] message = ReadMessage(stream, out type);
                        if (message == null) return;
                        // Every other request type, such as the transaction manager request (0x0E)
                        // that SqlClient sends for BeginTransaction, gets an error here, where SQL
                        // Server would serve it.
                        if (type == 0x12) Send(stream, Prelogin());
                        else if (type == 0x10) Send(stream, Login());
                        else if (type == 0x01) Send(stream, Batch(message));
                        else if (type == 0x03) Send(stream, Rpc(message));
                        else if (type == 0x06) Send(stream, Done(0x20, 0, 0));
                        else Send(stream, Error(0, "Request type " + type + " is not supported by the stand-in."));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Joins the packets of one message: 8-byte headers, length big-endian, status bit 0x01 on the last.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                message.Write(ReadExactly(stream, length - 8));
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        private static void Send(Stream stream, byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
                stream.Write(payload, offset, length);
                offset += length;
            }
            while (offset < payload.Length);
            stream.Flush();
        }

        /// <summary>VERSION, ENCRYPTION not supported (no TLS), INSTOPT 0, MARS off.</summary>
        private static byte[] Prelogin()
        {
            return new byte[]
            {
                0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                16, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00
            };
        }

        /// <summary>The collation change that nvarchar parameters need, LOGINACK for TDS 7.4, DONE.</summary>
        private static byte[] Login()
        {
            // The LOGIN7 message is never read, so any login and password are accepted and the
            // database it names is ignored; SQL Server checks them.
            Tokens tokens = new Tokens();
            tokens.Byte(0xE3).UShort(8).Byte(7).Byte(5).Bytes(Collation).Byte(0);
            string program = "SQL Server stand-in";
            tokens.Byte(0xAD).UShort(1 + 4 + 1 + program.Length * 2 + 4).Byte(1).Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            tokens.BVarChar(program).Bytes(new byte[] { 16, 0, 0, 0 });
            return tokens.Append(Done(0, 0, 0)).ToArray();
        }

        private byte[] Batch(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            string sql = Encoding.Unicode.GetString(reader.ReadBytes(message.Length - (int)reader.BaseStream.Position));
            return Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>sp_executesql: @stmt, @params, then the user parameters by name.</summary>
        private byte[] Rpc(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            ushort nameLength = reader.ReadUInt16();
            if (nameLength != 0xFFFF || reader.ReadUInt16() != 10)
            {
                return Error(2812, "Only sp_executesql is supported by the stand-in.");
            }
            reader.ReadUInt16();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < message.Length)
            {
                string name = ReadBVarChar(reader);
                reader.ReadByte();
                parameters.Add(new KeyValuePair<string, object>(name, ReadValue(reader)));
            }
            Dictionary<string, object> named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Starting at index 2 drops @stmt and @params. The declared parameter list is never
            // checked against the values sent, unlike SQL Server.
            for (int i = 2; i < parameters.Count; i++)
            {
                named[parameters[i].Key.StartsWith("@") ? parameters[i].Key : "@" + parameters[i].Key] = parameters[i].Value;
            }
            return Execute((string)parameters[0].Value, named);
        }

        private byte[] Execute(string sql, Dictionary<string, object> parameters)
        {
            try
            {
                Result result;
                lock (_database)
                {
                    result = _database.Execute(sql, parameters);
                }
                Tokens tokens = new Tokens();
                if (result.Columns == null) return Done(0x10, result.Command, result.Count);
                tokens.Byte(0x81).UShort(result.Columns.Count);
                foreach (Column column in result.Columns)
                {
                    tokens.UInt(0).UShort(0x0001);
                    WriteTypeInfo(tokens, column);
                    tokens.BVarChar(column.Name);
                }
                foreach (object[] row in result.Rows)
                {
                    tokens.Byte(0xD1);
                    for (int i = 0; i < row.Length; i++) WriteValue(tokens, result.Columns[i], row[i]);
                }
                return tokens.Append(Done(0x10, 0xC1, result.Rows.Count)).ToArray();
            }
            catch (SqlError error)
            {
                return Error(error.Number, error.Message);
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == 0xE7)
            {
                ushort maxLength = reader.ReadUInt16();
                reader.ReadBytes(5);
                return ReadNVarChar(reader, maxLength);
            }
            if (type == 0xF3)
            {
                return ReadTable(reader);
            }
            // Parameters of any other type throw IOException here, which Serve catches silently
            // before closing the connection; SQL Server accepts them.
            throw new IOException("Parameter type " + type + " is not supported by the stand-in.");
        }

        private static string ReadNVarChar(BinaryReader reader, ushort maxLength)
        {
            if (maxLength != 0xFFFF)
            {
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            // PLP: total length (all ones for null), then chunks ended by a zero-length one.
            if (reader.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream text = new MemoryStream();
            for (uint chunk = reader.ReadUInt32(); chunk != 0; chunk = reader.ReadUInt32())
            {
                text.Write(reader.ReadBytes((int)chunk));
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }

        /// <summary>A table-valued parameter: its type's name, column metadata, then rows of nvarchar values.</summary>
        private static TableValue ReadTable(BinaryReader reader)
        {
            ReadBVarChar(reader);
            TableValue table = new TableValue { Schema = ReadBVarChar(reader), TypeName = ReadBVarChar(reader) };
            ushort count = reader.ReadUInt16();
            List<ushort> maxLengths = new List<ushort>();
            for (int i = 0; i < count && count != 0xFFFF; i++)
            {
                reader.ReadUInt32();
                reader.ReadUInt16();
                if (reader.ReadByte() != 0xE7) throw new IOException("Only nvarchar table columns are supported by the stand-in.");
                maxLengths.Add(reader.ReadUInt16());
                reader.ReadBytes(5);
                ReadBVarChar(reader);
            }
            for (byte token = reader.ReadByte(); token != 0x00; token = reader.ReadByte())
            {
                ushort n = reader.ReadUInt16();
                reader.ReadBytes(token == 0x10 ? n * 2 : n * 3);
            }
            for (byte token = reader.ReadByte(); token == 0x01; token = reader.ReadByte())
            {
                object[] row = new object[maxLengths.Count];
                for (int i = 0; i < row.Length; i++) row[i] = ReadNVarChar(reader, maxLengths[i]);
                table.Rows.Add(row);
            }
            return table;
        }

        private static string ReadBVarChar(BinaryReader reader)
        {
            return Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
        }

        private static void WriteTypeInfo(Tokens tokens, Column column)
        {
            switch (column.Type)
            {
                case "BIGINT": tokens.Byte(0x26).Byte(8); break;
                case "BIT": tokens.Byte(0x68).Byte(1); break;
                case "DATETIME": tokens.Byte(0x6F).Byte(8); break;
                case "DECIMAL": tokens.Byte(0x6A).Byte(17).Byte((byte)column.Precision).Byte((byte)column.Scale); break;
                default: tokens.Byte(0xE7).UShort(column.Length * 2).Bytes(Collation); break;
            }
        }

        private static void WriteValue(Tokens tokens, Column column, object value)
        {
            if (value == null)
            {
                if (column.Type == "NVARCHAR") tokens.UShort(0xFFFF);
                else tokens.Byte(0);
                return;
            }
            switch (column.Type)
            {
                case "BIGINT": tokens.Byte(8).Bytes(BitConverter.GetBytes((long)value)); break;
                case "BIT": tokens.Byte(1).Byte((bool)value ? (byte)1 : (byte)0); break;
                case "DATETIME":
                    DateTime date = (DateTime)value;
                    tokens.Byte(8).Bytes(BitConverter.GetBytes((date.Date - new DateTime(1900, 1, 1)).Days));
                    tokens.UInt((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case "DECIMAL":
                    // Sign (1 positive), then the value times 10^scale as a 16-byte integer.
                    decimal number = (decimal)value;
                    int[] bits = decimal.GetBits(Math.Round(Math.Abs(number) * (decimal)Math.Pow(10, column.Scale)));
                    tokens.Byte(17).Byte(number < 0 ? (byte)0 : (byte)1).UInt((uint)bits[0]).UInt((uint)bits[1]).UInt((uint)bits[2]).UInt(0);
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes((string)value);
                    tokens.UShort(text.Length).Bytes(text);
                    break;
            }
        }

        private static byte[] Done(ushort status, ushort command, long count)
        {
            return new Tokens().Byte(0xFD).UShort(status).UShort(command).Bytes(BitConverter.GetBytes(count)).ToArray();
        }

        /// <summary>ERROR (class 16, so SqlClient throws), then DONE with the error bit.</summary>
        private static byte[] Error(int number, string message)
        {
            string server = "stand-in";
            Tokens tokens = new Tokens();
            tokens.Byte(0xAA).UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            tokens.Bytes(BitConverter.GetBytes(number)).Byte(1).Byte(16).UShort(message.Length).Bytes(Encoding.Unicode.GetBytes(message));
            tokens.BVarChar(server).Byte(0).UInt(1);
            return tokens.Append(Done(0x02, 0, 0)).ToArray();
        }

        /// <summary>Little-endian token writer.</summary>
        private class Tokens
        {
            private readonly MemoryStream _bytes = new MemoryStream();

            public Tokens Byte(byte value) { _bytes.WriteByte(value); return this; }
            public Tokens Bytes(byte[] value) { _bytes.Write(value); return this; }
            public Tokens UShort(int value) { return Bytes(BitConverter.GetBytes((ushort)value)); }
            public Tokens UInt(uint value) { return Bytes(BitConverter.GetBytes(value)); }
            public Tokens BVarChar(string value) { return Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value)); }
            public Tokens Append(byte[] value) { return Bytes(value); }
            public byte[] ToArray() { return _bytes.ToArray(); }
        }
    }
}
