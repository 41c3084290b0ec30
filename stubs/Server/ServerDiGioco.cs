// Stand-in for the game server, which cannot be had: not the real one. A plain line protocol over
// TCP on loopback, fields separated by tabs. It holds a few tables with two seats each ("1" white,
// "2" yellow), each table's chat log, the ranking by nick in memory and the lowest client version
// it accepts, and relays between the two seats of a table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class ServerDiGioco
{
    class Cliente
    {
        public StreamWriter scrittore;
        public string nick = string.Empty;
        public Tavolo tavolo;
        public int posto;
    }

    class Tavolo
    {
        public string numero;
        public int tipoGioco;
        public Cliente[] posti = new Cliente[2];
        public List<string> chat = new List<string>();
    }

    readonly object _lock = new object();
    readonly List<Tavolo> _tavoli = new List<Tavolo>();
    readonly Dictionary<string, int> _classifica = new Dictionary<string, int>();
    readonly int _versioneMinima;
    readonly TcpListener _ascolto;

    public ServerDiGioco(int porta, int versioneMinima)
    {
        _versioneMinima = versioneMinima;
        _ascolto = new TcpListener(IPAddress.Loopback, porta);
        // Tables 1 and 2 are five-pin (0), 3 and 4 Goriziana (1).
        for (int i = 1; i <= 4; i++)
            _tavoli.Add(new Tavolo { numero = i.ToString(), tipoGioco = i <= 2 ? 0 : 1 });
    }

    public int Porta { get { return ((IPEndPoint)_ascolto.LocalEndpoint).Port; } }

    public void Avvia()
    {
        _ascolto.Start();
        new Thread(Accetta) { IsBackground = true }.Start();
    }

    public void Ferma()
    {
        _ascolto.Stop();
    }

    public static void Main(string[] args)
    {
        var server = new ServerDiGioco(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 1);
        server.Avvia();
        Console.WriteLine("Stand-in game server (not the real one) on 127.0.0.1:" + server.Porta + ", lowest client version " + server._versioneMinima);
        Thread.Sleep(Timeout.Infinite);
    }

    void Accetta()
    {
        while (true)
        {
            TcpClient tcp;
            try
            {
                tcp = _ascolto.AcceptTcpClient();
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                // Stopped, also before this thread first got to accept.
                return;
            }
            new Thread(() => Servi(tcp)) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// One thread a client. A dropped connection counts as leaving the table.
    /// </summary>
    void Servi(TcpClient tcp)
    {
        var c = new Cliente { scrittore = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" } };
        var lettore = new StreamReader(tcp.GetStream());
        try
        {
            string riga;
            while ((riga = lettore.ReadLine()) != null)
                lock (_lock)
                    Gestisci(c, riga, riga.Split('\t'));
        }
        catch (IOException)
        {
        }
        lock (_lock)
            Lascia(c, true);
        tcp.Close();
    }

    void Gestisci(Cliente c, string riga, string[] m)
    {
        switch (m[0])
        {
            case "HELLO":
                c.nick = m[1];
                Invia(c, int.Parse(m[2]) < _versioneMinima ? "VERSIONE_VECCHIA" : Elenco());
                break;
            case "SIEDI":
                Siedi(c, m[1], m[2] == "1" ? 0 : 1);
                break;
            case "ESCI":
                Lascia(c, m[1] == "1");
                break;
            case "CHAT":
                if (c.tavolo == null)
                    break;
                string messaggio = c.nick + ": " + m[1];
                c.tavolo.chat.Add(messaggio);
                foreach (Cliente seduto in c.tavolo.posti.Where(p => p != null))
                    Invia(seduto, "CHAT\t" + messaggio);
                break;
            case "CHATLOG":
                Invia(c, string.Join("\t", new[] { "CHATLOG" }.Concat(c.tavolo == null ? new List<string>() : c.tavolo.chat)));
                break;
            case "RANKING":
                // A win is worth 2, a win finished against the CPU 1, a loss or a draw 0.
                int punti = m[1] == "1" ? (m[2] == "1" ? 1 : 2) : 0;
                int attuali;
                _classifica.TryGetValue(c.nick, out attuali);
                _classifica[c.nick] = attuali + punti;
                break;
            case "CLASSIFICA":
                var primi = _classifica.OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key, StringComparer.Ordinal).Take(10);
                Invia(c, string.Join("\t", new[] { "CLASSIFICA" }.Concat(primi.SelectMany(kv => new[] { kv.Key, kv.Value.ToString() }))));
                break;
            case "TIRO":
            case "PALLA_IN_MANO":
            case "NUOVA_PARTITA":
                Cliente altro = c.tavolo == null ? null : c.tavolo.posti[1 - c.posto];
                if (altro != null)
                    Invia(altro, riga);
                break;
        }
    }

    string Elenco()
    {
        return string.Join("\t", new[] { "TAVOLI" }.Concat(_tavoli.SelectMany(t => new[] { t.numero, t.tipoGioco.ToString(), Nome(t, 0), Nome(t, 1) })));
    }

    static string Nome(Tavolo t, int posto)
    {
        return t.posti[posto] == null ? string.Empty : t.posti[posto].nick;
    }

    /// <summary>
    /// A taken seat or an unknown table answers with the tables again.
    /// </summary>
    void Siedi(Cliente c, string numero, int posto)
    {
        Tavolo t = _tavoli.FirstOrDefault(x => x.numero == numero);
        if (t == null || t.posti[posto] != null)
        {
            Invia(c, Elenco());
            return;
        }
        Lascia(c, true);
        t.posti[posto] = c;
        c.tavolo = t;
        c.posto = posto;
        Invia(c, string.Join("\t", "SEDUTO", t.numero, (posto + 1).ToString(), t.tipoGioco.ToString(), Nome(t, 0), Nome(t, 1)));
        if (t.posti[1 - posto] != null)
            Invia(t.posti[1 - posto], "GIOCATORE\t" + (posto + 1) + "\t" + c.nick);
    }

    /// <summary>
    /// Frees the client's seat; with avvisa the other seat is told.
    /// </summary>
    void Lascia(Cliente c, bool avvisa)
    {
        Tavolo t = c.tavolo;
        if (t == null)
            return;
        t.posti[c.posto] = null;
        c.tavolo = null;
        if (avvisa && t.posti[1 - c.posto] != null)
            Invia(t.posti[1 - c.posto], "USCITO\t" + (c.posto + 1));
    }

    static void Invia(Cliente c, string riga)
    {
        try
        {
            c.scrittore.WriteLine(riga);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
    }
}
