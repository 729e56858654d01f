/*
 * Handles one client at a time, unlike SQL Server, which serves many at once; each packet, sized
 * by its header, gets one reply, and any type but PRELOGIN or LOGIN7 is read as RPC.
 */
#:package Npgsql@10.0.3
// Stand-in for SQL Server: speaks TDS 7.4 on 127.0.0.1:1433, takes any login and hands each
// stored-procedure call on to PostgreSQL as CALL, sending back its output values.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

var baza = NpgsqlDataSource.Create("Host=/var/run/postgresql;Database=mojefinanse");
var serwer = new TcpListener(IPAddress.Loopback, 1433);
serwer.Start();
while (true)
{
    using var strumien = serwer.AcceptTcpClient().GetStream();
    try
    {
        while (true)
        {
            var naglowek = new byte[8];
            strumien.ReadExactly(naglowek);
            var tresc = new byte[naglowek[2] * 256 + naglowek[3] - 8];
            strumien.ReadExactly(tresc);
            // PRELOGIN: version 15, no encryption; LOGIN7: LOGINACK, DONE; else RPC.
            var odpowiedz = naglowek[0] switch
            {
                0x12 => Convert.FromHexString("00000B00060100110001FF0F000000000002"),
                0x10 => Convert.FromHexString("AD0A0001740000040000000000FD000000000000000000000000"),
                _ => Wywolanie(new BinaryReader(new MemoryStream(tresc), Encoding.Unicode))
            };
            int dlugosc = odpowiedz.Length + 8;
            strumien.Write([4, 1, (byte)(dlugosc >> 8), (byte)dlugosc, 0, 0, 1, 0]);
            strumien.Write(odpowiedz);
        }
    }
    catch (IOException)
    {
    }
}

byte[] Wywolanie(BinaryReader r)
{
    r.ReadBytes(r.ReadInt32() - 4);
    using var polecenie = baza.CreateCommand();
    polecenie.CommandText = new string(r.ReadChars(r.ReadUInt16()));
    polecenie.CommandType = System.Data.CommandType.StoredProcedure;
    r.ReadUInt16();
    var wyjscia = new List<(int, string)>();
    while (r.BaseStream.Position < r.BaseStream.Length)
    {
        string nazwa = new string(r.ReadChars(r.ReadByte()));
        if (r.ReadByte() == 1)
        {
            wyjscia.Add((polecenie.Parameters.Count, nazwa));
        }
        byte typ = r.ReadByte();
        r.ReadByte();
        // MONEYN is the amount × 10,000, its 4-byte halves swapped.
        polecenie.Parameters.Add(new NpgsqlParameter { Value = r.ReadByte() == 0 ? DBNull.Value : typ == 0x26 ? (object)r.ReadInt32() : (long)ulong.RotateLeft(r.ReadUInt64(), 32) / 10000m });
    }
    using var wiersz = polecenie.ExecuteReader();
    wiersz.Read();
    // RETURNSTATUS 0, a RETURNVALUE for each output, DONEPROC.
    var wynik = new MemoryStream();
    var w = new BinaryWriter(wynik, Encoding.Unicode);
    w.Write((byte)0x79);
    // Always 0 here, unlike SQL Server, which returns the procedure's RETURN value.
    w.Write(0);
    for (int i = 0; i < wyjscia.Count; i++)
    {
        var (numer, nazwa) = wyjscia[i];
        w.Write((byte)0xAC);
        w.Write((short)numer);
        w.Write((byte)nazwa.Length);
        w.Write(nazwa.ToCharArray());
        w.Write(Convert.FromHexString("010000000000006E08"));
        if (wiersz.GetValue(i) is decimal kwota)
        {
            w.Write((byte)8);
            w.Write(ulong.RotateLeft((ulong)(long)(kwota * 10000), 32));
        }
        else
        {
            w.Write((byte)0);
        }
    }
    w.Write((byte)0xFE);
    w.Write(new byte[12]);
    return wynik.ToArray();
}
