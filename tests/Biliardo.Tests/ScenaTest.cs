using System;
using System.IO;
using GameStates;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each test starts from an empty scene with its own PlayerPrefs file, built by the start's Scena
/// and run by the stand-in's frame loop.
/// </summary>
public abstract class ScenaTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "biliardo-" + Guid.NewGuid() + ".txt");
    protected PoolGameController gc;

    protected ScenaTest()
    {
        PlayerPrefs.path = prefs;
        gc = Avvia();
    }

    protected static PoolGameController Avvia()
    {
        PoolGameController nuovo = Scena.Costruisci();
        PlayerLoop.Frame();
        return nuovo;
    }

    public virtual void Dispose()
    {
        File.Delete(prefs);
    }

    protected void Comando(string riga)
    {
        Program.Esegui(gc, riga);
    }

    protected static string Testo(GameObject o)
    {
        return o.GetComponentInChildren<Text>().text;
    }

    protected static bool Visibile(GameObject o)
    {
        return o.GetComponent<Canvas>().enabled;
    }

    /// <summary>
    /// Places the ball in hand, lays out the balls, aims and strikes with the force slider, then
    /// runs frames until the shot has ended.
    /// </summary>
    protected void Tira(float bx, float bz, float gx, float gz, float px, float pz, float dx, float dz, float forza = 60f)
    {
        Comando("click strikeButton");
        Colpo(bx, bz, gx, gz, px, pz, dx, dz, forza);
    }

    /// <summary>
    /// Lays out the balls, aims and strikes when the ball is already placed, then runs frames
    /// until the shot has ended.
    /// </summary>
    protected void Colpo(float bx, float bz, float gx, float gz, float px, float pz, float dx, float dz, float forza)
    {
        gc.PallaBianca.transform.position = new Vector3(bx, 0.25f, bz);
        gc.PallaGialla.transform.position = new Vector3(gx, 0.25f, gz);
        gc.Pallino.transform.position = new Vector3(px, 0.25f, pz);
        gc.strikeDirection = new Vector3(dx, 0f, dz);
        gc.forzaSlider.value = forza;
        Comando("click strikeButton");
        FinoAFineTiro();
    }

    protected void FinoAFineTiro()
    {
        for (int i = 0; i < 3000 && gc.currentState is StrikingState && !gc.gameOver; i++)
            PlayerLoop.Frame();
    }
}
