/*
 * Each test acts through Comando lines and reads state from gc's fields. Only the options test
 * calls Avvia again, and it assigns the result to gc so that its checks see what the second start
 * loaded.
 */
using GameStates;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: the table Start sets up, the options kept across a restart, the exit dialog.
/// </summary>
public class AvvioTests : ScenaTest
{
    [Fact]
    public void StartOpensFivePinAgainstTheCpuWithBallsOnTheirSpots()
    {
        // A fresh start leaves white's ball in hand, with white to move and the yellow seat held
        // by the CPU.
        Assert.IsType<PallaInManoState>(gc.currentState);
        Assert.Same(gc.PlayerBianco, gc.CurrentPlayer);
        Assert.True(gc.PlayerGiallo.isCPU);
        // Five-pin layout: the red pin and white pin 4 are active, and pins 5 to 8 are not.
        Assert.True(gc.BirilloRosso.activeSelf && gc.BirilloBianco4.activeSelf);
        Assert.False(gc.BirilloBianco5.activeSelf || gc.BirilloBianco6.activeSelf || gc.BirilloBianco7.activeSelf || gc.BirilloBianco8.activeSelf);
        Assert.Equal(new Vector3(-2.5f, 0.25f, -2.5f), gc.PallaBianca.transform.position);
        Assert.Equal(new Vector3(0f, 0.25f, 8.875f), gc.PallaGialla.transform.position);
        Assert.Equal(new Vector3(0f, 0.25f, 5f), gc.Pallino.transform.position);
        Assert.Equal("Player 1: 0", Testo(gc.scorePlayer1));
    }

    [Fact]
    public void OptionsChangedInTheMenuAreLoadedByTheNextStart()
    {
        // Every option is moved off its default before the menu closes; the practice toggle is the
        // one the checks below expect to leave yellow without the CPU.
        foreach (string riga in new[] { "click btnMenu", "toggle gorizianaToggle", "toggle pannoBluToggle", "toggle modalitaPraticaToggle",
            "toggle lineaDiMiraToggle off", "slider forzaMassimaSlider 0.5", "click btnChiudiMenu" })
            Comando(riga);

        // The restart's result replaces gc, so the checks read the options as the new start loaded
        // them.
        gc = Avvia();

        Assert.True(gc.gorizianaToggle.isOn);
        Assert.Equal(PoolGameController.TipoDiGioco.GORIZIANA, gc._tipoDiGioco);
        Assert.Same(gc.pannoBlu, GameObject.Find("piano").GetComponent<Renderer>().material);
        Assert.False(gc.PlayerGiallo.isCPU);
        Assert.False(gc._abilitaLineaDiMira);
        Assert.Equal(0.5f, gc.maxForceSettingPercentage);
    }

    [Fact]
    public void EscapeQuitsAndTheExitDialogClosesOnNoAndQuitsOnSi()
    {
        Comando("key escape");
        Assert.True(Application.quitRequested);
        // Cleared so that the last assertion can only pass through the dialog's Si.
        Application.quitRequested = false;
        Comando("click exitButton");
        Assert.Contains("window: Chiudi il gioco", GUI.drawn);
        Comando("gui No");
        // After No, a frame drawn with show leaves nothing in GUI.drawn.
        Comando("show");
        Assert.Empty(GUI.drawn);
        Comando("click exitButton");
        Comando("gui Si");
        Assert.True(Application.quitRequested);
    }
}
