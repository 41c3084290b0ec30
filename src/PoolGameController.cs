/*
 * Runs a billiards game, five pins or goriziana, from one Unity component that holds the scene
 * references, the settings, the per-shot flags and the two Player objects. Update, FixedUpdate and
 * LateUpdate are forwarded to the IGameObjectState in currentState. init resets balls, pins,
 * camera, cue and flags, then picks the starting state, and button handlers such as Tira swap the
 * state as a turn moves from ball in hand to waiting to striking. Online callbacks rename the
 * players and rerun init, and menu handlers store settings in PlayerPrefs. Start must run init
 * before the first Update, because init assigns GameInstance and currentState.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System.Text;
using Random = UnityEngine.Random;
using UnityEngine.Purchasing;

#pragma warning disable 0168

/// <summary>
/// Public fields are scene objects and widgets that the methods dereference without null checks, so
/// each must be assigned before Start runs. The methods here reach this instance both through this
/// and through the static GameInstance.
/// </summary>
public class PoolGameController : MonoBehaviour
{
    /// <summary>
    /// GORIZIANA activates the four outer white pins in init and ends at 400 points; CINQUE_BIRILLI
    /// uses the red pin and four inner white pins and ends at 61.
    /// </summary>
    public enum TipoDiGioco { CINQUE_BIRILLI, GORIZIANA };

    public IAPButton iapButton;
    public Text txtTimer;
    public GameObject pannelloEffetto;
    public GameObject pannelloLogin;
    public GameObject aimingCursorBig;
    public GameObject aimingBall;
    public GameObject cue;
    /// <summary>
    /// While true, the first Tira press does not shoot: it clears this flag, hides the ball-in-hand
    /// prompt and moves to WaitingForStrikeState.
    /// </summary>
    public bool isPallaInMano = true;
    /// <summary>
    /// The four ghost balls are hidden by every init; nothing in this class shows them again.
    /// </summary>
    public GameObject PallaBianca;
    public GameObject GhostPallaBianca;
    public GameObject GhostPallaBianca2;
    public GameObject GhostPallaGialla;
    public GameObject GhostPallaGialla2;
    public GameObject PallaGialla;
    public GameObject Pallino;
    public GameObject BirilloRosso;
    public GameObject BirilloBianco1;
    public GameObject BirilloBianco2;
    public GameObject BirilloBianco3;
    public GameObject BirilloBianco4;
    public GameObject BirilloBianco5;
    public GameObject BirilloBianco6;
    public GameObject BirilloBianco7;
    public GameObject BirilloBianco8;
    public GameObject scorePlayer1;
    public GameObject scorePlayer2;
    public GameObject mainCamera;
    public GameObject topCamera;
    public GameObject iconizedCamera;
    public GameObject nonIconizedCamera;
    public GameObject scoreBar;
    public GameObject winnerMessage;
    public GameObject aimingCursor;
    public GameObject menuOpzioni;
    public GameObject pallaInManoMessage;
    public GameObject stoPensandoMessage;
    public GameObject modStudioMessage;
    public GameObject onlinePanel;
    public GameObject chatPanel;
    public GameObject classificaPanel;
    public ScrollRect scrollView;
    public GameObject pnlTavolo;
    public ScrollRect scrollViewTop10;
    public GameObject pnlGiocatoreTop10;
    public GameObject btnGiocaOnline;
    public float maxForce;
    public float minForce;
    /// <summary>
    /// Mirrors the max-force slider and the persisted _forzaMassimaSetting; online tables force it
    /// to 0.9 in OnlineGameInAttesa.
    /// </summary>
    public float maxForceSettingPercentage = 0.9f;
    internal float timeLeft = 60.0f;
    public Vector3 strikeDirection;
    /// <summary>
    /// init places the cue this far behind the shooting ball on z before rotating it toward the
    /// target; a ball at z = -2.5 puts the cue at z = -16.5.
    /// </summary>
    public const float MIN_DISTANCE = 14.0f;
    public const float MAX_DISTANCE = 18.0f;

    /// <summary>
    /// The active phase of play; it is set to null and replaced at the end of init, and replaced
    /// again by Tira and by the ball-in-hand timeout.
    /// </summary>
    public IGameObjectState currentState;
    /// <summary>
    /// Holds a reference to PlayerBianco or PlayerGiallo, and NextPlayer swaps it by reference
    /// comparison, so it must point at one of those two objects.
    /// </summary>
    public Player CurrentPlayer;
    public Player PlayerBianco;
    public Player PlayerGiallo;
    public RaycastHit firstHit = new RaycastHit();
    /// <summary>
    /// Per-shot flags that init and tempoScadutoPallaInMano reset to the same start values: fallo
    /// and primoTocco true, the rest false.
    /// </summary>
    public bool puntiValidi, primoTocco, fallo, pallinoToccato, pallinoDaTre, pallinoDaQuattro;
    /// <summary>
    /// One flag per pin, cleared with the shot flags; they are separate from the position tests in
    /// the birillo*abbattuto methods.
    /// </summary>
    public bool birilloRossoGiaAbbattuto, birilloBianco1GiaAbbattuto, birilloBianco2GiaAbbattuto, birilloBianco3GiaAbbattuto, birilloBianco4GiaAbbattuto;
    public bool birilloBianco5GiaAbbattuto, birilloBianco6GiaAbbattuto, birilloBianco7GiaAbbattuto, birilloBianco8GiaAbbattuto;
    public GameObject strikeButton;
    public GameObject btnGuardaVideo;
    public GameObject btnAggiorna;
    public GameObject btnBuy;
    public GameObject exitButton;
    /// <summary>
    /// Checked by apriPannelloEffetto, aiming and Tira so that spin, the spin panel and a new shot
    /// cannot start while a shot is running.
    /// </summary>
    public bool isStriking = false;
    public bool strikeClicked = false;
    public bool startStriking = false;
    /// <summary>
    /// Copied from forzaSlider by Tira and impostaForza; the label shows it as a percentage, so 85
    /// reads "Forza: 85%".
    /// </summary>
    public float forzaScelta = 85f;
    /// <summary>
    /// Set by aiming while the spin cursor is dragged and cleared only by chiudiPannelloEffetto;
    /// while it is true, Tira and apriMenu ignore presses.
    /// </summary>
    public bool isDoingSpinning = false;
    public bool cueCOllision = false;
    public AudioSource colpo;
    public AudioSource hitBall;
    public AudioSource ding;
    /// <summary>
    /// Spin set by aiming from the cursor offset; resettaEffetto and init zero these and the two
    /// opponent values together.
    /// </summary>
    public float spinY = 0f;
    public float spinX = 0f;
    public float spinYavversaria = 0f;
    public float spinXavversaria = 0f;
    public bool gameOver = false;
    /// <summary>
    /// Mirrors the aim-precision slider and _precisioneMiraSetting, with 0.5 when nothing has been
    /// saved.
    /// </summary>
    public float aimingScalingFactor = 0.5f;
    public Toggle lineaDiMiraToggle;
    public Toggle modalitaPraticaToggle;
    public Toggle modalitaStudioToggle;
    public Toggle cinqueBirilliToggle;
    public Toggle gorizianaToggle;
    public Toggle pannoVerdeToggle;
    public Toggle pannoBluToggle;
    public Toggle usa2DToggle;
    public Toggle usa3DToggle;
    public Toggle usaEntrambeToggle;
    /// <summary>
    /// These settings fields hold what saveSettings writes; the toggle and slider handlers update
    /// them, and chiudiMenu persists them only outside online play.
    /// </summary>
    int _lineDiMiraSetting = 1; //di default è attiva
    float _forzaMassimaSetting = 0.9f; //di default è 90%
    float _precisioneMiraSetting = 0.5f; //di default è 0.5
    int _pannoVerdeSetting = 1; //di default è verde
    public bool _primoTiro = true;
    public bool _abilitaLineaDiMira = true;
    /// <summary>
    /// In study mode this stays false until a Tira press fixes the layout, resets the pins and
    /// records the ball positions.
    /// </summary>
    public bool _modStudioBigliePosate = false;
    public Slider forzaMassimaSlider;
    public bool menuAperto = false;
    public bool onlinePanelAperto = false;
    public bool chatPanelAperto = false;
    public Slider forzaSlider;
    public Text forza;
    public Text _contributo;
    public Material pannoVerde;
    public Material pannoVerdeSponde;
    public Material pannoBlu;
    public Material pannoBluSponde;
    public Slider sliderPrecisioneMira;

    public GameObject _targetModalitaStudio;

    /// <summary>
    /// Filled by Tira at the moment study-mode balls are fixed in place.
    /// </summary>
    public Vector3 _previousPositionPallaBianca;
    public Vector3 _previousPositionPallaGialla;
    public Vector3 _previousPositionPallino;

    /// <summary>
    /// True from joining a table until leaving it; while true, game type, practice mode and max
    /// force cannot be changed from the menu handlers.
    /// </summary>
    public bool _isOnlineGame = false;
    /// <summary>
    /// True while one seat at the online table is empty; onlineGameStarted needs it false.
    /// </summary>
    public bool _isOnlineWaitingPlayer = false;
    /// <summary>
    /// References whichever of PlayerBianco or PlayerGiallo is this device's seat, and is compared
    /// by reference throughout.
    /// </summary>
    public Player _onlinePlayer_ME;
    public bool _onlineTiroRicevuto = false;

    /// <summary>
    /// Light-grey texture, one pixel high and as wide as the dialog, built in Start and used as the
    /// background of the quit dialog.
    /// </summary>
    private Texture2D _texture;
    /// <summary>
    /// A 600 by 450 rectangle centred on the screen size read when the component is constructed; on
    /// 1920 by 1080 its corner is at 660, 315.
    /// </summary>
    private Rect windowRect = new Rect(Screen.width / 2 - 300, Screen.height / 2 - 225, 600, 450);
    /// <summary>
    /// Set by onExit and cleared by either dialog button; while true, OnGUI draws the quit or leave
    /// dialog.
    /// </summary>
    private bool showMessageBox = false;
    public TipoDiGioco _tipoDiGioco = TipoDiGioco.CINQUE_BIRILLI;
    public bool _tiroIndiretto = false;
    /// <summary>
    /// Int settings for practice, study mode and game type, stored as 1 for on and 0 for off.
    /// </summary>
    int _unoVs1Setting = 0;//di default è CPU
    int _modStudioSetting = 0;//di default non è attivo
    int _gorizianaSetting = 0;//di default non è attivo
    public bool _isSubscribed;
    internal bool riposizionaBirilli;
    public bool pannelloEffettoAperto;
    public bool pannelloLoginAperto;
    public bool partitaOnlineInCorso;
    private bool classificaAperta;
    /// <summary>
    /// Cleared during loadSettings, because assigning isOn or value from code raises the widget
    /// change events; the handlers that check it then return instead of saving or restarting.
    /// </summary>
    private bool triggerEvents = true;
    internal Vector3 bottom = new Vector3(0f, -5f, 0f);

    /// <summary>
    /// Window body for the dialog drawn by OnGUI. "Si" either leaves the online table and falls
    /// back to an offline game, or quits; "No" only closes the dialog.
    /// </summary>
    private void DialogWindow(int windowID)
    {
        GUIStyle stile = new GUIStyle(GUI.skin.box);
        stile.normal.textColor = Color.white;
        stile.fontSize = 40;

        float startY = 40.0f;
        if (!_isOnlineGame)
        {
            GUI.Label(new Rect(5, startY * 2, windowRect.width, 50), "Sicuro di voler uscire?", stile);
        }
        else
        {
            GUI.Label(new Rect(5, startY * 2, windowRect.width, 50), "Sicuro di voler abbandonare?", stile);
        }
        stile.fontSize = 50;

        if (GUI.Button(new Rect(5, startY * 5, windowRect.width - 10, startY + startY), "Si", stile))
        {
            if (_isOnlineGame)
            {
                // Passes toSend: true, while the disconnect path in giocatoreDisconnesso passes
                // false.
                OnlineGame.GameInstance.abbandonaTavolo(toSend: true);
                // _isOnlineGame is cleared before init so later handlers treat the game as
                // offline; init(false) builds new Player objects, dropping the online names.
                _isOnlineGame = false;
                isPallaInMano = false;
                init(isOnlineGame:false);
                modStudioMessage.GetComponentInChildren<Text>().text = "hai abbandonato il gioco online!";
                txtTimer.text = string.Empty;
                modStudioMessage.GetComponent<Canvas>().enabled = true;
                showMessageBox = false;
                // With gameOver set and the button relabelled, the next Tira press takes its
                // restart branch instead of shooting.
                gameOver = true;
                strikeButton.GetComponentsInChildren<Text>()[0].text = "New game";
                strikeButton.GetComponent<Button>().interactable = true;
                GameInstance.forzaSlider.interactable = true;
            }
            else
            {
                // Ends the application; in the Unity editor this call has no effect.
                Application.Quit();
                showMessageBox = false;
            }
        }
        if (GUI.Button(new Rect(5, startY * 8, windowRect.width - 10, startY + startY), "No", stile))
        {
            showMessageBox = false;
        }
    }

    public void chiudiPannelloEffetto()
    {
        // Clearing isDoingSpinning here is what lets Tira and apriMenu accept presses again after
        // a spin drag.
        isDoingSpinning = false;
        pannelloEffettoAperto = false;
        pannelloEffetto.SetActive(false);
        GL.Clear(true, true, Color.black);//pulisce la scena 3D
    }

    public void apriPannelloEffetto()
    {
        // The spin panel stays closed while a shot is running, so spin cannot change mid-shot.
        if (isStriking)
        {
            return;
        }
        pannelloEffettoAperto = true;
        pannelloEffetto.SetActive(true);
    }

    public void chiudiPannelloLogin()
    {
        // Restores the study-mode message that apriPannelloLogin hid when the panel opened.
        if (modalitaStudioToggle.isOn)
        {
            modStudioMessage.GetComponent<Canvas>().enabled = true;
        }
        pannelloLoginAperto = false;
        pannelloLogin.SetActive(false);
        GL.Clear(true, true, Color.black);//pulisce la scena 3D
    }

    /// <summary>
    /// During an online game this opens the chat, the same as the online branch of apriOnlinePanel;
    /// otherwise it shows the login panel and hides the study message under it.
    /// </summary>
    public void apriPannelloLogin()
    {
        if (_isOnlineGame)
        {
            chatPanelAperto = true;
            chatPanel.GetComponent<Canvas>().enabled = true;
            chatPanel.GetComponent<CanvasScaler>().referencePixelsPerUnit = 99;
            OnlineGame.GameInstance.loadChatLog();
        }
        else
        {
            modStudioMessage.GetComponent<Canvas>().enabled = false;
            pannelloLoginAperto = true;
            pannelloLogin.SetActive(true);
        }
    }

    /// <summary>
    /// Fills a width × height array with one colour and uploads it with Apply; Start asks for 600 ×
    /// 1, so 600 pixels.
    /// </summary>
    static Texture2D MakeTex(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; i++)
            pix[i] = col;

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }


    /// <summary>
    /// Unity can call this several times per frame; while showMessageBox is true it draws the modal
    /// window with id 0 and the DialogWindow callback.
    /// </summary>
    void OnGUI()
    {
        if (showMessageBox)
        {
            GUIStyle stile = new GUIStyle(GUI.skin.box);
            stile.normal.textColor = Color.white;
            stile.fontSize = 30;

            stile.normal.background = _texture;

            GUI.Window(0, windowRect, DialogWindow, "Chiudi il gioco", stile);
            return;
        }
        
    }

    /// <summary>
    /// posto "1" is the white seat and any other value is the yellow one. Before the match starts
    /// the table is left; during the match the result depends on who left and on the score.
    /// </summary>
    internal void giocatoreDisconnesso(string posto) {
        string nomeGiocatoreUscito = string.Empty;
        if (posto == "1") { 
            nomeGiocatoreUscito = PlayerBianco.Name;
            PlayerBianco.Name = "...in attesa...";
        } else {
            nomeGiocatoreUscito = PlayerGiallo.Name;
            PlayerGiallo.Name = "...in attesa...";
        }

        // The seat emptied while still waiting, so there is no match to keep and the local side
        // leaves without sending.
        if (!onlineGameStarted()) { 
            _isOnlineGame = false;
            _isOnlineWaitingPlayer = false;
            OnlineGame.GameInstance.abbandonaTavolo(toSend: false);
        } else {
            //uno dei due giocatori esce
            if (posto == "1" && PlayerBianco == _onlinePlayer_ME)
                return;
            else if (posto == "2" && PlayerGiallo == _onlinePlayer_ME)
                return;
            else if ( ((_tipoDiGioco == TipoDiGioco.CINQUE_BIRILLI && (PlayerBianco.Points > 30 || PlayerGiallo.Points > 30)) || 
                       (_tipoDiGioco == TipoDiGioco.GORIZIANA && (PlayerBianco.Points > 100 || PlayerGiallo.Points > 100)) 
                     )) {
                // il giocatore che rimane resta in attesa ...
                OnlineGame.GameInstance.completingOnlineGame = true;
                // Past the threshold, say white ahead 35 to 20 in five pins, the player who stays
                // finishes against the CPU in the empty seat, and EndMatch later reports the
                // result with parziale 1.
                if (posto == "1" && PlayerGiallo == _onlinePlayer_ME) {
                    PlayerBianco.Name = "CPU";
                    PlayerBianco.isCPU = true;
                }
                if (posto == "2" && PlayerBianco == _onlinePlayer_ME) {
                    PlayerGiallo.Name = "CPU";
                    PlayerGiallo.isCPU = true;
                }
            } else {
                // Below the threshold the match is dropped and an offline game starts; init(false)
                // creates new players named "Player 1" and CPU or "Player 2".
                OnlineGame.GameInstance.abbandonaTavolo(toSend: false);
                _isOnlineGame = false;
                init(false);
            }
        }

        // Shown on every path except the two early returns where the seat that left is this
        // device's own.
        modStudioMessage.GetComponentInChildren<Text>().text = nomeGiocatoreUscito + " ha abbandonato!";
        modStudioMessage.GetComponent<Canvas>().enabled = true;
        // Controls are re-enabled whatever turn it was, so this device can act in the new
        // situation.
        GameInstance.strikeButton.GetComponent<Button>().interactable = true;
        GameInstance.forzaSlider.interactable = true;
    }


    /// <summary>
    /// Builds a standard bottom banner with Google Mobile Ads and loads it; init calls this, so
    /// each new game makes a banner request.
    /// </summary>
    private void RequestBanner()
    {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        BannerView bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();

        bannerView.LoadAd(request);
    }


    /// <summary>
    /// Assigned in init, not at load, so it is null until Start's first init.
    /// </summary>
    public static PoolGameController GameInstance
    {
        get;
        private set;
    }


    /// <summary>
    /// Offline, new players are created; online, the existing ones keep their names and only lose
    /// the CPU flag. Then scores, button listeners, flags, pins, balls, camera and cue are reset,
    /// and the starting state is chosen last.
    /// </summary>
    private void init(bool isOnlineGame = false)
    {
        GhostPallaBianca.SetActive(false);
        GhostPallaBianca2.SetActive(false);
        GhostPallaGialla.SetActive(false);
        GhostPallaGialla2.SetActive(false);
        stoPensandoMessage.GetComponent<Canvas>().enabled = false;
        modStudioMessage.GetComponent<Canvas>().enabled = false;
        strikeDirection = Vector3.forward;
        if (!isOnlineGame)
        {
            string nomeGiocatoreGiallo = "CPU";

            PlayerBianco = new Player("Player 1");
            PlayerBianco.isCPU = false;//di default non è CPU!

            // The practice toggle means two people on one device, so the yellow player is a human
            // "Player 2" instead of the CPU.
            if (modalitaPraticaToggle.isOn) { nomeGiocatoreGiallo = "Player 2"; }

            PlayerGiallo = new Player(nomeGiocatoreGiallo);
            PlayerGiallo.isCPU = !modalitaPraticaToggle.isOn;
        }
        else
        {
            PlayerBianco.isCPU = false;
            PlayerGiallo.isCPU = false;
        }

        chatPanelAperto = false;
        chatPanel.GetComponent<Canvas>().enabled = false;

        PlayerBianco.Points = 0;
        PlayerGiallo.Points = 0;
        CurrentPlayer = PlayerBianco;

        Button task = strikeButton.GetComponent<Button>();
        // Listeners are removed first because init runs many times; without this each call would
        // add another Tira and a single press would shoot several times.
        task.onClick.RemoveAllListeners();
        task.onClick.AddListener(() => Tira());
        strikeButton.GetComponentsInChildren<Text>()[0].text = "Strike!";

        Button exitBtn = exitButton.GetComponent<Button>();
        exitBtn.onClick.RemoveAllListeners();
        exitBtn.onClick.AddListener(() => onExit());

        resettaEffetto();

        // From here GameInstance points at this controller, which Start relies on right after init
        // returns.
        GameInstance = this;
        winnerMessage.GetComponent<Canvas>().enabled = false;
        menuOpzioni.GetComponent<Canvas>().enabled = false;
        onlinePanel.GetComponent<Canvas>().enabled = false;
        classificaPanel.GetComponent<Canvas>().enabled = false;
        puntiValidi = false;
        primoTocco = true;
        fallo = true;
        pallinoToccato = false;
        pallinoDaTre = false;
        pallinoDaQuattro = false;
        birilloBianco1GiaAbbattuto = false;
        birilloBianco2GiaAbbattuto = false;
        birilloBianco3GiaAbbattuto = false;
        birilloBianco4GiaAbbattuto = false;
        birilloBianco5GiaAbbattuto = false;
        birilloBianco6GiaAbbattuto = false;
        birilloBianco7GiaAbbattuto = false;
        birilloBianco8GiaAbbattuto = false;
        birilloRossoGiaAbbattuto = false;
        isStriking = false;
        strikeClicked = false;
        startStriking = false;
        isDoingSpinning = false;
        spinY = 0f;
        spinX = 0f;
        spinYavversaria = 0f;
        spinXavversaria = 0f;
        firstHit = new RaycastHit();
        _tiroIndiretto = false;
        gameOver = false;
        _primoTiro = true;
        // Unity caps angular velocity at 7 radians per second by default; the high limit keeps
        // spin applied to the two balls from being clipped.
        PallaBianca.GetComponent<Rigidbody>().maxAngularVelocity = 9999f;
        PallaGialla.GetComponent<Rigidbody>().maxAngularVelocity = 9999f;
        PallaBianca.GetComponent<Rigidbody>().velocity = Vector3.zero;
        PallaGialla.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Pallino.GetComponent<Rigidbody>().velocity = Vector3.zero;
        PallaBianca.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        PallaGialla.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        Pallino.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        PallaBianca.GetComponent<LineRenderer>().enabled = false;
        PallaGialla.GetComponent<LineRenderer>().enabled = false;
        this.BirilloRosso.SetActive(true);
        this.BirilloBianco1.SetActive(true);
        this.BirilloBianco2.SetActive(true);
        this.BirilloBianco3.SetActive(true);
        this.BirilloBianco4.SetActive(true);
        // Goriziana adds four outer pins at distance 1; in five pins they are deactivated, so
        // their knocked-down tests return false.
        if (_tipoDiGioco == TipoDiGioco.GORIZIANA)
        {
            this.BirilloBianco5.SetActive(true);
            this.BirilloBianco6.SetActive(true);
            this.BirilloBianco7.SetActive(true);
            this.BirilloBianco8.SetActive(true);
        }
        else
        {
            this.BirilloBianco5.SetActive(false);
            this.BirilloBianco6.SetActive(false);
            this.BirilloBianco7.SetActive(false);
            this.BirilloBianco8.SetActive(false);
        }
        // Pin spots: red at the origin, inner whites 0.5 away on x and z, outer whites 1 away. The
        // birillo*abbattuto methods and Tira's study branch repeat these coordinates, so they must
        // change together.
        this.BirilloRosso.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 0);
        this.BirilloBianco1.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 0.5f);
        this.BirilloBianco2.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, -0.5f);
        this.BirilloBianco3.GetComponent<Rigidbody>().position = new Vector3(0.5f, 0.0f, 0);
        this.BirilloBianco4.GetComponent<Rigidbody>().position = new Vector3(-0.5f, 0.0f, 0);
        this.BirilloBianco5.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 1);
        this.BirilloBianco6.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, -1);
        this.BirilloBianco7.GetComponent<Rigidbody>().position = new Vector3(1, 0.0f, 0);
        this.BirilloBianco8.GetComponent<Rigidbody>().position = new Vector3(-1, 0.0f, 0);
        this.BirilloRosso.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco1.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco2.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco3.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco4.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco5.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco6.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco7.GetComponent<Rigidbody>().rotation = Quaternion.identity;
        this.BirilloBianco8.GetComponent<Rigidbody>().rotation = Quaternion.identity;

        Vector3 newPosCamera;
        Vector3 newPosCue;
        Pallino.transform.position = new Vector3(0, 0.25f, 5);

        mainCamera.transform.rotation = new Quaternion(0.1f, 0, 0, 0.5f);
        if (CurrentPlayer == PlayerGiallo)
        {
            Vector3 srcPosPlayer = new Vector3(-2.5f, 0.25f, -2.5f);
            PallaGialla.transform.position = srcPosPlayer;
            Vector3 dstPosPlayer = new Vector3(0f, 0.25f, 8.875f);
            PallaBianca.transform.position = dstPosPlayer;
            newPosCamera = PallaGialla.transform.position;
            newPosCamera.z = (-5.5f) + (this.PallaGialla.transform.position.z);
            newPosCamera.y = 3.605f;
            mainCamera.transform.position = newPosCamera;


            newPosCue = PallaGialla.transform.position;
            newPosCue.z = (-MIN_DISTANCE) + (this.PallaGialla.transform.position.z);
            newPosCue.y = 2.3f;
            this.cue.transform.rotation = new Quaternion(0, -0.35f, -0.4f, 0);
            float angle = 0f;
            Vector3 axis = Vector3.zero;
            Quaternion lookOnLook = Quaternion.identity;

            Quaternion.FromToRotation(this.PallaGialla.transform.position, this.PallaBianca.transform.position).ToAngleAxis(out angle, out axis);
            Vector3 lookRotation = (this.PallaBianca.transform.position - this.PallaGialla.transform.position).normalized;
            lookOnLook = Quaternion.LookRotation(lookRotation);
            lookOnLook.ToAngleAxis(out angle, out axis);

            angle = GetSignedAngle(Quaternion.identity, lookOnLook, Vector3.up);

            strikeDirection = lookOnLook * strikeDirection;
            this.mainCamera.transform.RotateAround(this.PallaGialla.transform.position, Vector3.up, angle);

            this.cue.transform.position = newPosCue;
            this.cue.transform.RotateAround(this.PallaGialla.transform.position, Vector3.up, angle);
        }
        else if (CurrentPlayer == PlayerBianco)
        {
            // The shooter's ball goes to (-2.5, 0.25, -2.5) and the target ball to the far spot at
            // z = 8.875; the camera sits 5.5 behind at height 3.605, which is (-2.5, 3.605, -8.0),
            // and the cue 14 behind at height 2.3.
            Vector3 srcPosPlayer = new Vector3(-2.5f, 0.25f, -2.5f);
            PallaBianca.transform.position = srcPosPlayer;
            Vector3 dstPosPlayer = new Vector3(0, 0.25f, 8.875f);
            PallaGialla.transform.position = dstPosPlayer;
            newPosCamera = PallaBianca.transform.position;
            newPosCamera.z = (-5.5f) + (this.PallaBianca.transform.position.z);
            newPosCamera.y = 3.605f;
            mainCamera.transform.position = newPosCamera;


            newPosCue = PallaBianca.transform.position;
            newPosCue.z = (-MIN_DISTANCE) + (this.PallaBianca.transform.position.z);
            newPosCue.y = 2.3f;
            this.cue.transform.rotation = new Quaternion(0, -0.35f, -0.4f, 0);

            float angle = 0f;
            Vector3 axis = Vector3.zero;
            Quaternion lookOnLook = Quaternion.identity;
            Quaternion.FromToRotation(this.PallaBianca.transform.position, this.PallaGialla.transform.position).ToAngleAxis(out angle, out axis);
            // Direction to the target here is (2.5, 0, 11.375); LookRotation turns it into a yaw,
            // and GetSignedAngle about up gives about +12.4 degrees.
            Vector3 lookRotation = (this.PallaGialla.transform.position - this.PallaBianca.transform.position).normalized;
            lookOnLook = Quaternion.LookRotation(lookRotation);
            lookOnLook.ToAngleAxis(out angle, out axis);

            angle = GetSignedAngle(Quaternion.identity, lookOnLook, Vector3.up);


            // strikeDirection was reset to forward earlier in init, so rotating it here aims it at
            // the target without compounding across repeated inits.
            strikeDirection = lookOnLook * strikeDirection;

            // Camera and cue turn about the shooting ball by the same signed yaw, which keeps both
            // behind the ball on the aim line.
            this.mainCamera.transform.RotateAround(this.PallaBianca.transform.position, Vector3.up, angle);

            this.cue.transform.position = newPosCue;
            this.cue.transform.RotateAround(this.PallaBianca.transform.position, Vector3.up, angle);
        }

        RequestBanner();

        currentState = null;
        if (isOnlineGame) { 
            //partita online
            if (_isOnlineWaitingPlayer) {
                partitaOnlineInCorso = false;
                if (modalitaStudioToggle.isOn) { 
                    currentState = new GameStates.ModalitaStudioState(this);
                } else { 
                    currentState = new GameStates.PallaInManoState(this);
                }
            } else {
                partitaOnlineInCorso = true;
                // Study mode is off for the match, as apriMenu shows it: a study shot would not pass the turn.
                modalitaStudioToggle.isOn = false;
                // Only the seat whose turn it is (white, since CurrentPlayer was just set to
                // PlayerBianco) starts with ball in hand; the other seat waits for the strike.
                if (_onlinePlayer_ME == CurrentPlayer)
                    currentState = new GameStates.PallaInManoState(this);
                else
                    currentState = new GameStates.WaitingForStrikeState(this);
            }
        } else {
            partitaOnlineInCorso = false;
            if (modalitaStudioToggle.isOn) { 
                currentState = new GameStates.ModalitaStudioState(this);
            } else { 
                currentState = new GameStates.PallaInManoState(this);
            }
        }

    }

    /// <summary>
    /// Shows the update prompt and replaces the video and purchase buttons with the update button.
    /// </summary>
    internal void downloadLatestVersionMsg() {
        _contributo.text = "Per giocare online devi aggiornare all'ultima versione.";
        btnAggiorna.SetActive(true);
        btnGuardaVideo.SetActive(false);
        btnBuy.SetActive(false);
    }

    /// <summary>
    /// Opens the application's page in the device's store app.
    /// </summary>
    public void btnVaiAlGoogleStoreClick() {
        Application.OpenURL("market://details?id=tormevio.biliardo5birilli");
    }

    /// <summary>
    /// ToAngleAxis returns an angle from 0 to 360 with an axis that can point either way. A
    /// 30-degree turn to the left comes back as 30 about the down axis, which is 180 degrees from
    /// up, so it is negated to -30. DeltaAngle folds the result into -180..180, so 350 becomes -10.
    /// </summary>
    public static float GetSignedAngle(Quaternion A, Quaternion B, Vector3 axis)
    {
        // Get the relative rotation (how to get from A to B)
        Quaternion relativeRotation = B * Quaternion.Inverse(A);

        // Get the angle from the rotation that is expressed as in angle-axis representation
        float baseAngle;
        Vector3 baseAxis;
        relativeRotation.ToAngleAxis(out baseAngle, out baseAxis);

        // Find the angle between the provided axis and the axis from the rotation
        float angleToAxis = Vector3.Angle(axis, baseAxis);
        if (angleToAxis > 90.0f)
        {
            // If that axis is (even partially) the other way 
            // change the sign of the angle.
            baseAngle = -baseAngle;
        }
        // Normalize the result
        return Mathf.DeltaAngle(0, baseAngle);
    }

    /// <summary>
    /// Called when another player takes the empty seat. It is ignored unless this device is online
    /// and waiting, and when the seat reported is this device's own. Otherwise it names the
    /// newcomer, ends the wait and restarts with init(true), which now starts the match.
    /// </summary>
    public void onlineRicevutoGiocatore(string posto, string nickName)
    {
        //proseguo gioco con novita' giocatore
        if (!_isOnlineGame)
            return;

        if (!_isOnlineWaitingPlayer)
            return;

        if (posto == "1" && PlayerBianco == _onlinePlayer_ME)
            return;

        if (posto == "2" && PlayerGiallo == _onlinePlayer_ME)
            return;

        if (posto == "1") { 
            PlayerBianco.Name = nickName;
        }

        if (posto == "2")
        {
            PlayerGiallo.Name = nickName;
        }

        _isOnlineWaitingPlayer = false;
        // init gives the first turn to white, so a device sitting as yellow drops its ball-in-hand
        // prompt.
        if (PlayerGiallo == _onlinePlayer_ME) {

            pallaInManoMessage.GetComponent<Canvas>().enabled = false;
            isPallaInMano = false;
        }

        ding.Play();

        init(isOnlineGame: true);
        modStudioMessage.GetComponentInChildren<Text>().text = "giocatori connessi, la partita puo' iniziare!";
        modStudioMessage.GetComponent<Canvas>().enabled = true;
    }

    /// <summary>
    /// Called after a table is joined. Max force is fixed at 0.9 for both seats; a seat with an
    /// empty name counts as free; this device's seat and the game type come from the arguments.
    /// init(true) then starts either the waiting practice or the match.
    /// </summary>
    public void OnlineGameInAttesa(string posto, Tavolo tavoloScelto)
    {
        _isOnlineGame = true;
        
        // _isOnlineGame is set one line earlier, so if this assignment raises impostaForzaMassima,
        // the handler returns and the fields are set right below instead.
        forzaMassimaSlider.value = 0.9f;
        maxForceSettingPercentage = forzaMassimaSlider.value;
        _forzaMassimaSetting = forzaMassimaSlider.value;
        
        chiudiOnlinePanel();
        PlayerBianco.Name = tavoloScelto.player1Name;
        PlayerGiallo.Name = tavoloScelto.player2Name;

        // An empty name marks a free seat, and the placeholder name is written only after this
        // test, so the test must come first.
        if (PlayerBianco.Name.Length != 0 && PlayerGiallo.Name.Length != 0)
        { 
            _isOnlineWaitingPlayer = false;
        } else { 
            _isOnlineWaitingPlayer = true;
        }
        if (PlayerBianco.Name.Length == 0)
            PlayerBianco.Name = "...in attesa...";
        if (PlayerGiallo.Name.Length == 0)
            PlayerGiallo.Name = "...in attesa...";


        if (_isOnlineWaitingPlayer) { 
            if (posto == "1")
                _onlinePlayer_ME = PlayerBianco;
            else
                _onlinePlayer_ME = PlayerGiallo;

            // tipoGioco 0 is five pins and any other value is goriziana. The toggle only shows the
            // choice: the setGame handlers return while online, so _tipoDiGioco is assigned
            // directly.
            if (tavoloScelto.tipoGioco == 0) { 
                cinqueBirilliToggle.isOn = true;
                _tipoDiGioco = TipoDiGioco.CINQUE_BIRILLI;
            } else { 
                gorizianaToggle.isOn = true;
                _tipoDiGioco = TipoDiGioco.GORIZIANA;
            }

            init(isOnlineGame: true);

            Debug.Log("Biliardo Log - seduto: " + posto);
            modStudioMessage.GetComponentInChildren<Text>().text = "in attesa che un altro giocatore si connetta... intanto puoi allenarti";
            modStudioMessage.GetComponent<Canvas>().enabled = true;
        }
        else { 
            pallaInManoMessage.GetComponent<Canvas>().enabled = false;
            isPallaInMano = false;

            if (posto == "1")
                _onlinePlayer_ME = PlayerBianco;
            else
                _onlinePlayer_ME = PlayerGiallo;
            
            if (tavoloScelto.tipoGioco == 0) {
                cinqueBirilliToggle.isOn = true;
                _tipoDiGioco = TipoDiGioco.CINQUE_BIRILLI;
            } else {
                gorizianaToggle.isOn = true;
                _tipoDiGioco = TipoDiGioco.GORIZIANA;
            }

            init(isOnlineGame: true);
            modStudioMessage.GetComponentInChildren<Text>().text = "giocatori connessi, la partita puo' iniziare!";
            modStudioMessage.GetComponent<Canvas>().enabled = true;
        }
    }

    /// <summary>
    /// Called when the ball-in-hand time runs out, and the opponent gets 2 points.
    /// </summary>
    public void tempoScadutoPallaInMano() { 


        // The opponent of the player who timed out gets 2 points; for example, with yellow at 59
        // in five pins, a white timeout makes it 61 and the match ends.
        if (CurrentPlayer == PlayerBianco)
        {
            PlayerGiallo.Points += 2;
        }
        if (CurrentPlayer == PlayerGiallo)
        {
            PlayerBianco.Points += 2;
        }

        bool condition5Birilli = _tipoDiGioco == TipoDiGioco.CINQUE_BIRILLI && (PlayerBianco.Points >= puntiVittoria5Birilli || PlayerGiallo.Points >= puntiVittoria5Birilli);
        bool conditionGoriziana = _tipoDiGioco == TipoDiGioco.GORIZIANA && (PlayerBianco.Points >= puntiVittoriaGoriziana || PlayerGiallo.Points >= puntiVittoriaGoriziana);
        if (condition5Birilli || conditionGoriziana) {
            gameOver = true;
            EndMatch();
            return;
        }
        NextPlayer();
        if (condition5Birilli || conditionGoriziana) {
            gameOver = true;
            EndMatch();
            return;
        }
        // Both clients put the timed-out player's ball on its spot: the ball-in-hand state does it
        // on the client to move, which is the only one that creates that state.
        if (CurrentPlayer == _onlinePlayer_ME)
            currentState = new GameStates.PallaInManoState(this);
        else
            acchitoAvversaria();

        // The same per-shot reset as init, done without moving pins or balls.
        puntiValidi = false;
        primoTocco = true;
        fallo = true;
        pallinoToccato = false;
        pallinoDaTre = false;
        pallinoDaQuattro = false;
        _tiroIndiretto = false;
        birilloBianco1GiaAbbattuto = false;
        birilloBianco2GiaAbbattuto = false;
        birilloBianco3GiaAbbattuto = false;
        birilloBianco4GiaAbbattuto = false;
        birilloBianco5GiaAbbattuto = false;
        birilloBianco6GiaAbbattuto = false;
        birilloBianco7GiaAbbattuto = false;
        birilloBianco8GiaAbbattuto = false;
        birilloRossoGiaAbbattuto = false;
    }

    private void Start()
    {

        

        // Running in the background keeps an online match going when the app loses focus, and
        // NeverSleep stops the screen from dimming during play.
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Settings load before init so the practice, study and game-type toggles hold their saved
        // values when init reads them.
        loadSettings();
        pannelloEffetto.SetActive(false);
        pannelloLogin.SetActive(false);
        init(isOnlineGame:false);
        _texture = MakeTex((int)windowRect.width, 1, new Color(0.8f, 0.8f, 0.8f, 1.0f));
        Camera fotocamera3d = mainCamera.GetComponent<Camera>();
        Camera fotocamera2d = topCamera.GetComponent<Camera>();
        // At start-up the 3D main camera is the small inset and the top camera fills the view; the
        // inset is drawn only when the "both" toggle is on.
        iconizedCamera = mainCamera;
        nonIconizedCamera = topCamera;
        iconizedCamera.GetComponent<Camera>().rect = iconizedCameraRect;
        nonIconizedCamera.GetComponent<Camera>().rect = nonIconizedCameraRect;
        iconizedCamera.GetComponent<Camera>().enabled = GameInstance.usaEntrambeToggle.isOn;
        nonIconizedCamera.GetComponent<Camera>().enabled = true;
        // On the listed 4:3 resolutions in either orientation, orthographic cameras are zoomed out
        // by 30 percent; 1280 by 800 gets 10 percent and a score bar moved up 40 units.
        if ((Screen.currentResolution.height == 1024 && Screen.currentResolution.width == 768) ||
            (Screen.currentResolution.height == 768 && Screen.currentResolution.width == 1024) ||
            (Screen.currentResolution.height == 2048 && Screen.currentResolution.width == 1536) ||
            (Screen.currentResolution.height == 1536 && Screen.currentResolution.width == 2048))
        {
            if (fotocamera3d.orthographic)
            {
                fotocamera3d.orthographicSize = fotocamera3d.orthographicSize * 1.3f;
            }
            if (fotocamera2d.orthographic)
            {
                fotocamera2d.orthographicSize = fotocamera2d.orthographicSize * 1.3f;
            }
        }
        if ((Screen.currentResolution.height == 1280 && Screen.currentResolution.width == 800) ||
            (Screen.currentResolution.height == 800 && Screen.currentResolution.width == 1280))
        {
            scoreBar.transform.Translate(0, 40, 0);

            //effetto diminuito perchè esce il tavolo dallo schermo
            if (fotocamera3d.orthographic)
            {
                fotocamera3d.orthographicSize = fotocamera3d.orthographicSize * 1.1f;
            }
            if (fotocamera2d.orthographic)
            {
                fotocamera2d.orthographicSize = fotocamera2d.orthographicSize * 1.1f;
            }
        }
        // Two exact 800 by 480 screen sizes, one per orientation, are switched to a full-screen
        // resolution with 1334 on the long side.
        if (Screen.currentResolution.height == 800)
        {
            if (Screen.currentResolution.width == 480)
            {
                Screen.SetResolution(800, 1334, true);
            }
        }
        if (Screen.currentResolution.height == 480)
        {
            if (Screen.currentResolution.width == 800)
            {
                Screen.SetResolution(1334, 800, true);
            }
        }
        

    }

    /// <summary>
    /// Returns an empty string when no nickname has been saved.
    /// </summary>
    public string loadNick()
    {
        string nickKey = "onlineNick";
        bool check = PlayerPrefs.HasKey(nickKey);
        if (check)
        {
            return PlayerPrefs.GetString(nickKey);
        }
        else
        {
            return string.Empty;
        }
        
    }

    /// <summary>
    /// The "lineaDiMira" key alone decides whether saved values exist. If it is missing, the fields
    /// keep their initial values and the widgets keep their scene state; if it is present, any
    /// other missing key reads as 0.
    /// </summary>
    private void loadSettings()
    {        
        string lineaDiMiraKey = "lineaDiMira";
        string forzaMassimaKey = "forzaMassima";
        string precisioneMiraKey = "precisioneMira";
        string unoVs1Key = "1vs1";
        string pannoVerdeKey = "pannoVerde";
        string modStudioKey = "modStudio";
        string gorizianaKey = "goriziana";

        bool check = PlayerPrefs.HasKey(lineaDiMiraKey);
        triggerEvents = false;
        if (check)
        {
            _lineDiMiraSetting = PlayerPrefs.GetInt(lineaDiMiraKey);
            _forzaMassimaSetting = PlayerPrefs.GetFloat(forzaMassimaKey);
            _precisioneMiraSetting = PlayerPrefs.GetFloat(precisioneMiraKey);
            _unoVs1Setting = PlayerPrefs.GetInt(unoVs1Key);
            _pannoVerdeSetting = PlayerPrefs.GetInt(pannoVerdeKey);
            _modStudioSetting = PlayerPrefs.GetInt(modStudioKey);
            _gorizianaSetting = PlayerPrefs.GetInt(gorizianaKey);


            // Only 1 means on; any other stored int turns the option off.
            _abilitaLineaDiMira = (_lineDiMiraSetting == 1) ? true : false;
            lineaDiMiraToggle.isOn = _abilitaLineaDiMira;

            forzaMassimaSlider.value = _forzaMassimaSetting;
            maxForceSettingPercentage = _forzaMassimaSetting;

            sliderPrecisioneMira.value = _precisioneMiraSetting;
            aimingScalingFactor = sliderPrecisioneMira.value;

            modalitaPraticaToggle.isOn = (_unoVs1Setting == 1) ? true : false;

            // The cloth setters are called directly because they do not check triggerEvents and
            // also set _pannoVerdeSetting.
            if (_pannoVerdeSetting == 1)
            {
                pannoVerdeToggle.isOn = true;
                setPannoVerde();
            }
            else
            {
                pannoBluToggle.isOn = true;
                setPannoBlu();
            }

            modalitaStudioToggle.isOn = (_modStudioSetting == 1) ? true : false;
            
            // Only 1 selects goriziana; any other value sets five pins.
            if (_gorizianaSetting == 1) { 
                gorizianaToggle.isOn = true;
                _tipoDiGioco = TipoDiGioco.GORIZIANA;
            } else { 
                gorizianaToggle.isOn = false;
                _tipoDiGioco = TipoDiGioco.CINQUE_BIRILLI;
            }
            


            
        }
        triggerEvents = true;
        
    }

    /// <summary>
    /// Stores the text of the online nickname field; chiudiOnlinePanel calls this every time the
    /// panel closes.
    /// </summary>
    public void saveNick()
    {
        string nickKey = "onlineNick";
        PlayerPrefs.SetString(nickKey, OnlineGame.GameInstance._nickName.text);
    }

    /// <summary>
    /// Writes all seven settings under the same keys that loadSettings reads, so a key renamed in
    /// one place must be renamed in the other.
    /// </summary>
    private void saveSettings()
    {
        string lineaDiMiraKey = "lineaDiMira";
        string forzaMassimaKey = "forzaMassima";
        string precisioneMiraKey = "precisioneMira";
        string unoVs1Key = "1vs1";
        string pannoVerdeKey = "pannoVerde";
        string modStudioKey = "modStudio";
        string gorizianaKey = "goriziana";

        PlayerPrefs.SetInt(lineaDiMiraKey, _lineDiMiraSetting);
        PlayerPrefs.SetFloat(forzaMassimaKey, _forzaMassimaSetting);
        PlayerPrefs.SetFloat(precisioneMiraKey, _precisioneMiraSetting);
        PlayerPrefs.SetInt(unoVs1Key, _unoVs1Setting);
        PlayerPrefs.SetInt(pannoVerdeKey, _pannoVerdeSetting);
        PlayerPrefs.SetInt(modStudioKey, _modStudioSetting);
        PlayerPrefs.SetInt(gorizianaKey, _gorizianaSetting);
        
    }

    /// <summary>
    /// init wires this to the exit button; it only asks OnGUI to show the confirmation dialog.
    /// </summary>
    void onExit() { 
        showMessageBox = true;
    }

    /// <summary>
    /// After game over it starts an offline game. Otherwise the first press sets startStriking and
    /// a later press sets strikeClicked, while a running shot blocks both.
    /// </summary>
    void TaskOnClick()
    {
        if (gameOver)
        {
            gameOver = false;
            init(isOnlineGame:false);
            return;
        }

        if (isStriking)
        {
            return;
        }

        if (!startStriking)
        {
            startStriking = true;
            strikeButton.GetComponentsInChildren<Text>()[0].text = "Strike!";
        }
        else
        {
            strikeClicked = true;
        }
    }

    /// <summary>
    /// Scores are reset every time; the table is reinitialized only when the previous game has
    /// ended.
    /// </summary>
    public void startNewOnlineGame() {

        PlayerBianco.Points = 0;
        PlayerGiallo.Points = 0;

        if (gameOver)
        {
            gameOver = false;
            init(isOnlineGame: true);
        }
    }

    /// <summary>
    /// Strike-button handler wired by init. After game over it starts the next game; otherwise a
    /// press first leaves ball in hand, then, in study mode, fixes the layout, and only after that
    /// moves to StrikingState.
    /// </summary>
    void Tira() {

        if (isDoingSpinning)
            return;

        if (gameOver)
        {
            if (OnlineGame.GameInstance.completingOnlineGame) {
                OnlineGame.GameInstance.completingOnlineGame = false;
                // The seat string is rebuilt from which Player object is this device's, so
                // OnlineGameInAttesa can put the player back at the same table to wait for a new
                // opponent.
                string posto = "1";
                if (PlayerGiallo == _onlinePlayer_ME)
                    posto = "2";
                OnlineGameInAttesa(posto, OnlineGame.GameInstance._tavoloScelto);
            } else { 
                // Online, the other seat starts the next game too.
                if (onlineGameStarted())
                    OnlineGame.GameInstance.sendNuovaPartita();
                PlayerBianco.Points = 0;
                PlayerGiallo.Points = 0;
                gameOver = false;
                init(isOnlineGame: _isOnlineGame);            
            }
            return;
        }
        // Force and strikeClicked are recorded before the isStriking check, so even a press during
        // a shot updates them.
        forzaScelta = forzaSlider.value;
        strikeClicked = true;
        if (isStriking) {
            return;
        }
        if (isPallaInMano)
        {
            GameInstance.isPallaInMano = false;
            GameInstance.pallaInManoMessage.GetComponent<Canvas>().enabled = false;
            GameInstance.strikeButton.GetComponentsInChildren<Text>()[0].text = "Strike!";
            currentState = new GameStates.WaitingForStrikeState(this);

            return;
        }

        // The first press after arranging the balls in study mode puts the pins back on their
        // spots, takes the layout as placed and waits for the strike.
        if (modalitaStudioToggle.isOn && !_modStudioBigliePosate)
        {
            GameInstance.BirilloRosso.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 0);
            GameInstance.BirilloBianco1.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 0.5f);
            GameInstance.BirilloBianco2.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, -0.5f);
            GameInstance.BirilloBianco3.GetComponent<Rigidbody>().position = new Vector3(0.5f, 0.0f, 0);
            GameInstance.BirilloBianco4.GetComponent<Rigidbody>().position = new Vector3(-0.5f, 0.0f, 0);
            GameInstance.BirilloBianco5.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, 1);
            GameInstance.BirilloBianco6.GetComponent<Rigidbody>().position = new Vector3(0, 0.0f, -1);
            GameInstance.BirilloBianco7.GetComponent<Rigidbody>().position = new Vector3(1, 0.0f, 0);
            GameInstance.BirilloBianco8.GetComponent<Rigidbody>().position = new Vector3(-1, 0.0f, 0);
            GameInstance.BirilloRosso.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco1.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco2.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco3.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco4.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco5.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco6.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco7.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.BirilloBianco8.GetComponent<Rigidbody>().rotation = Quaternion.identity;
            GameInstance.modStudioMessage.GetComponent<Canvas>().enabled = false;
            GameInstance.strikeButton.GetComponentsInChildren<Text>()[0].text = "Strike!";
            GameInstance._modStudioBigliePosate = true;
            // The three ball positions are stored at the moment the layout is fixed.
            this._previousPositionPallaBianca = PallaBianca.transform.position;
            this._previousPositionPallaGialla = PallaGialla.transform.position;
            this._previousPositionPallino = Pallino.transform.position;
            currentState = new GameStates.WaitingForStrikeState(this);
        }
        else
        {
            currentState = new GameStates.StrikingState(this);
        }
    }

    /// <summary>
    /// Win thresholds, reached with &gt;=, so 61 points wins at five pins.
    /// </summary>
    internal int puntiVittoria5Birilli = 61;
    internal int puntiVittoriaGoriziana = 400;
    /// <summary>
    /// Viewport rectangles in 0..1 units: the inset is a 20 percent square near the bottom right,
    /// and the main view is full width above the bottom 20 percent.
    /// </summary>
    internal Rect iconizedCameraRect = new Rect(0.79f, 0.01f, 0.2f, 0.2f);
    internal Rect nonIconizedCameraRect = new Rect(0.0f, 0.2f, 1.0f, 0.8f);



    /// <summary>
    /// A pin counts as down when it is active and its transform is at least minMagnitude (0.01)
    /// from its spot: at z = 0.512 it is 0.012 away and counts as down, while 0.005 away does not.
    /// An inactive pin returns false.
    /// </summary>
    internal bool birilloBianco1abbattuto() {
        if (this.BirilloBianco1.activeInHierarchy == true) { 
            if ((this.BirilloBianco1.transform.position - new Vector3(0, 0.0f, 0.5f)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    internal bool birilloBianco2abbattuto() {
        if (this.BirilloBianco2.activeInHierarchy == true) { 
            if ((this.BirilloBianco2.transform.position - new Vector3(0, 0.0f, -0.5f)).magnitude >= this.minMagnitude) { 
                return true;            
            }
        }
        return false;
    }

    internal bool birilloBianco3abbattuto() {
        if (this.BirilloBianco3.activeInHierarchy == true) { 
            if ((this.BirilloBianco3.transform.position - new Vector3(0.5f, 0.0f, 0)).magnitude >= this.minMagnitude) { 
                return true;            
            }
        }
        return false;
    }

    internal bool birilloBianco4abbattuto() {
        if (this.BirilloBianco4.activeInHierarchy == true) { 
            if ((this.BirilloBianco4.transform.position - new Vector3(-0.5f, 0.0f, 0)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outer pins are active only in goriziana, so in five pins this and the next three tests
    /// return false.
    /// </summary>
    internal bool birilloBianco5abbattuto() {
        if (this.BirilloBianco5.activeInHierarchy == true) { 
            if ((this.BirilloBianco5.transform.position - new Vector3(0, 0.0f, 1)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    internal bool birilloBianco6abbattuto() {
        if (this.BirilloBianco6.activeInHierarchy == true) { 
            if ((this.BirilloBianco6.transform.position - new Vector3(0, 0.0f, -1)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    internal bool birilloBianco7abbattuto() {
        if (this.BirilloBianco7.activeInHierarchy == true) { 
            if ((this.BirilloBianco7.transform.position - new Vector3(1, 0.0f, 0)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    internal bool birilloBianco8abbattuto() {
        if (this.BirilloBianco8.activeInHierarchy == true) { 
            if ((this.BirilloBianco8.transform.position - new Vector3(-1, 0.0f, 0)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The red pin's spot is the origin, so its distance is its position's magnitude.
    /// </summary>
    internal bool birilloRossoabbattuto() {
        if (this.BirilloRosso.activeInHierarchy == true) { 
            if ((this.BirilloRosso.transform.position - new Vector3(0, 0.0f, 0)).magnitude >= this.minMagnitude) { 
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the unsigned angle in degrees. The clamp keeps float rounding in the dot product
    /// from pushing Acos outside -1..1, which would give NaN. A zero vector normalizes to zero, so
    /// the result is then 90.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to)
    {
        return Mathf.Acos(Mathf.Clamp(Vector3.Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
    }

    // Update is called once per frame
    void Update()
    {

        // Escape, which Unity also reports for the Android back button, quits at once without the
        // confirmation dialog.
        if (Input.GetKey("escape"))
        {
            Application.Quit();
        }
        // Per-frame work belongs to the current state, which must not be null here; Start's init
        // sets it before the first frame.
        currentState.Update();

    }

    void FixedUpdate()
    {
        currentState.FixedUpdate();
    }

    void LateUpdate()
    {
        currentState.LateUpdate();
    }


    /// <summary>
    /// Scores the pocketed ball for whoever is taking the current turn.
    /// </summary>
    public void BallPocketed(int ballNumber)
    {
        CurrentPlayer.Collect(ballNumber);
    }

    /// <summary>
    /// Distance in world units that a pin must move from its spot before the birillo*abbattuto
    /// tests report it down.
    /// </summary>
    private float minMagnitude = 0.01f;

    /// <summary>
    /// Changes only the fields; the value is written to PlayerPrefs when chiudiMenu saves.
    /// </summary>
    public void AbilitaLineaDiMira()
    {
        if (!triggerEvents)
            return;

        if (lineaDiMiraToggle.isOn)
        {
            _abilitaLineaDiMira = true;
            _lineDiMiraSetting = 1;
        }
        else
        {
            _abilitaLineaDiMira = false;
            _lineDiMiraSetting = 0;
        }
    }

    /// <summary>
    /// Locked at an online table, waiting or playing. The CPU flag on yellow changes at once,
    /// without restarting the game.
    /// </summary>
    public void AbilitaModalitaPratica()
    {
        if (!triggerEvents)
            return;

        if (_isOnlineGame)
            return;

        if (modalitaPraticaToggle.isOn)
        {
            _unoVs1Setting = 1;
            PlayerGiallo.isCPU = false;
        }
        else
        {
            _unoVs1Setting = 0;
            PlayerGiallo.isCPU = true;
        }
        saveSettings();
    }

    /// <summary>
    /// Ignored online, where OnlineGameInAttesa fixes the value at 0.9 for both seats.
    /// </summary>
    public void impostaForzaMassima()
    {
        if (!triggerEvents)
            return;

        if (_isOnlineGame)
            return;

        maxForceSettingPercentage = forzaMassimaSlider.value;
        _forzaMassimaSetting = forzaMassimaSlider.value;
    }

    /// <summary>
    /// If CurrentPlayer is neither player object, the turn stays as it is.
    /// </summary>
    public void NextPlayer()
    {
        if (CurrentPlayer == PlayerBianco)
            CurrentPlayer = PlayerGiallo;
        else if (CurrentPlayer == PlayerGiallo)
            CurrentPlayer = PlayerBianco;

        MonoBehaviour.print(CurrentPlayer.Name + " will play");
    }

    /// <summary>
    /// The higher score wins, and equal scores leave winner null and show a draw. An online match
    /// also reports the result to the ranking, then the message is shown and the game is marked
    /// over.
    /// </summary>
    public void EndMatch()
    {
        Player winner = null;
        if (PlayerBianco.Points > PlayerGiallo.Points)
        {
            winner = PlayerBianco;
        }
        else if (PlayerBianco.Points < PlayerGiallo.Points)
        {
            winner = PlayerGiallo;
        }

        string message = "Game Over\n";

        if (winner != null)
        {
            message += String.Format("Il vincitore e' {0}", winner.Name);
        }
        else
        {
            message += "Pareggio!";
        }

        if (partitaOnlineInCorso)
        {
            int parziale = 0;
            // parziale 1 marks a match finished against the CPU after the opponent left; the empty
            // seat goes back to the waiting placeholder.
            if (OnlineGame.GameInstance.completingOnlineGame)
            {
                parziale = 1;
                if (PlayerGiallo == _onlinePlayer_ME)
                {
                    PlayerBianco.Name = "...in attesa...";
                }
                if (PlayerBianco == _onlinePlayer_ME)
                {
                    PlayerGiallo.Name = "...in attesa...";
                }
            }

            // In a draw winner is null, so esito is 0 for both seats.
            if (_onlinePlayer_ME == winner)
                OnlineGame.GameInstance.updateRanking(esito: 1, parziale: parziale);
            else
                OnlineGame.GameInstance.updateRanking(esito: 0, parziale: parziale);
        }
        partitaOnlineInCorso = false;

        Text text = winnerMessage.GetComponentInChildren<Text>();

        text.text = message;

        winnerMessage.GetComponent<Canvas>().enabled = true;
        gameOver = true;
        strikeButton.GetComponentsInChildren<Text>()[0].text = "New game";
        
        // Online, only the white seat gets the controls back; its next Tira press restarts the
        // game and tells the other seat.
        if (_isOnlineGame && (_onlinePlayer_ME == PlayerBianco)) { 
            strikeButton.GetComponent<Button>().interactable = true;
            GameInstance.forzaSlider.interactable = true;
        }

    }

    /// <summary>
    /// Online, settings are not saved, so the values forced for the table do not overwrite the
    /// player's own.
    /// </summary>
    public void chiudiMenu()
    {
        if (_isOnlineGame)
        { }
        else
            saveSettings();

        menuAperto = false;
        menuOpzioni.GetComponent<Canvas>().enabled = false;
        GL.Clear(true, true, Color.black);//pulisce la scena 3D
    }

    /// <summary>
    /// True only at an online table where both seats are taken.
    /// </summary>
    public bool onlineGameStarted() {
        return (_isOnlineGame && !_isOnlineWaitingPlayer);
    }

    /// <summary>
    /// Shows the ranking panel and asks the online component for the data to fill it.
    /// </summary>
    public void apriClassifica() {
        classificaAperta = true;
        classificaPanel.GetComponent<Canvas>().enabled = true;
        classificaPanel.GetComponent<CanvasScaler>().referencePixelsPerUnit = 99;
        OnlineGame.GameInstance.askClassifica();
    }

    public void chiudiClassifica() {
        classificaPanel.GetComponent<Canvas>().enabled = false;
    }

    /// <summary>
    /// During an online match every game-changing control is locked and practice and study are
    /// switched off. While waiting for an opponent, only study mode stays available, and offline
    /// everything is unlocked.
    /// </summary>
    public void apriMenu()
    {
        if (isDoingSpinning)
        {
            return;
        }
        if (onlineGameStarted())
        {
            modalitaPraticaToggle.isOn = false;
            modalitaStudioToggle.isOn = false;
            modalitaPraticaToggle.interactable = false;
            modalitaStudioToggle.interactable = false;

            cinqueBirilliToggle.interactable = false;
            gorizianaToggle.interactable = false;
            
            forzaMassimaSlider.interactable = false;
        }
        else if (_isOnlineGame && _isOnlineWaitingPlayer) { 

            cinqueBirilliToggle.interactable = false;
            gorizianaToggle.interactable = false;
            forzaMassimaSlider.interactable = false;
            modalitaPraticaToggle.isOn = false;
            modalitaPraticaToggle.interactable = false;            
            modalitaStudioToggle.interactable = true;
        }
        else
        {
            cinqueBirilliToggle.interactable = true;
            gorizianaToggle.interactable = true;
            forzaMassimaSlider.interactable = true;
            modalitaPraticaToggle.interactable = true;
            modalitaStudioToggle.interactable = true;
        }
        
        menuAperto = true;        
        menuOpzioni.GetComponent<Canvas>().enabled = true;
        menuOpzioni.GetComponent<CanvasScaler>().referencePixelsPerUnit = 99;
    }

    /// <summary>
    /// During an online game the button opens the chat; otherwise it opens the table list and asks
    /// for the tables.
    /// </summary>
    public void apriOnlinePanel()
    {
        if (_isOnlineGame)
        {
            chatPanelAperto = true;
            chatPanel.GetComponent<Canvas>().enabled = true;
            chatPanel.GetComponent<CanvasScaler>().referencePixelsPerUnit = 99;
            OnlineGame.GameInstance.loadChatLog();
        }
        else
        { 
            onlinePanelAperto = true;
            onlinePanel.GetComponent<Canvas>().enabled = true;
            onlinePanel.GetComponent<CanvasScaler>().referencePixelsPerUnit = 99;
            OnlineGame.GameInstance.askTavoli();
        }
    
    }

    /// <summary>
    /// Closing the table list also saves the nickname typed in it.
    /// </summary>
    public void chiudiOnlinePanel()
    {
        onlinePanelAperto = false;
        onlinePanel.GetComponent<Canvas>().enabled = false;
        GL.Clear(true, true, Color.black);//pulisce la scena 3D
        saveNick();
    }
    public void chiudiChatPanel()
    {
        chatPanelAperto = false;
        chatPanel.GetComponent<Canvas>().enabled = false;
        GL.Clear(true, true, Color.black);//pulisce la scena 3D
    }

    public void sendChatMessage()
    {
        OnlineGame.GameInstance.sendChatMessage();
    }

    /// <summary>
    /// Updates the chosen force and its label, so a slider at 70 shows "Forza: 70%".
    /// </summary>
    public void impostaForza()
    {
        forzaScelta = forzaSlider.value;
        forza.text = "Forza: " + forzaScelta + "%";
    }


    /// <summary>
    /// Looks up the table top and the four cushions by object name, so those names must exist in
    /// the scene; it also records 0 for the saved cloth colour.
    /// </summary>
    public void setPannoBlu()
    {
        GameObject.Find("piano").GetComponent<Renderer>().material = pannoBlu;
        GameObject.Find("spondalunga1").GetComponent<Renderer>().material = pannoBluSponde;
        GameObject.Find("spondalunga2").GetComponent<Renderer>().material = pannoBluSponde;
        GameObject.Find("spondacorta1").GetComponent<Renderer>().material = pannoBluSponde;
        GameObject.Find("spondacorta2").GetComponent<Renderer>().material = pannoBluSponde;
        _pannoVerdeSetting = 0;
    }

    /// <summary>
    /// Offline only, and not during loadSettings. It saves the choice and restarts with
    /// init(false), which creates new players and drops the current scores.
    /// </summary>
    public void setGame5Birilli()
    {
        if (_isOnlineGame)
            return;

        if (!triggerEvents)
            return;
        
        _tipoDiGioco = TipoDiGioco.CINQUE_BIRILLI;
        gameOver = false;
        menuAperto = false;
        _gorizianaSetting = 0;
        saveSettings();
        init(false);
    }

    public void setGameGoriziana()
    {
        if (_isOnlineGame)
            return;

        if (!triggerEvents)
            return;

        _tipoDiGioco = TipoDiGioco.GORIZIANA;
        gameOver = false;
        menuAperto = false;
        _gorizianaSetting = 1;
        saveSettings();
        init(false);
    }

    /// <summary>
    /// Same lookups as setPannoBlu with the green materials, recording 1 for the saved colour.
    /// </summary>
    public void setPannoVerde()
    {
        GameObject.Find("piano").GetComponent<Renderer>().material = pannoVerde;
        GameObject.Find("spondalunga1").GetComponent<Renderer>().material = pannoVerdeSponde;
        GameObject.Find("spondalunga2").GetComponent<Renderer>().material = pannoVerdeSponde;
        GameObject.Find("spondacorta1").GetComponent<Renderer>().material = pannoVerdeSponde;
        GameObject.Find("spondacorta2").GetComponent<Renderer>().material = pannoVerdeSponde;
        _pannoVerdeSetting = 1;
    }

    /// <summary>
    /// Updates only the fields; the value is saved when the menu closes.
    /// </summary>
    public void setPrecisioneMira()
    {
        if (!triggerEvents)
            return;

        aimingScalingFactor = sliderPrecisioneMira.value;
        _precisioneMiraSetting = sliderPrecisioneMira.value;
    }

    /// <summary>
    /// Blocked during an online match but allowed while waiting. init(_isOnlineGame) keeps the
    /// online players in that case, and isPallaInMano is cleared so the first Tira press is not
    /// taken as leaving ball in hand.
    /// </summary>
    public void modStudioClick()
    {
        if (onlineGameStarted())
            return;
        
        menuAperto = false;
        menuOpzioni.GetComponent<Canvas>().enabled = false;
        isPallaInMano = false;
        if (modalitaStudioToggle.isOn)
        {
            modStudioMessage.GetComponentInChildren<Text>().text = "Modalita' studio: posiziona le tre biglie a piacere trascinandole sul biliardo e premi il pulsante 'Posa' sotto la barra di forza";
            _modStudioSetting = 1;
            
        }
        else
        {
            _modStudioSetting = 0;
        }
        saveSettings();
        init(_isOnlineGame);
    }

    public void resettaEffetto()
    {
        spinY = 0f;
        spinX = 0f;
        spinYavversaria = 0f;
        spinXavversaria = 0f;
        // Puts the small cursor back at the centre of the spin icon, 75 pixels in from the
        // top-left corner, and the big cursor at its parent's origin.
        aimingCursor.transform.position = new Vector3(75f, Screen.height - 75, 0f);
        aimingCursorBig.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Moves the ball of the player not taking this turn to the spot at the end of its own half:
    /// yellow at z = -3 goes to (0, 0.25, -8.875).
    /// </summary>
    public void acchitoAvversaria()
    {
        if (CurrentPlayer == PlayerBianco)
        {
            if (PallaGialla.transform.position.z >= 0)
            {
                Vector3 dstPosPlayer = new Vector3(0, 0.25f, 8.875f);
                PallaGialla.transform.position = dstPosPlayer;
            }
            else
            {
                Vector3 dstPosPlayer = new Vector3(0, 0.25f, -8.875f);
                PallaGialla.transform.position = dstPosPlayer;
            }
        }
        else
        {
            if (PallaBianca.transform.position.z >= 0)
            {
                Vector3 dstPosPlayer = new Vector3(0, 0.25f, 8.875f);
                PallaBianca.transform.position = dstPosPlayer;
            }
            else
            {
                Vector3 dstPosPlayer = new Vector3(0, 0.25f, -8.875f);
                PallaBianca.transform.position = dstPosPlayer;
            }
        }
    }

    /// <summary>
    /// Records the subscription, hides the support buttons, and reloads the table list if it is
    /// open.
    /// </summary>
    public void abbonamentoEffettuato()
    {
        GameInstance._isSubscribed = true;
        _contributo.text = "sei abbonato alla versione community!";
        btnGuardaVideo.SetActive(false);
        btnBuy.SetActive(false);
        if (onlinePanelAperto)
        {
            OnlineGame.GameInstance.askTavoli();
        }
    }

    /// <summary>
    /// Keeps the subscription off and shows the failure reason from the purchase system.
    /// </summary>
    public void abbonamentoNonRiuscito(Product i, PurchaseFailureReason p)
    {
        GameInstance._isSubscribed = false;
        _contributo.text = "operazione fallita:" + p;
    }

    /// <summary>
    /// Drags further than 230 pixels from the spin ball are ignored. The small icon moves 60 pixels
    /// for a full 230-pixel offset, and spin grows with the square of the offset: 80 pixels to the
    /// right gives posIcon.x of about 95.9 and spinX = -0.1, while 230 pixels gives about -0.83.
    /// </summary>
    public void aiming()
    {
        if (isStriking)
        {
            return;
        }
        isDoingSpinning = true;
        Vector3 position = Input.mousePosition;
        if (Mathf.Sqrt(Mathf.Pow(position.x - aimingBall.transform.position.x, 2f) + Mathf.Pow(position.y - aimingBall.transform.position.y, 2f)) > 230f)
        {
            return;
        }
        Debug.Log("aiming: pos.x - aimingBall.transform.position.x  " + (position.x - this.aimingBall.transform.position.x).ToString());
        Debug.Log("aiming: pos.y - aimingBall.transform.position.y  " + (position.y - this.aimingBall.transform.position.y).ToString());
        Debug.Log("aiming: pos.x   " + position.x);
        Debug.Log("aiming: pos.y   " + position.y);
        aimingCursorBig.transform.position = position;
        Vector3 posIcon = new Vector3();
        if (position.x > aimingBall.transform.position.x)

        {
            posIcon.x = 75f + 60f * ((position.x - aimingBall.transform.position.x) / 230f);
        }
        else
        {
            posIcon.x = 75f - 60f * ((aimingBall.transform.position.x - position.x) / 230f);
        }
        if (position.y > aimingBall.transform.position.y)
        {
            posIcon.y = 75f - 60f * ((position.y - aimingBall.transform.position.y) / 230f);
        }
        else
        {
            posIcon.y = 75f + 60f * ((aimingBall.transform.position.y - position.y) / 230f);
        }
        Debug.Log("aiming: posIcon.x   " + posIcon.x.ToString());
        Debug.Log("aiming: posIcon.y  " + posIcon.y.ToString());
        // posIcon was measured downward from the top, while screen positions count from the
        // bottom, so y is flipped.
        posIcon.y = Screen.height - posIcon.y;
        aimingCursor.transform.position = posIcon;
        if (position.x > aimingBall.transform.position.x)
        {
            GameInstance.spinX = -0.1f * Mathf.Pow((position.x - aimingBall.transform.position.x) / 80f, 2f);
        }
        else
        {
            GameInstance.spinX = 0.1f * Mathf.Pow((aimingBall.transform.position.x - position.x) / 80f, 2f);
        }
        if (position.y > aimingBall.transform.position.y)
        {
            GameInstance.spinY = 0.1f * Mathf.Pow((position.y - aimingBall.transform.position.y) / 80f, 2f);
        }
        else
        {
            GameInstance.spinY = -0.1f * Mathf.Pow((aimingBall.transform.position.y - position.y) / 80f, 2f);
        }
    }

    /// <summary>
    /// The 3D and 2D choices swap which camera is the inset and show only the main one; the "both"
    /// choice shows both. The rectangles are reapplied only outside ball in hand and study mode, so
    /// the 3D choice changes nothing visible in those modes.
    /// </summary>
    public void switchCamera()
    {
        if (usa3DToggle.isOn)
        {
            iconizedCamera = GameInstance.topCamera;
            nonIconizedCamera = GameInstance.mainCamera;

            if (!isPallaInMano)
            {
                if (!modalitaStudioToggle.isOn)
                {
                    iconizedCamera.GetComponent<Camera>().enabled = false;
                    nonIconizedCamera.GetComponent<Camera>().enabled = true;
                }
            }
        }
        else if (usa2DToggle.isOn)
        {
            iconizedCamera = GameInstance.mainCamera;
            nonIconizedCamera = GameInstance.topCamera;
            iconizedCamera.GetComponent<Camera>().enabled = false;
            nonIconizedCamera.GetComponent<Camera>().enabled = true;
        }
        else if (usaEntrambeToggle.isOn)
        {
            iconizedCamera.GetComponent<Camera>().enabled = true;
            nonIconizedCamera.GetComponent<Camera>().enabled = true;
        }

        if (!isPallaInMano)
        {
            if (!modalitaStudioToggle.isOn)
            {
                iconizedCamera.GetComponent<Camera>().rect = iconizedCameraRect;
                nonIconizedCamera.GetComponent<Camera>().rect = nonIconizedCameraRect;
            }
        }
        GL.Clear(true, true, Color.black);//pulisce la scena 3D         
    }


}
