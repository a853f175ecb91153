// Stand-in for SQL Server, which can't be had here: a TCP listener on 127.0.0.1 that speaks just
// enough TDS for System.Data.SqlClient's pre-login, login and plain SQL batches, and runs each batch
// on one in-memory SQLite database, shared by all connections, through Mono.Data.Sqlite. Its SQL is
// SQLite's; any login is taken; every column is answered as NVARCHAR.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace stubs
{
    public class SqlServer
    {
        const int PacketSize = 4096;
        readonly TcpListener listener;
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");

        public SqlServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            db.Open();
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            try
            {
                Converse(client);
            }
            catch (IOException)
            {
                // the client went away
            }
        }

        void Converse(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                int type;
                byte[] message;
                while ((message = Receive(stream, out type)) != null)
                {
                    var answer = new MemoryStream();
                    var w = new BinaryWriter(answer);
                    if (type == 0x12)
                        PreLogin(w);
                    else if (type == 0x10)
                        LoginAck(w);
                    else if (type == 0x01)
                    {
                        int headers = BitConverter.ToInt32(message, 0);   // ALL_HEADERS comes first
                        Batch(w, Encoding.Unicode.GetString(message, headers, message.Length - headers));
                    }
                    else
                        Done(w, 0, 0, 0);
                    Send(stream, answer.ToArray());
                }
            }
        }

        static byte[] Receive(Stream stream, out int type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                    return null;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, body))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);   // end of message
            return message.ToArray();
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
                if ((n = stream.Read(buffer, got, buffer.Length - got)) == 0)
                    return false;
            return true;
        }

        static void Send(Stream stream, byte[] answer)
        {
            int at = 0, id = 1;
            do
            {
                int n = Math.Min(PacketSize - 8, answer.Length - at);
                var packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(at + n == answer.Length ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = (byte)id++;
                Buffer.BlockCopy(answer, at, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                at += n;
            } while (at < answer.Length);
        }

        static void PreLogin(BinaryWriter w)
        {
            // VERSION at offset 11, 6 bytes; ENCRYPTION at 17, 1 byte: not supported. Offsets are big-endian.
            w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
        }

        static void LoginAck(BinaryWriter w)
        {
            const string name = "stub";
            // Only LOGINACK and DONE answer a login here; SQL Server also sends ENVCHANGE tokens,
            // such as the database and the packet size, in its login answer.
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + 2 * name.Length + 4));
            w.Write((byte)1);                              // T-SQL
            w.Write(new byte[] { 0x74, 0, 0, 0x04 });      // TDS 7.4
            BVarChar(w, name);
            w.Write(new byte[] { 15, 0, 0, 0 });
            Done(w, 0, 0, 0);
        }

        void Batch(BinaryWriter w, string sql)
        {
            try
            {
                lock (db)
                    using (var command = new SqliteCommand(sql, db))
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0)
                                continue;
                            Columns(w, reader);
                            int rows = 0;
                            for (; reader.Read(); rows++)
                                Row(w, reader);
                            Done(w, 0x11, 0xC1, rows);   // more, count; SELECT
                        } while (reader.NextResult());
                        // changes() stays as it was after DDL, so only these statements give a count.
                        bool changes = Regex.IsMatch(sql, @"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);
                        // Statements that give no rows get a single DONE for the whole batch, with
                        // the affected rows of an insert, update or delete, where SQL Server sends
                        // a DONE with its own count after each statement.
                        Done(w, changes ? 0x10 : 0, 0xC3, changes ? reader.RecordsAffected : 0);
                    }
            }
            catch (Exception e)
            {
                w.BaseStream.SetLength(0);
                Error(w, e.Message);
                Done(w, 0x02, 0, 0);
            }
        }

        static void Columns(BinaryWriter w, SqliteDataReader reader)
        {
            w.Write((byte)0x81);
            w.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                w.Write(0);                 // user type
                w.Write((ushort)0x0001);    // nullable
                w.Write((byte)0xE7);        // NVARCHAR(4000) with a Latin1 collation
                w.Write((ushort)8000);
                w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                BVarChar(w, reader.GetName(i));
            }
        }

        static void Row(BinaryWriter w, SqliteDataReader reader)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                {
                    w.Write((ushort)0xFFFF);
                    continue;
                }
                byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                w.Write((ushort)value.Length);
                w.Write(value);
            }
        }

        static void Error(BinaryWriter w, string message)
        {
            const string server = "stub";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
            w.Write(50000);           // number
            w.Write((byte)1);         // state
            w.Write((byte)16);        // class
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(w, server);
            BVarChar(w, "");          // procedure
            w.Write(1);               // line
        }

        static void Done(BinaryWriter w, int status, int command, long count)
        {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(count);
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
