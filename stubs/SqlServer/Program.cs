// Stand-in para o SQL Server (não é o SQL Server): um pequeno servidor TDS 7.4 em 127.0.0.1 que
// entrega cada instrução a um banco SQLite em memória. Uso: SqlServer <script.sql> [porta]
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

#endregion

namespace GridView_Zallanor.Stubs
{
    public static class SqlServer
    {
        // Um único banco em memória, compartilhado por todas as conexões (protegido por lock)
        private static readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");

        #region Início

        public static void Main(string[] args)
        {
            db.Open();
            // Executa o script do esquema num banco novo
            string script = File.ReadAllText(args[0]);
            if (script.Trim().Length > 0) new SqliteCommand(Traduzir(script), db).ExecuteNonQuery();
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
            listener.Start();
            Console.WriteLine("SQL Server stand-in em " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient cliente = listener.AcceptTcpClient();
                new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
            }
        }

        #endregion

        #region Protocolo TDS

        // Responde às mensagens de um cliente até que ele feche a conexão
        private static void Atender(TcpClient cliente)
        {
            using (cliente)
            using (NetworkStream s = cliente.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte tipo = Ler(s, out byte[] msg);
                        if (tipo == 0x12) Enviar(s, PreLogin());
                        else if (tipo == 0x10) Enviar(s, Login());
                        else if (tipo == 0x01) Enviar(s, Lote(msg));
                        else if (tipo == 0x03) Enviar(s, Rpc(msg));
                    }
                }
                catch (IOException) { }
            }
        }

        // Lê uma mensagem inteira (um ou mais pacotes, o último com o bit EOM) e devolve seu tipo
        private static byte Ler(Stream s, out byte[] msg)
        {
            var dados = new MemoryStream();
            var cab = new byte[8];
            do
            {
                s.ReadExactly(cab);
                var corpo = new byte[(cab[2] << 8 | cab[3]) - 8];
                s.ReadExactly(corpo);
                dados.Write(corpo);
            } while ((cab[1] & 0x01) == 0);
            msg = dados.ToArray();
            return cab[0];
        }

        // Envia a resposta em pacotes de até 4096 bytes
        private static void Enviar(Stream s, byte[] resp)
        {
            int pos = 0, id = 1;
            do
            {
                int n = Math.Min(4088, resp.Length - pos);
                s.Write(new byte[] { 0x04, (byte)(pos + n == resp.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 });
                s.Write(resp, pos, n);
                pos += n;
            } while (pos < resp.Length);
        }

        // PRELOGIN: versão e criptografia não suportada, para que o cliente não negocie TLS
        private static byte[] PreLogin()
        {
            return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
        }

        // LOGIN7: o login não é verificado; responde com banco, collation, tamanho de pacote e LOGINACK
        private static byte[] Login()
        {
            var o = new MemoryStream();
            var w = new BinaryWriter(o);
            byte[] banco = Encoding.Unicode.GetBytes("Escola"), tamanho = Encoding.Unicode.GetBytes("4096"), nome = Encoding.Unicode.GetBytes("stand-in");
            w.Write((byte)0xE3); w.Write((ushort)(3 + banco.Length)); w.Write((byte)1); w.Write((byte)6); w.Write(banco); w.Write((byte)0);
            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); w.Write((byte)0);
            w.Write((byte)0xE3); w.Write((ushort)(3 + tamanho.Length)); w.Write((byte)4); w.Write((byte)4); w.Write(tamanho); w.Write((byte)0);
            w.Write((byte)0xAD); w.Write((ushort)(10 + nome.Length)); w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 0x04 });
            w.Write((byte)(nome.Length / 2)); w.Write(nome); w.Write(new byte[] { 1, 0, 0, 0 });
            Fim(w, 0, 0);
            return o.ToArray();
        }

        // SQL batch: ALL_HEADERS (o tamanho nos 4 primeiros bytes) e depois o texto em UTF-16
        private static byte[] Lote(byte[] msg)
        {
            int h = BitConverter.ToInt32(msg, 0);
            return Executar(new SqliteCommand(Encoding.Unicode.GetString(msg, h, msg.Length - h)));
        }

        // RPC sp_executesql: @stmt, @params e os valores (INTN ou NVARCHAR), ligados como parâmetros do SQLite
        private static byte[] Rpc(byte[] msg)
        {
            int p = BitConverter.ToInt32(msg, 0) + 6;
            var cmd = new SqliteCommand();
            for (int i = 0; p < msg.Length; i++)
            {
                string nome = Encoding.Unicode.GetString(msg, p + 1, msg[p] * 2);
                p += 2 + msg[p] * 2;
                object valor = DBNull.Value;
                if (msg[p++] == 0x26)
                {
                    int n = msg[p + 1];
                    if (n > 0) valor = BitConverter.ToInt32(msg, p + 2);
                    p += 2 + n;
                }
                else if (BitConverter.ToUInt16(msg, p) == 0xFFFF)
                {
                    // nvarchar(max): valor em blocos (PLP) terminados por um bloco de tamanho zero
                    p += 15;
                    if (BitConverter.ToUInt64(msg, p - 8) != ulong.MaxValue)
                    {
                        var texto = new MemoryStream();
                        for (int n; (n = BitConverter.ToInt32(msg, p)) > 0; p += 4 + n) texto.Write(msg, p + 4, n);
                        p += 4;
                        valor = Encoding.Unicode.GetString(texto.ToArray());
                    }
                }
                else
                {
                    int n = BitConverter.ToUInt16(msg, p + 7);
                    p += 9;
                    if (n != 0xFFFF) valor = Encoding.Unicode.GetString(msg, p, n);
                    p += n == 0xFFFF ? 0 : n;
                }
                if (i == 0) cmd.CommandText = (string)valor;
                else if (i > 1) cmd.Parameters.AddWithValue(nome, valor);
            }
            return Executar(cmd);
        }

        // DONE: status (0x10 com contagem, 0x02 com erro), comando e contagem de linhas
        private static void Fim(BinaryWriter w, ushort status, long linhas)
        {
            w.Write((byte)0xFD); w.Write(status); w.Write((ushort)0); w.Write(linhas);
        }

        #endregion

        #region Execução no SQLite

        // Só o T-SQL que o SQLite não aceita: DELETE sem FROM e IDENTITY(1,1)
        private static string Traduzir(string sql)
        {
            sql = Regex.Replace(sql, @"^\s*Delete\s+(?!From\b)", "Delete From ", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
        }

        // Executa o comando e responde com COLMETADATA e ROWs (inteiros como int, o resto como nvarchar) e DONE,
        // ou com ERROR e DONE com o bit de erro
        private static byte[] Executar(SqliteCommand cmd)
        {
            var o = new MemoryStream();
            var w = new BinaryWriter(o);
            lock (db)
            {
                try
                {
                    cmd.Connection = db;
                    cmd.CommandText = Traduzir(cmd.CommandText);
                    using SqliteDataReader r = cmd.ExecuteReader();
                    var inteiro = new bool[r.FieldCount];
                    if (r.FieldCount > 0) { w.Write((byte)0x81); w.Write((ushort)r.FieldCount); }
                    for (int c = 0; c < r.FieldCount; c++)
                    {
                        inteiro[c] = r.GetDataTypeName(c).Contains("INT", StringComparison.OrdinalIgnoreCase);
                        w.Write(0); w.Write((ushort)1);
                        if (inteiro[c]) w.Write(new byte[] { 0x26, 4 });
                        else w.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                        w.Write((byte)r.GetName(c).Length); w.Write(Encoding.Unicode.GetBytes(r.GetName(c)));
                    }
                    int linhas = 0;
                    for (; r.Read(); linhas++)
                    {
                        w.Write((byte)0xD1);
                        for (int c = 0; c < r.FieldCount; c++)
                        {
                            if (r.IsDBNull(c)) w.Write(inteiro[c] ? new byte[] { 0 } : new byte[] { 0xFF, 0xFF });
                            else if (inteiro[c]) { w.Write((byte)4); w.Write(r.GetInt32(c)); }
                            else { byte[] b = Encoding.Unicode.GetBytes(r.GetString(c)); w.Write((ushort)b.Length); w.Write(b); }
                        }
                    }
                    Fim(w, 0x10, r.FieldCount > 0 ? linhas : r.RecordsAffected);
                }
                catch (Exception e)
                {
                    o.SetLength(0);
                    byte[] texto = Encoding.Unicode.GetBytes(e.Message);
                    w.Write((byte)0xAA); w.Write((ushort)(14 + texto.Length)); w.Write(50000); w.Write((byte)1); w.Write((byte)16);
                    w.Write((ushort)(texto.Length / 2)); w.Write(texto); w.Write((byte)0); w.Write((byte)0); w.Write(0);
                    Fim(w, 0x02, 0);
                }
            }
            return o.ToArray();
        }

        #endregion
    }
}
