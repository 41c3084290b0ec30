using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part and no more. It builds the scene, runs the frame loop and turns
/// each line on standard input into the touch, click or key that Unity would deliver, then runs a
/// frame. Options: --host and --port of the game server (or BILIARDO_HOST and BILIARDO_PORT),
/// --prefs for the PlayerPrefs file.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string host = Environment.GetEnvironmentVariable("BILIARDO_HOST");
        string port = Environment.GetEnvironmentVariable("BILIARDO_PORT");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--host") host = args[i + 1];
            else if (args[i] == "--port") port = args[i + 1];
            else if (args[i] == "--prefs") PlayerPrefs.path = args[i + 1];
        }
        PoolGameController gc = Scena.Costruisci();
        if (host != null) OnlineGame.GameInstance.host = host;
        if (port != null) OnlineGame.GameInstance.port = int.Parse(port, CultureInfo.InvariantCulture);
        PlayerLoop.Frame();
        Console.WriteLine("Biliardo: one command a line (click, toggle, slider, type, drag, scroll, pinch, key, spin, tap, gui, show, frames, wait, quit)");
        string riga;
        while (!Application.quitRequested && (riga = Console.ReadLine()) != null)
            Esegui(gc, riga.Trim());
        return 0;
    }

    /// <summary>
    /// The arguments each command needs: a name (s) or a number (n).
    /// </summary>
    static readonly Dictionary<string, string> argomenti = new Dictionary<string, string>
    {
        { "click", "s" }, { "toggle", "s" }, { "slider", "sn" }, { "type", "s" }, { "drag", "nn" }, { "scroll", "n" },
        { "pinch", "n" }, { "key", "s" }, { "spin", "nn" }, { "tap", "s" }, { "gui", "s" }, { "frames", "n" },
    };

    public static void Esegui(PoolGameController gc, string riga)
    {
        string[] p = riga.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0)
            return;
        // Un argomento che manca o non e' un numero ha la risposta di un comando sconosciuto.
        string forma;
        float numero;
        if (argomenti.TryGetValue(p[0], out forma))
            for (int i = 0; i < forma.Length; i++)
                if (p.Length <= i + 1 || forma[i] == 'n' && !float.TryParse(p[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
                {
                    Console.WriteLine("? " + riga);
                    return;
                }
        Vector3 centro = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        switch (p[0])
        {
            case "click":
                Button b = Trova<Button>(p[1]);
                if (b != null && b.interactable) b.onClick.Invoke();
                break;
            case "toggle":
                Toggle t = Trova<Toggle>(p[1]);
                if (t != null && t.interactable) t.isOn = p.Length < 3 || p[2] != "off";
                break;
            case "slider":
                Slider s = Trova<Slider>(p[1]);
                if (s != null && s.interactable) s.value = Numero(p[2]);
                break;
            case "type":
                InputField f = Trova<InputField>(p[1]);
                if (f != null) f.text = p.Length > 2 ? p[2] : string.Empty;
                break;
            case "drag":
                // Un dito che scorre: il tocco e gli assi del mouse.
                Vector2 d = new Vector2(Numero(p[1]), Numero(p[2]));
                Input.mousePosition = centro;
                Input.mouseButton0 = true;
                Input.touches.Add(new Touch { position = centro + (Vector3)d, deltaPosition = d, phase = TouchPhase.Moved });
                Input.axes["Mouse X"] = d.x * 0.1f;
                Input.axes["Mouse Y"] = d.y * 0.1f;
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = Numero(p[1]);
                break;
            case "pinch":
                // Due dita a 200 pixel l'una dall'altra, che si allontanano di D pixel (D < 0: si avvicinano).
                float meta = Numero(p[1]) / 2f;
                Input.touches.Add(new Touch { position = new Vector2(centro.x - 100f - meta, centro.y), deltaPosition = new Vector2(-meta, 0f), phase = TouchPhase.Moved });
                Input.touches.Add(new Touch { position = new Vector2(centro.x + 100f + meta, centro.y), deltaPosition = new Vector2(meta, 0f), phase = TouchPhase.Moved });
                break;
            case "key":
                Input.keys.Add(p[1]);
                break;
            case "spin":
                // Come in Unity, un tocco sul pannello chiuso non raggiunge la biglia.
                if (!gc.aimingBall.activeInHierarchy)
                    break;
                Input.mousePosition = new Vector3(Numero(p[1]), Numero(p[2]), 0);
                Input.touches.Add(new Touch { position = Input.mousePosition, phase = TouchPhase.Began });
                gc.aimingBall.GetComponent<Button>().onClick.Invoke();
                break;
            case "tap":
                GameObject o = GameObject.Find(p[1]);
                if (o != null) PlayerLoop.MouseDown(o);
                break;
            case "gui":
                GUI.Click(riga.Substring(4).Trim());
                break;
            case "show":
                Mostra(gc);
                break;
            case "frames":
                for (int i = 1; i < Numero(p[1]); i++)
                    PlayerLoop.Frame();
                break;
            case "wait":
                Aspetta(gc);
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("? " + riga);
                return;
        }
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Runs frames until nothing moves, no shot is in progress and it is not the CPU's turn,
    /// at most 20000.
    /// </summary>
    public static void Aspetta(PoolGameController gc)
    {
        for (int i = 0; i < 20000; i++)
        {
            PlayerLoop.Frame();
            bool turnoCpu = gc.CurrentPlayer.isCPU && !gc.gameOver && gc.currentState is GameStates.WaitingForStrikeState;
            if (!gc.isStriking && !turnoCpu && Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), r => r.velocity == Vector3.zero))
                return;
        }
    }

    static T Trova<T>(string nome)
    {
        GameObject o = GameObject.Find(nome);
        T c = o == null ? default(T) : o.GetComponent<T>();
        if (c == null)
            Console.WriteLine("not found: " + nome);
        return c;
    }

    static float Numero(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whether the nearest Canvas above the component is enabled.
    /// </summary>
    static bool Visibile(Component x)
    {
        Transform c = x.transform;
        while (c != null && c.GetComponent<Canvas>() == null)
            c = c.parent;
        return c != null && c.GetComponent<Canvas>().enabled;
    }

    /// <summary>
    /// The screen as text: the Texts, Toggles, Sliders and InputFields under an enabled Canvas, the
    /// large view's camera, the GUI window, the state and the player, the balls, the pins still
    /// standing and the aim line.
    /// </summary>
    static void Mostra(PoolGameController gc)
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (Visibile(t) && t.text.Length > 0)
                Console.WriteLine(t.name + ": " + t.text.Replace("\n", " | "));
        foreach (Toggle t in UnityEngine.Object.FindObjectsOfType<Toggle>())
            if (Visibile(t)) Console.WriteLine(t.name + ": " + (t.isOn ? "on" : "off"));
        foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>())
            if (Visibile(s)) Console.WriteLine(s.name + ": " + s.value.ToString(CultureInfo.InvariantCulture));
        foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>())
            if (Visibile(f)) Console.WriteLine(f.name + ": " + f.text);
        Camera camera = gc.nonIconizedCamera.GetComponent<Camera>();
        Console.WriteLine("camera " + camera.name + (camera.orthographic ? ": orthographic size " + camera.orthographicSize.ToString(CultureInfo.InvariantCulture)
            : ": field of view " + camera.fieldOfView.ToString(CultureInfo.InvariantCulture)));
        foreach (string g in GUI.drawn)
            Console.WriteLine(g);
        Console.WriteLine("state: " + gc.currentState.GetType().Name + ", to play: " + gc.CurrentPlayer.Name);
        foreach (GameObject o in new[] { gc.PallaBianca, gc.PallaGialla, gc.Pallino })
            Console.WriteLine(o.name + " " + o.transform.position);
        string birilli = "pins standing:";
        foreach (GameObject o in new[] { gc.BirilloRosso, gc.BirilloBianco1, gc.BirilloBianco2, gc.BirilloBianco3,
            gc.BirilloBianco4, gc.BirilloBianco5, gc.BirilloBianco6, gc.BirilloBianco7, gc.BirilloBianco8 })
            if (o.activeInHierarchy) birilli += " " + o.name + o.transform.position;
        Console.WriteLine(birilli);
        foreach (GameObject o in new[] { gc.PallaBianca, gc.PallaGialla })
        {
            LineRenderer l = o.GetComponent<LineRenderer>();
            if (l.enabled) Console.WriteLine("aim line " + o.name + ": " + string.Join(" ", l.positions));
        }
    }
}
