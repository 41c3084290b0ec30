/*
 * Builds the game scene in code around one PoolGameController and returns it. Costruisci creates
 * the table, balls, pins, ghosts, cameras, sounds and UI, stores each object in a controller
 * field, and wires buttons, toggles, sliders and the purchase button to controller methods. Each
 * small helper creates one GameObject with its components and parents it under a given transform.
 * That parenting decides which Canvas a UI element sits under, and so whether it counts as shown.
 * Names matter too: Program looks objects up by the names given here.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The scene that Unity would load, built in code: the table, the balls and pins, the cameras, the
/// UI with its events wired, and the OnlineGame object. Art is a blank placeholder. The start and
/// the tests share it.
/// </summary>
public static class Scena
{
    /// <summary>
    /// Half width and half length of the play area inside the cushions.
    /// </summary>
    public const float MEZZA_LARGHEZZA = 5.8f;
    /// <summary>
    /// With the ball radius of 0.25 set in biglia, these give the drag limits in
    /// AbstractGameObjectState: LIMITE_X 5.55 = 5.8 − 0.25 and LIMITE_Z 11.4 = 11.65 − 0.25. Keep
    /// the three sets of values in step.
    /// </summary>
    public const float MEZZA_LUNGHEZZA = 11.65f;

    /// <summary>
    /// The materials are created before the cushions because sponda reads gc.pannoVerdeSponde.
    /// Every listener is attached after the control's initial value is set, so building calls none
    /// of the wired controller methods.
    /// </summary>
    public static PoolGameController Costruisci()
    {
        PlayerLoop.Clear();
        GameObject controllore = new GameObject("GameController");
        PoolGameController gc = controllore.AddComponent<PoolGameController>();

        // Tavolo
        gc.pannoVerde = new Material("pannoVerde");
        gc.pannoVerdeSponde = new Material("pannoVerdeSponde");
        gc.pannoBlu = new Material("pannoBlu");
        gc.pannoBluSponde = new Material("pannoBluSponde");
        // The bed starts on the green cloth, matching pannoVerdeToggle being the one cloth toggle
        // on at build.
        new GameObject("piano").AddComponent<Renderer>().material = gc.pannoVerde;
        // Each long cushion is centred 0.5 outside the play edge and is 1 thick, so its inner face
        // lies at x = ±5.8. Its length, 2 × 11.65 + 2 = 25.3, reaches past both short cushions so
        // the corners are closed. The short cushions span 2 × 5.8 + 2 = 13.6 in the same way.
        sponda("spondalunga1", new Vector3(-MEZZA_LARGHEZZA - 0.5f, 0.25f, 0), new Vector3(1, 0.5f, 2 * MEZZA_LUNGHEZZA + 2), gc);
        sponda("spondalunga2", new Vector3(MEZZA_LARGHEZZA + 0.5f, 0.25f, 0), new Vector3(1, 0.5f, 2 * MEZZA_LUNGHEZZA + 2), gc);
        sponda("spondacorta1", new Vector3(0, 0.25f, -MEZZA_LUNGHEZZA - 0.5f), new Vector3(2 * MEZZA_LARGHEZZA + 2, 0.5f, 1), gc);
        sponda("spondacorta2", new Vector3(0, 0.25f, MEZZA_LUNGHEZZA + 0.5f), new Vector3(2 * MEZZA_LARGHEZZA + 2, 0.5f, 1), gc);

        // Biglie, pallino e birilli
        gc.PallaBianca = biglia("PallaBianca");
        gc.PallaGialla = biglia("PallaGialla");
        gc.Pallino = biglia("Pallino");
        gc.BirilloRosso = birillo("birilloRosso");
        gc.BirilloBianco1 = birillo("birilloBianco1");
        gc.BirilloBianco2 = birillo("birilloBianco2");
        gc.BirilloBianco3 = birillo("birilloBianco3");
        gc.BirilloBianco4 = birillo("birilloBianco4");
        gc.BirilloBianco5 = birillo("birilloBianco5");
        gc.BirilloBianco6 = birillo("birilloBianco6");
        gc.BirilloBianco7 = birillo("birilloBianco7");
        gc.BirilloBianco8 = birillo("birilloBianco8");
        gc.GhostPallaBianca = fantasma("GhostPallaBianca");
        gc.GhostPallaBianca2 = fantasma("GhostPallaBianca2");
        gc.GhostPallaGialla = fantasma("GhostPallaGialla");
        gc.GhostPallaGialla2 = fantasma("GhostPallaGialla2");
        // StrikingState maps forzaScelta 0–100 linearly from minForce to maxForce ×
        // maxForceSettingPercentage. For example, at 85% with a percentage of 0.9: 1 + (13.5 − 1)
        // × 0.85 = 11.625 impulse.
        gc.minForce = 1f;
        gc.maxForce = 15f;

        gc.cue = new GameObject("cue");
        gc.cue.AddComponent<Renderer>();
        gc.mainCamera = new GameObject("mainCamera");
        gc.mainCamera.AddComponent<Camera>();
        gc.topCamera = new GameObject("topCamera");
        // The top view is orthographic; a size of 12 is half the visible height, just over the
        // play area's half length of 11.65. Mostra reports this size.
        Camera camera2d = gc.topCamera.AddComponent<Camera>();
        camera2d.orthographic = true;
        camera2d.orthographicSize = 12f;
        // colpo is played by StrikingState when a shot starts.
        gc.colpo = new GameObject("colpo").AddComponent<AudioSource>();
        gc.hitBall = new GameObject("hitBall").AddComponent<AudioSource>();
        gc.ding = new GameObject("ding").AddComponent<AudioSource>();

        // Messaggi
        gc.winnerMessage = pannello("winnerMessage", "");
        gc.modStudioMessage = pannello("modStudioMessage", "");
        gc.pallaInManoMessage = pannello("pallaInManoMessage", "Palla in mano: trascina la tua biglia e premi 'Posa'");
        gc.stoPensandoMessage = pannello("stoPensandoMessage", "sto pensando...");

        // Barra dei punti, con tiro, forza ed effetto
        gc.scoreBar = pannello("scoreBar", null);
        Transform barra = gc.scoreBar.transform;
        // These are kept as GameObjects. LateUpdate reaches their Text with
        // GetComponentInChildren, which also matches the component on the object itself.
        gc.scorePlayer1 = testo("scorePlayer1", "", barra).gameObject;
        gc.scorePlayer2 = testo("scorePlayer2", "", barra).gameObject;
        gc.txtTimer = testo("txtTimer", "", barra);
        // The label's 85% matches the starting value of forzaSlider below.
        gc.forza = testo("forza", "Forza: 85%", barra);
        // States relabel this button with GetComponentsInChildren<Text>()[0]. The label made by
        // bottone is that first Text, so adding another Text under the button ahead of it would
        // change which one gets renamed.
        gc.strikeButton = bottone("strikeButton", "Strike!", barra).gameObject;
        gc.exitButton = bottone("exitButton", "Esci", barra).gameObject;
        gc.btnGiocaOnline = bottone("btnGiocaOnline", "Gioca online", barra).gameObject;
        gc.btnGiocaOnline.GetComponent<Button>().onClick.AddListener(gc.apriOnlinePanel);
        bottone("btnMenu", "Opzioni", barra).onClick.AddListener(gc.apriMenu);
        bottone("btnEffetto", "Effetto", barra).onClick.AddListener(gc.apriPannelloEffetto);
        bottone("btnLogin", "Login", barra).onClick.AddListener(gc.apriPannelloLogin);
        bottone("btnClassifica", "Classifica", barra).onClick.AddListener(gc.apriClassifica);
        gc.forzaSlider = cursore("forzaSlider", 85f, 100f, barra);
        // The slider's float is dropped; the listener only triggers impostaForza.
        gc.forzaSlider.onValueChanged.AddListener(v => gc.impostaForza());
        gc.aimingCursor = new GameObject("aimingCursor");
        gc.aimingCursor.transform.SetParent(barra);

        gc.pannelloEffetto = pannello("pannelloEffetto", "Effetto: tocca la biglia");
        // The spin command clicks this Button only while aimingBall is active in the hierarchy,
        // which depends on its parent pannelloEffetto. It starts at the screen centre, the same
        // point Program uses as the drag centre.
        gc.aimingBall = new GameObject("aimingBall");
        gc.aimingBall.transform.SetParent(gc.pannelloEffetto.transform);
        gc.aimingBall.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        gc.aimingBall.AddComponent<Button>().onClick.AddListener(gc.aiming);
        gc.aimingCursorBig = new GameObject("aimingCursorBig");
        gc.aimingCursorBig.transform.SetParent(gc.aimingBall.transform);
        bottone("btnChiudiEffetto", "Chiudi", gc.pannelloEffetto.transform).onClick.AddListener(gc.chiudiPannelloEffetto);
        bottone("btnResettaEffetto", "Resetta", gc.pannelloEffetto.transform).onClick.AddListener(gc.resettaEffetto);

        gc.pannelloLogin = pannello("pannelloLogin", "Login");
        bottone("btnChiudiLogin", "Chiudi", gc.pannelloLogin.transform).onClick.AddListener(gc.chiudiPannelloLogin);

        // Menu delle opzioni
        gc.menuOpzioni = pannello("menuOpzioni", "Opzioni");
        Transform menu = gc.menuOpzioni.transform;
        bottone("btnChiudiMenu", "Chiudi", menu).onClick.AddListener(gc.chiudiMenu);
        gc.lineaDiMiraToggle = interruttore("lineaDiMiraToggle", true, null, menu);
        gc.modalitaPraticaToggle = interruttore("modalitaPraticaToggle", false, null, menu);
        gc.modalitaStudioToggle = interruttore("modalitaStudioToggle", false, null, menu);
        // Each ToggleGroup turns its members into one choice: game type, cloth and view. Each
        // group has exactly one member on at build: five-pin, green and 2D.
        ToggleGroup gioco = new GameObject("gruppoGioco").AddComponent<ToggleGroup>();
        gc.cinqueBirilliToggle = interruttore("cinqueBirilliToggle", true, gioco, menu);
        gc.gorizianaToggle = interruttore("gorizianaToggle", false, gioco, menu);
        ToggleGroup panno = new GameObject("gruppoPanno").AddComponent<ToggleGroup>();
        gc.pannoVerdeToggle = interruttore("pannoVerdeToggle", true, panno, menu);
        gc.pannoBluToggle = interruttore("pannoBluToggle", false, panno, menu);
        ToggleGroup visuale = new GameObject("gruppoVisuale").AddComponent<ToggleGroup>();
        gc.usa2DToggle = interruttore("usa2DToggle", true, visuale, menu);
        gc.usa3DToggle = interruttore("usa3DToggle", false, visuale, menu);
        gc.usaEntrambeToggle = interruttore("usaEntrambeToggle", false, visuale, menu);
        gc.forzaMassimaSlider = cursore("forzaMassimaSlider", 0.9f, 1f, menu);
        gc.sliderPrecisioneMira = cursore("sliderPrecisioneMira", 0.5f, 1f, menu);
        // Each listener discards the new value and calls the controller method, which must read
        // the control's state itself.
        gc.lineaDiMiraToggle.onValueChanged.AddListener(v => gc.AbilitaLineaDiMira());
        gc.modalitaPraticaToggle.onValueChanged.AddListener(v => gc.AbilitaModalitaPratica());
        gc.modalitaStudioToggle.onValueChanged.AddListener(v => gc.modStudioClick());
        gc.cinqueBirilliToggle.onValueChanged.AddListener(v => gc.setGame5Birilli());
        gc.gorizianaToggle.onValueChanged.AddListener(v => gc.setGameGoriziana());
        gc.pannoVerdeToggle.onValueChanged.AddListener(v => gc.setPannoVerde());
        gc.pannoBluToggle.onValueChanged.AddListener(v => gc.setPannoBlu());
        // All three view toggles go to the same switchCamera, so it runs for the toggle switched
        // off as well as the one switched on.
        gc.usa2DToggle.onValueChanged.AddListener(v => gc.switchCamera());
        gc.usa3DToggle.onValueChanged.AddListener(v => gc.switchCamera());
        gc.usaEntrambeToggle.onValueChanged.AddListener(v => gc.switchCamera());
        gc.forzaMassimaSlider.onValueChanged.AddListener(v => gc.impostaForzaMassima());
        gc.sliderPrecisioneMira.onValueChanged.AddListener(v => gc.setPrecisioneMira());

        // Pannello online: tavoli, nick, abbonamento
        gc.onlinePanel = pannello("onlinePanel", "Gioca online");
        Transform online = gc.onlinePanel.transform;
        gc._contributo = testo("_contributo", "", online);
        gc.btnGuardaVideo = bottone("btnGuardaVideo", "Guarda un video", online).gameObject;
        gc.btnAggiorna = bottone("btnAggiorna", "Aggiorna", online).gameObject;
        gc.btnAggiorna.GetComponent<Button>().onClick.AddListener(gc.btnVaiAlGoogleStoreClick);
        // The update button starts hidden.
        gc.btnAggiorna.SetActive(false);
        gc.btnBuy = bottone("btnBuy", "Abbonati", online).gameObject;
        // The click on btnBuy starts the purchase through the IAPButton added to the same object.
        // On completion the product argument is ignored; a failure is passed straight to
        // abbonamentoNonRiuscito.
        gc.iapButton = gc.btnBuy.AddComponent<IAPButton>();
        gc.btnBuy.GetComponent<Button>().onClick.AddListener(gc.iapButton.Purchase);
        gc.iapButton.onPurchaseComplete.AddListener(p => gc.abbonamentoEffettuato());
        gc.iapButton.onPurchaseFailed.AddListener(gc.abbonamentoNonRiuscito);
        bottone("btnChiudiOnline", "Chiudi", online).onClick.AddListener(gc.chiudiOnlinePanel);
        gc.scrollView = elenco("scrollView", online);
        // pnlTavolo is a Text object carrying two seat buttons and is deactivated right after, so
        // it starts hidden together with its buttons.
        gc.pnlTavolo = testo("pnlTavolo", "", online).gameObject;
        bottone("btnPosto1", "Siedi al posto 1", gc.pnlTavolo.transform);
        bottone("btnPosto2", "Siedi al posto 2", gc.pnlTavolo.transform);
        gc.pnlTavolo.SetActive(false);

        gc.chatPanel = pannello("chatPanel", "Chat");
        bottone("btnInviaChat", "Invia", gc.chatPanel.transform).onClick.AddListener(gc.sendChatMessage);
        bottone("btnChiudiChat", "Chiudi", gc.chatPanel.transform).onClick.AddListener(gc.chiudiChatPanel);

        gc.classificaPanel = pannello("classificaPanel", "Classifica");
        bottone("btnChiudiClassifica", "Chiudi", gc.classificaPanel.transform).onClick.AddListener(gc.chiudiClassifica);
        gc.scrollViewTop10 = elenco("scrollViewTop10", gc.classificaPanel.transform);
        gc.pnlGiocatoreTop10 = testo("pnlGiocatoreTop10", "", gc.classificaPanel.transform).gameObject;
        gc.pnlGiocatoreTop10.SetActive(false);

        OnlineGame og = new GameObject("OnlineGame").AddComponent<OnlineGame>();
        // The nick and chat fields are parented under the online and chat panels, so they count as
        // shown only when those panels' Canvases are enabled.
        og._nickName = new GameObject("_nickName").AddComponent<InputField>();
        og._nickName.transform.SetParent(online);
        og._messaggioChat = new GameObject("_messaggioChat").AddComponent<InputField>();
        og._messaggioChat.transform.SetParent(gc.chatPanel.transform);
        og._chatLog = testo("_chatLog", "", gc.chatPanel.transform);
        return gc;
    }

    /// <summary>
    /// The BoxCollider is sized to the full cushion, and its centre is the object position given by
    /// the caller.
    /// </summary>
    private static void sponda(string nome, Vector3 centro, Vector3 misura, PoolGameController gc)
    {
        GameObject sponda = new GameObject(nome);
        sponda.transform.position = centro;
        sponda.AddComponent<BoxCollider>().size = misura;
        sponda.AddComponent<Renderer>().material = gc.pannoVerdeSponde;
    }

    /// <summary>
    /// The drag stops a ball within the table after a few cushions.
    /// </summary>
    private static GameObject biglia(string nome)
    {
        GameObject biglia = new GameObject(nome);
        biglia.AddComponent<SphereCollider>().radius = 0.25f;
        // The ball's LineRenderer is where Mostra reads the aim line.
        biglia.AddComponent<Rigidbody>().drag = 0.3f;
        biglia.AddComponent<Renderer>();
        biglia.AddComponent<LineRenderer>();
        biglia.AddComponent<SnookerBallController>();
        return biglia;
    }

    private static GameObject birillo(string nome)
    {
        GameObject birillo = new GameObject(nome);
        // Compared with a ball, a pin is smaller (radius 0.08), lighter (mass 0.2) and has drag 2
        // instead of 0.3, so a struck pin slows sooner. It gets no LineRenderer.
        birillo.AddComponent<SphereCollider>().radius = 0.08f;
        Rigidbody corpo = birillo.AddComponent<Rigidbody>();
        corpo.mass = 0.2f;
        corpo.drag = 2f;
        birillo.AddComponent<Renderer>();
        birillo.AddComponent<SnookerBallController>();
        return birillo;
    }

    /// <summary>
    /// Ghost balls have no collider, so they never block a cast.
    /// </summary>
    private static GameObject fantasma(string nome)
    {
        GameObject fantasma = new GameObject(nome);
        fantasma.AddComponent<Renderer>();
        fantasma.AddComponent<SnookerBallController>();
        return fantasma;
    }

    /// <summary>
    /// A message or panel: a Canvas and a CanvasScaler, with a Text child when text is given.
    /// </summary>
    private static GameObject pannello(string nome, string messaggio)
    {
        GameObject pannello = new GameObject(nome);
        // The Canvas is what Visibile stops at. States show and hide messages by setting this
        // Canvas's enabled flag, not by activating the object.
        pannello.AddComponent<Canvas>();
        pannello.AddComponent<CanvasScaler>();
        if (messaggio != null)
            testo(nome + "Testo", messaggio, pannello.transform);
        return pannello;
    }

    private static Text testo(string nome, string messaggio, Transform padre)
    {
        // The Text is returned so callers can keep either the component or its gameObject.
        Text testo = new GameObject(nome).AddComponent<Text>();
        testo.text = messaggio;
        testo.transform.SetParent(padre);
        return testo;
    }

    private static Button bottone(string nome, string etichetta, Transform padre)
    {
        // The label is named after the button plus "Testo", e.g. strikeButtonTesto.
        Button bottone = new GameObject(nome).AddComponent<Button>();
        bottone.transform.SetParent(padre);
        testo(nome + "Testo", etichetta, bottone.transform);
        return bottone;
    }

    private static Toggle interruttore(string nome, bool acceso, ToggleGroup gruppo, Transform padre)
    {
        Toggle interruttore = new GameObject(nome).AddComponent<Toggle>();
        interruttore.transform.SetParent(padre);
        // The group is assigned after isOn is set, and no listener exists yet when the initial
        // value is written.
        interruttore.isOn = acceso;
        interruttore.group = gruppo;
        return interruttore;
    }

    private static Slider cursore(string nome, float valore, float massimo, Transform padre)
    {
        Slider cursore = new GameObject(nome).AddComponent<Slider>();
        cursore.transform.SetParent(padre);
        // maxValue is set before value because a Slider clamps value to its range. With the
        // default maximum of 1, an initial 85 would otherwise become 1.
        cursore.maxValue = massimo;
        cursore.value = valore;
        return cursore;
    }

    private static ScrollRect elenco(string nome, Transform padre)
    {
        ScrollRect elenco = new GameObject(nome).AddComponent<ScrollRect>();
        elenco.transform.SetParent(padre);
        // The content child is named after the list plus "Contenuto" and sits under the
        // ScrollRect.
        elenco.content = new GameObject(nome + "Contenuto").transform;
        elenco.content.SetParent(elenco.transform);
        return elenco;
    }
}
