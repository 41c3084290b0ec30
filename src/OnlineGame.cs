using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Client of the game server. One line a message, fields separated by tabs; names and chat are
/// sent with tabs and line breaks turned into spaces. It connects when first needed, reads on a
/// thread of its own and hands every message to PoolGameController in Update, on the main thread.
/// </summary>
public class OnlineGame : MonoBehaviour
{
    public const char SEPARATORE = '\t';

    /// <summary>
    /// Where the server is; the start fills these from its command line or environment.
    /// </summary>
    public string host = "127.0.0.1";
    public int port = 9100;
    public int versione = 1;

    public InputField _nickName;
    public InputField _messaggioChat;
    public Text _chatLog;
    public bool completingOnlineGame;
    public Tavolo _tavoloScelto;

    private TcpClient _client;
    private StreamWriter _writer;
    private readonly ConcurrentQueue<string> _ricevuti = new ConcurrentQueue<string>();
    private readonly List<string> _righeChat = new List<string>();

    public static OnlineGame GameInstance
    {
        get;
        private set;
    }

    void Awake()
    {
        GameInstance = this;
    }

    void Start()
    {
        _nickName.text = PoolGameController.GameInstance.loadNick();
    }

    /// <summary>
    /// Asks for the tables, with the nick and the client's version.
    /// </summary>
    public void askTavoli()
    {
        invia("HELLO", _nickName.text, versione.ToString(CultureInfo.InvariantCulture));
    }

    public void siedi(string numero, string posto)
    {
        invia("SIEDI", numero, posto);
    }

    /// <summary>
    /// Frees this client's seat; with toSend the other seat is told.
    /// </summary>
    public void abbandonaTavolo(bool toSend)
    {
        invia("ESCI", toSend ? "1" : "0");
        completingOnlineGame = false;
    }

    public void loadChatLog()
    {
        invia("CHATLOG");
    }

    public void sendChatMessage()
    {
        invia("CHAT", _messaggioChat.text);
        _messaggioChat.text = string.Empty;
    }

    public void sendPallaInMano()
    {
        invia("PALLA_IN_MANO");
    }

    public void sendNuovaPartita()
    {
        invia("NUOVA_PARTITA");
    }

    /// <summary>
    /// This client's shot: where the striker's ball stands, the direction, force and spin.
    /// </summary>
    public void sendTiro(Vector3 posizione)
    {
        PoolGameController gc = PoolGameController.GameInstance;
        invia("TIRO", numero(posizione.x), numero(posizione.y), numero(posizione.z),
            numero(gc.strikeDirection.x), numero(gc.strikeDirection.y), numero(gc.strikeDirection.z),
            numero(gc.forzaScelta), numero(gc.spinX), numero(gc.spinY));
    }

    public void updateRanking(int esito, int parziale)
    {
        invia("RANKING", esito.ToString(CultureInfo.InvariantCulture), parziale.ToString(CultureInfo.InvariantCulture));
    }

    public void askClassifica()
    {
        invia("CLASSIFICA");
    }

    void Update()
    {
        string riga;
        while (_ricevuti.TryDequeue(out riga))
        {
            ricevi(riga.Split(SEPARATORE));
        }
    }

    private void ricevi(string[] campi)
    {
        PoolGameController gc = PoolGameController.GameInstance;
        switch (campi[0])
        {
            case "VERSIONE_VECCHIA":
                gc.downloadLatestVersionMsg();
                break;
            case "TAVOLI":
                mostraTavoli(campi);
                break;
            case "SEDUTO":
                _tavoloScelto = new Tavolo { tipoGioco = int.Parse(campi[3]), player1Name = campi[4], player2Name = campi[5] };
                _righeChat.Clear();
                gc.OnlineGameInAttesa(campi[2], _tavoloScelto);
                break;
            case "GIOCATORE":
                impostaPosto(campi[1], campi[2]);
                gc.onlineRicevutoGiocatore(campi[1], campi[2]);
                break;
            case "USCITO":
                impostaPosto(campi[1], string.Empty);
                gc.giocatoreDisconnesso(campi[1]);
                break;
            case "TIRO":
                GameObject palla = gc.CurrentPlayer == gc.PlayerGiallo ? gc.PallaGialla : gc.PallaBianca;
                palla.transform.position = new Vector3(valore(campi[1]), valore(campi[2]), valore(campi[3]));
                gc.strikeDirection = new Vector3(valore(campi[4]), valore(campi[5]), valore(campi[6]));
                gc.forzaScelta = valore(campi[7]);
                gc.spinX = valore(campi[8]);
                gc.spinY = valore(campi[9]);
                gc._onlineTiroRicevuto = true;
                break;
            case "PALLA_IN_MANO":
                gc.tempoScadutoPallaInMano();
                break;
            case "NUOVA_PARTITA":
                gc.startNewOnlineGame();
                break;
            case "CHAT":
                _righeChat.Add(campi[1]);
                _chatLog.text = string.Join("\n", _righeChat);
                break;
            case "CHATLOG":
                _righeChat.Clear();
                for (int i = 1; i < campi.Length; i++)
                    _righeChat.Add(campi[i]);
                _chatLog.text = string.Join("\n", _righeChat);
                break;
            case "CLASSIFICA":
                mostraClassifica(campi);
                break;
        }
    }

    /// <summary>
    /// Keeps _tavoloScelto in step with the server's seats.
    /// </summary>
    private void impostaPosto(string posto, string nome)
    {
        if (_tavoloScelto == null)
            return;
        if (posto == "1")
            _tavoloScelto.player1Name = nome;
        else
            _tavoloScelto.player2Name = nome;
    }

    /// <summary>
    /// One row a table, cloned from pnlTavolo: number, game and seats, and a button for each free
    /// seat, named after table and seat ("siedi1_2"), that sits there.
    /// </summary>
    private void mostraTavoli(string[] campi)
    {
        PoolGameController gc = PoolGameController.GameInstance;
        svuota(gc.scrollView.content);
        for (int i = 1; i + 3 < campi.Length; i += 4)
        {
            string numero = campi[i];
            GameObject riga = Instantiate(gc.pnlTavolo, gc.scrollView.content);
            riga.SetActive(true);
            riga.GetComponentInChildren<Text>().text = "Tavolo " + numero + " - " +
                (campi[i + 1] == "0" ? "5 birilli" : "Goriziana") + ": " + nomePosto(campi[i + 2]) + " / " + nomePosto(campi[i + 3]);
            Button[] bottoni = riga.GetComponentsInChildren<Button>();
            for (int p = 0; p < 2; p++)
            {
                string posto = (p + 1).ToString(CultureInfo.InvariantCulture);
                bottoni[p].gameObject.name = "siedi" + numero + "_" + posto;
                bottoni[p].onClick.AddListener(() => siedi(numero, posto));
                bottoni[p].gameObject.SetActive(campi[i + 2 + p].Length == 0);
            }
        }
    }

    private static string nomePosto(string nome)
    {
        return nome.Length == 0 ? "libero" : nome;
    }

    /// <summary>
    /// The top 10 as rows cloned from pnlGiocatoreTop10: nick and score.
    /// </summary>
    private void mostraClassifica(string[] campi)
    {
        PoolGameController gc = PoolGameController.GameInstance;
        svuota(gc.scrollViewTop10.content);
        for (int i = 1; i + 1 < campi.Length; i += 2)
        {
            GameObject riga = Instantiate(gc.pnlGiocatoreTop10, gc.scrollViewTop10.content);
            riga.SetActive(true);
            riga.GetComponentInChildren<Text>().text = ((i + 1) / 2) + ". " + campi[i] + " " + campi[i + 1];
        }
    }

    private static void svuota(Transform contenuto)
    {
        while (contenuto.childCount > 0)
            Destroy(contenuto.GetChild(0).gameObject);
    }

    /// <summary>
    /// Sends one message, connecting first if needed. If the server cannot be reached the online
    /// panel says so and the game goes on offline.
    /// </summary>
    private void invia(params string[] campi)
    {
        for (int i = 1; i < campi.Length; i++)
            campi[i] = campi[i].Replace(SEPARATORE, ' ').Replace('\r', ' ').Replace('\n', ' ');
        try
        {
            if (_client == null || !_client.Connected)
                connetti();
            _writer.WriteLine(string.Join(SEPARATORE.ToString(), campi));
        }
        catch (Exception e)
        {
            Debug.Log("Biliardo Log - server non raggiungibile: " + e.Message);
            _client = null;
            PoolGameController.GameInstance._contributo.text = "Server di gioco non raggiungibile, riprova piu' tardi.";
        }
    }

    private void connetti()
    {
        TcpClient client = new TcpClient();
        if (!client.ConnectAsync(host, port).Wait(3000))
            throw new IOException("timeout");
        _client = client;
        _writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
        StreamReader reader = new StreamReader(client.GetStream());
        Thread lettore = new Thread(() =>
        {
            try
            {
                string riga;
                while ((riga = reader.ReadLine()) != null)
                    _ricevuti.Enqueue(riga);
            }
            catch (IOException)
            {
            }
        });
        lettore.IsBackground = true;
        lettore.Start();
    }

    private static string numero(float f)
    {
        return f.ToString("R", CultureInfo.InvariantCulture);
    }

    private static float valore(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
