/*
 * Plays online matches between Anna, the client in this process, and Bruno, a raw socket that
 * writes tab-separated protocol lines to the same ServerDiGioco and reads the ones sent to him.
 * Attendi keeps running frames while it waits on the client's state, whereas Ricevi blocks on
 * Bruno's socket. Seat 1 is white and seat 2 yellow. Partita seats both players at table 1, and
 * most tests then send Bruno's TIRO, CHAT or leaving lines and check the client's board, scores
 * and the lines it sends back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GameStates;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One client in the test process against the server stand-in on a free loopback port; the other
/// seat is a plain socket speaking the protocol.
/// </summary>
public class OnlineTests : ScenaTest
{
    private readonly ServerDiGioco server;
    /// <summary>
    /// Bruno's socket; lettore and scrittore stay null until Invia first connects it.
    /// </summary>
    private readonly TcpClient altro = new TcpClient();
    private StreamReader lettore;
    private StreamWriter scrittore;

    public OnlineTests()
    {
        // Port 0 lets the system choose a free port, read back through Porta. The second argument
        // is the version the server requires, since a server made with 2 asks this client to
        // update.
        server = new ServerDiGioco(0, 1);
        server.Avvia();
        OnlineGame.GameInstance.port = server.Porta;
        // Anna's nickname is typed before anyone joins, so it is her name that shows in seats,
        // chat and ranking.
        Comando("type _nickName Anna");
    }

    public override void Dispose()
    {
        altro.Close();
        server.Ferma();
        base.Dispose();
    }

    private void Invia(params string[] campi)
    {
        // Bruno connects on his first line, so tests that never call Invia have no second
        // connection.
        if (scrittore == null)
        {
            altro.Connect("127.0.0.1", server.Porta);
            lettore = new StreamReader(altro.GetStream());
            // AutoFlush sends each line at once, and NewLine fixes the line end to a bare "\n"
            // whatever the platform.
            scrittore = new StreamWriter(altro.GetStream()) { AutoFlush = true, NewLine = "\n" };
        }
        // Fields are joined with tabs, so Invia("SIEDI", "1", "2") sends SIEDI, tab, 1, tab, 2 as
        // one line.
        scrittore.WriteLine(string.Join("\t", campi));
    }

    /// <summary>
    /// The next line for the plain socket that starts with the given message.
    /// </summary>
    private string Ricevi(string messaggio)
    {
        // A read that waits longer than five seconds throws, so a message that never comes fails
        // the test instead of hanging it.
        altro.ReceiveTimeout = 5000;
        string riga;
        // Lines that start with anything else are read and dropped, so an earlier message cannot
        // answer a later wait.
        while (!(riga = lettore.ReadLine()).StartsWith(messaggio))
        {
        }
        return riga;
    }

    /// <summary>
    /// Runs frames until the condition holds, for five seconds at most.
    /// </summary>
    private void Attendi(Func<bool> condizione)
    {
        // The sleep gives the server and the sockets real time between frames. The Assert after
        // the loop reports a condition that is still false after 1000 rounds.
        for (int i = 0; i < 1000 && !condizione(); i++)
        {
            PlayerLoop.Frame();
            Thread.Sleep(5);
        }
        Assert.True(condizione());
    }

    /// <summary>
    /// Anna sits in the given seat of table 1 and Bruno, the plain socket, in the other.
    /// </summary>
    private void Partita(string postoAnna)
    {
        Comando("click btnGiocaOnline");
        // The seat button for table 1 appears only once the table list has come back.
        Attendi(() => GameObject.Find("siedi1_" + postoAnna) != null);
        Comando("click siedi1_" + postoAnna);
        Attendi(() => gc._isOnlineGame);
        // Bruno joins only after Anna is online, so his seat is the one that completes the table.
        Invia("HELLO", "Bruno", "1");
        Invia("SIEDI", "1", postoAnna == "1" ? "2" : "1");
        // Waiting for SEDUTO keeps Bruno's later lines after his sitting.
        Ricevi("SEDUTO");
        Attendi(() => gc.onlineGameStarted());
    }

    [Fact]
    public void TablesAreListedWithAButtonForEachFreeSeat()
    {
        // Bruno takes seat 1 of table 3 before Anna asks for the list, so that seat gets no button
        // while seat 2 keeps one.
        Invia("HELLO", "Bruno", "1");
        Invia("SIEDI", "3", "1");
        Ricevi("SEDUTO");
        Comando("click btnGiocaOnline");
        // Four rows, one for each table; the third is table 3, showing the seated name and libero
        // for the free seat.
        Attendi(() => gc.scrollView.content.childCount == 4);
        Assert.Equal("Tavolo 3 - Goriziana: Bruno / libero", gc.scrollView.content.GetChild(2).GetComponent<Text>().text);
        Assert.Null(GameObject.Find("siedi3_1"));
        Assert.NotNull(GameObject.Find("siedi3_2"));
        Assert.NotNull(GameObject.Find("siedi1_1"));
    }

    [Fact]
    public void FirstPlayerPractisesWhileWaitingAndTheSecondStartsTheMatchWithWhite()
    {
        Comando("click btnGiocaOnline");
        Attendi(() => GameObject.Find("siedi1_2") != null);
        Comando("click siedi1_2");
        Attendi(() => gc._isOnlineGame);
        Comando("click btnMenu");
        // Study mode is still allowed from the menu while Anna waits alone at the table.
        Comando("toggle modalitaStudioToggle");
        Assert.IsType<ModalitaStudioState>(gc.currentState);
        // Seat 2 makes Anna the yellow player, and white shows the waiting name until someone
        // sits.
        Assert.Same(gc.PlayerGiallo, gc._onlinePlayer_ME);
        Assert.True(gc._isOnlineWaitingPlayer);
        Assert.Equal("...in attesa...", gc.PlayerBianco.Name);
        Assert.Equal("Anna", gc.PlayerGiallo.Name);

        Invia("HELLO", "Bruno", "1");
        Invia("SIEDI", "1", "1");
        // Table and seat come first, and the line ends with the white name and then the yellow
        // one.
        Assert.Equal("SEDUTO\t1\t1\t0\tBruno\tAnna", Ricevi("SEDUTO"));
        // Bruno's arrival starts the match: his name goes to white and to the table, and with
        // white to strike Anna's client leaves study mode.
        Attendi(() => gc.onlineGameStarted());
        Assert.Equal("Bruno", gc.PlayerBianco.Name);
        Assert.Equal("Bruno", OnlineGame.GameInstance._tavoloScelto.player1Name);
        Assert.Same(gc.PlayerBianco, gc.CurrentPlayer);
        Assert.IsType<WaitingForStrikeState>(gc.currentState);
        Invia("TIRO", "-3", "0.25", "-6", "0", "0", "1", "30", "0", "0");
        Attendi(() => gc.currentState is StrikingState);
        FinoAFineTiro();
        // The replayed shot ends with yellow to play, so the turn has passed to Anna.
        Assert.Same(gc.PlayerGiallo, gc.CurrentPlayer);
    }

    [Fact]
    public void ShotsAreReplayedWithTheReceivedValuesAndSentToTheOtherSeat()
    {
        Partita("2");
        // After TIRO come white's position (−3, 0.25, −6), the direction (0, 0, 1), force 30, then
        // 0.1 and 0. The direction puts the cue behind the ball at z = −6 − 14 = −20.
        Invia("TIRO", "-3", "0.25", "-6", "0", "0", "1", "30", "0.1", "0");
        Attendi(() => gc.currentState is StrikingState);
        Assert.Equal(new Vector3(-3f, 0.25f, -6f), gc.PallaBianca.transform.position);
        Assert.Equal(new Vector3(-3f, 2.3f, -20f), gc.cue.transform.position);
        // Force 30 gives a starting speed of 1 + (13.5 − 1)·0.3 = 1 + 3.75 = 4.75.
        Assert.Equal(1f + (15f * 0.9f - 1f) * 0.3f, gc.PallaBianca.GetComponent<Rigidbody>().velocity.magnitude, 3);
        FinoAFineTiro();
        // Bruno's shot scores 2 for yellow and hands the turn to Anna.
        Assert.Equal(2, gc.PlayerGiallo.Points);
        Assert.Same(gc.PlayerGiallo, gc.CurrentPlayer);

        // Anna's strike button becomes usable only once her client lets her play.
        Attendi(() => gc.strikeButton.GetComponent<Button>().interactable);
        Comando("click strikeButton");
        // Her own shot reaches Bruno as a TIRO whose first field is her ball's x and whose field 7
        // is the force, 85 here.
        string[] tiro = Ricevi("TIRO").Split('\t');
        Assert.Equal(gc.PallaGialla.transform.position.x, float.Parse(tiro[1], System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal("85", tiro[7]);
    }

    [Fact]
    public void TimingOutGivesTheOpponentTwoPointsAndPutsTheBallOnItsSpot()
    {
        Partita("1");
        Comando("click strikeButton");
        // The ball is moved off its spot so that the time-out's respot can be seen.
        gc.PallaBianca.transform.position = new Vector3(4.99f, 0.25f, -4.74f);
        // 3005 frames with no shot run out Anna's turn: she sends PALLA_IN_MANO, yellow scores 2
        // and takes the turn, and white's ball goes back to (0, 0.25, −8.875).
        Comando("frames 3005");
        Assert.Equal("PALLA_IN_MANO", Ricevi("PALLA_IN_MANO"));
        Assert.Equal(2, gc.PlayerGiallo.Points);
        Assert.Same(gc.PlayerGiallo, gc.CurrentPlayer);
        Assert.Equal(new Vector3(0f, 0.25f, -8.875f), gc.PallaBianca.transform.position);
    }

    [Fact]
    public void TheOpponentsTimeOutGivesBallInHandThatIsPlacedAndStruck()
    {
        Partita("2");
        gc.PallaBianca.transform.position = new Vector3(4.99f, 0.25f, -4.74f);
        // Bruno's time-out gives Anna the same 2 points and ball in hand, with the ball respotted.
        Invia("PALLA_IN_MANO");
        Attendi(() => gc.currentState is PallaInManoState);
        Assert.Equal(2, gc.PlayerGiallo.Points);
        Assert.Equal(new Vector3(0f, 0.25f, -8.875f), gc.PallaBianca.transform.position);
        // The first press places the ball and the second strikes, sending TIRO.
        Comando("click strikeButton");
        Comando("click strikeButton");
        Assert.IsType<StrikingState>(gc.currentState);
        Ricevi("TIRO");
    }

    [Fact]
    public void YellowSittingSecondStrikesOnTheFirstPress()
    {
        // Bruno sits first here, so Anna's seat starts the match at once. After his shot she is
        // not in hand, and one press strikes.
        Invia("HELLO", "Bruno", "1");
        Invia("SIEDI", "1", "1");
        Ricevi("SEDUTO");
        Comando("click btnGiocaOnline");
        Attendi(() => GameObject.Find("siedi1_2") != null);
        Comando("click siedi1_2");
        Attendi(() => gc.onlineGameStarted());
        Invia("TIRO", "-3", "0.25", "-6", "0", "0", "1", "30", "0", "0");
        Attendi(() => gc.currentState is StrikingState);
        FinoAFineTiro();
        Attendi(() => gc.strikeButton.GetComponent<Button>().interactable);
        Comando("click strikeButton");
        Assert.IsType<StrikingState>(gc.currentState);
    }

    [Fact]
    public void ChatMessagesReachBothSeats()
    {
        Partita("1");
        Comando("type _messaggioChat ciao");
        // Anna's line goes out as CHAT with her name in front; Bruno's bare text comes back with
        // his name added, and the local log joins the lines with newlines.
        Comando("click btnInviaChat");
        Assert.Equal("CHAT\tAnna: ciao", Ricevi("CHAT"));
        Invia("CHAT", "eccomi");
        Attendi(() => OnlineGame.GameInstance._chatLog.text == "Anna: ciao\nBruno: eccomi");
        // Pressing the online button while seated opens the chat panel.
        Comando("click btnGiocaOnline");
        Assert.True(Visibile(gc.chatPanel));
        // The server keeps the log too: CHATLOG returns both lines, separated by tabs.
        Invia("CHATLOG");
        Assert.Equal("CHATLOG\tAnna: ciao\tBruno: eccomi", Ricevi("CHATLOG"));
    }

    [Fact]
    public void LeavingTellsTheOtherPlayer()
    {
        Partita("1");
        Comando("click exitButton");
        // In an online game the dialog's Si leaves the table, sending USCITO with Anna's seat,
        // rather than quitting.
        Comando("gui Si");
        Assert.Equal("USCITO\t1", Ricevi("USCITO"));
        Assert.False(gc._isOnlineGame);
        Assert.False(Application.quitRequested);
    }

    [Fact]
    public void AnOfflineMatchAfterLeavingATableIsNotRanked()
    {
        Partita("1");
        Invia("RANKING", "1", "0");
        // Waiting for the CLASSIFICA answer puts Bruno's lines through before Anna leaves.
        Invia("CLASSIFICA");
        Ricevi("CLASSIFICA");
        Comando("click exitButton");
        Comando("gui Si");
        // Back offline, Anna places her ball and scores from 59 to the end of the match.
        Comando("click strikeButton");
        gc.PlayerBianco.Points = 59;
        Tira(0.5f, -6f, 0.5f, -3f, -4f, 5f, 0f, 1f);
        Assert.True(gc.gameOver);
        Comando("click btnClassifica");
        Attendi(() => gc.scrollViewTop10.content.childCount > 0);
        // The ranking still holds a single row, so the offline win added nothing to it.
        Assert.Equal(1, gc.scrollViewTop10.content.childCount);
    }

    [Fact]
    public void AMatchFinishedAgainstTheCpuNamesTheCpuAsTheWinner()
    {
        Partita("1");
        gc.PlayerGiallo.Points = 60;
        // Bruno's ESCI leaves yellow, already at 60, to the CPU.
        Invia("ESCI", "1");
        Attendi(() => gc.PlayerGiallo.isCPU);
        Comando("click strikeButton");
        gc.PallaBianca.transform.position = new Vector3(-3f, 0.25f, -6f);
        gc.strikeDirection = Vector3.forward;
        // Anna's shot straight up the table from (−3, 0.25, −6) ends the match in yellow's favour,
        // and yellow's name goes back to the waiting text.
        Comando("click strikeButton");
        Attendi(() => gc.gameOver);
        Assert.Equal("Game Over\nIl vincitore e' CPU", Testo(gc.winnerMessage));
        Assert.Equal("...in attesa...", gc.PlayerGiallo.Name);
    }

    [Fact]
    public void ADroppedOpponentSendsTheGameBackOffline()
    {
        Partita("1");
        // Closing Bruno's socket without a word still takes Anna offline, tells her he left and
        // empties seat 2 on her copy of the table.
        altro.Close();
        Attendi(() => !gc._isOnlineGame);
        Assert.Equal("Bruno ha abbandonato!", Testo(gc.modStudioMessage));
        Assert.Equal("", OnlineGame.GameInstance._tavoloScelto.player2Name);
    }

    /// <summary>
    /// Bruno, white, misses: Anna's two points end the match.
    /// </summary>
    private void FinePartita()
    {
        Partita("2");
        // Those two points take yellow past the sixty-one mark.
        gc.PlayerGiallo.Points = 60;
        Invia("TIRO", "-3", "0.25", "-6", "0", "0", "1", "30", "0", "0");
        Attendi(() => gc.gameOver);
    }

    [Fact]
    public void TheEndOfTheMatchUpdatesTheRankingShownInClassifica()
    {
        FinePartita();
        Comando("click btnClassifica");
        Attendi(() => gc.scrollViewTop10.content.childCount == 1);
        // Anna's win is the only row in the ranking.
        Assert.Equal("1. Anna 2", gc.scrollViewTop10.content.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void WhiteStartingTheNextGameRestartsItOnTheOtherClient()
    {
        FinePartita();
        // White's NUOVA_PARTITA resets yellow's client: its points go to zero and it waits for
        // white's strike.
        Invia("NUOVA_PARTITA");
        Attendi(() => !gc.gameOver);
        Assert.Equal(0, gc.PlayerGiallo.Points);
        Assert.IsType<WaitingForStrikeState>(gc.currentState);
    }

    [Fact]
    public void OnlyWhiteGetsNewGameAndStartingItTellsTheOtherSeat()
    {
        Partita("1");
        gc.PlayerGiallo.Points = 60;
        Comando("click strikeButton");
        gc.PallaBianca.transform.position = new Vector3(-3f, 0.25f, -6f);
        gc.strikeDirection = Vector3.forward;
        Comando("click strikeButton");
        Ricevi("TIRO");
        Attendi(() => gc.gameOver);
        // At game over the strike button stays live for white and starts the next game, sending
        // NUOVA_PARTITA; white then begins with ball in hand.
        Assert.True(gc.strikeButton.GetComponent<Button>().interactable);
        Comando("click strikeButton");
        Assert.Equal("NUOVA_PARTITA", Ricevi("NUOVA_PARTITA"));
        Assert.IsType<PallaInManoState>(gc.currentState);
    }

    [Fact]
    public void SubscriptionAnswersUnpaidAndOnceDoneAsksForTheTablesAgain()
    {
        Comando("click btnGiocaOnline");
        Attendi(() => gc.scrollView.content.childCount == 4);
        // The purchase is declined, so the reason is shown and no subscription is recorded.
        Comando("click btnBuy");
        Assert.Equal("operazione fallita:PaymentDeclined", gc._contributo.text);
        Assert.False(gc._isSubscribed);

        Invia("HELLO", "Bruno", "1");
        Invia("SIEDI", "2", "1");
        Ricevi("SEDUTO");
        // Firing the completion event directly gives the subscription. The client then fetches the
        // tables again, and they now show Bruno in table 2's first seat.
        gc.iapButton.onPurchaseComplete.Invoke(new UnityEngine.Purchasing.Product());
        Attendi(() => gc.scrollView.content.childCount == 4 && GameObject.Find("siedi2_1") == null);
        Assert.Equal("sei abbonato alla versione community!", gc._contributo.text);
    }

    [Fact]
    public void AClientOlderThanTheServerIsToldToUpdate()
    {
        // A server made with 2 turns the client away: the update button appears, the update
        // message shows and no table is listed.
        ServerDiGioco nuovo = new ServerDiGioco(0, 2);
        nuovo.Avvia();
        OnlineGame.GameInstance.port = nuovo.Porta;
        Comando("click btnGiocaOnline");
        Attendi(() => gc.btnAggiorna.activeSelf);
        // Stopped here, since Dispose stops only the server held in the field.
        nuovo.Ferma();
        Assert.Equal("Per giocare online devi aggiornare all'ultima versione.", gc._contributo.text);
        Assert.Equal(0, gc.scrollView.content.childCount);
    }

    [Fact]
    public void UnreachableServerLeavesTheGameOffline()
    {
        server.Ferma();
        // The failure shows while the click is handled, with no frames needed, and the board stays
        // with ball in hand.
        Comando("click btnGiocaOnline");
        Assert.Equal("Server di gioco non raggiungibile, riprova piu' tardi.", gc._contributo.text);
        Assert.IsType<PallaInManoState>(gc.currentState);
    }
}
