/*
 * Plays offline through Comando lines such as drags, pinches, taps and menu toggles, then reads
 * positions, states and scores. From ball in hand, the first press of the strike button places the
 * ball and leads to WaitingForStrikeState, and the next press shoots and leads to StrikingState;
 * FinoAFineTiro is called once a shot is under way. Yellow is the CPU by default, so a miss by
 * white gives yellow's turn to the CPU unless practice mode is on.
 */
using GameStates;
using UnityEngine;
using Xunit;

/// <summary>
/// Offline play through the scene, as a user would.
/// </summary>
public class PartitaTests : ScenaTest
{
    [Fact]
    public void DragMovesTheBallInHandWithCameraAndCueInsideTheCushions()
    {
        Vector3 camera = gc.mainCamera.transform.position;
        // A drag of 100 and −50 moves the ball by (1, 0, −0.5) from (−2.5, 0.25, −2.5), and the
        // camera moves by the same amount.
        Comando("drag 100 -50");
        Assert.Equal(new Vector3(-1.5f, 0.25f, -3f), gc.PallaBianca.transform.position);
        Assert.Equal(camera + new Vector3(1f, 0f, -0.5f), gc.mainCamera.transform.position);
        // An overlong drag stops the ball at x = 5.55, inside the cushions.
        Comando("drag 5000 0");
        Assert.Equal(5.55f, gc.PallaBianca.transform.position.x, 3);
        Assert.Equal("Posa", gc.strikeButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void DragTurnsTheAimTheCameraAndTheCueTogether()
    {
        Comando("click strikeButton");
        Vector3 palla = gc.PallaBianca.transform.position;
        // Camera and cue are taken as offsets from the ball, so only their turn around it is
        // compared.
        Vector3 camera = gc.mainCamera.transform.position - palla, stecca = gc.cue.transform.position - palla, mira = gc.strikeDirection;
        Comando("drag 100 0");
        double angolo = Giro(mira, gc.strikeDirection);
        Assert.NotEqual(0d, angolo, 3);
        Assert.Equal(angolo, Giro(camera, gc.mainCamera.transform.position - palla), 3);
        Assert.Equal(angolo, Giro(stecca, gc.cue.transform.position - palla), 3);
    }

    /// <summary>
    /// Gives the change of yaw from da to a, using atan2(x, z) on the table plane. It is not
    /// wrapped, so the angles compare only while no vector crosses the −z direction.
    /// </summary>
    private static double Giro(Vector3 da, Vector3 a)
    {
        return System.Math.Atan2(a.x, a.z) - System.Math.Atan2(da.x, da.z);
    }

    [Fact]
    public void PinchZoomsTheTopViewAndTheScrollWheelTheThreeDView()
    {
        Comando("click strikeButton");
        // The pinch changes the top view, giving an orthographic size of 16. The 3D view follows
        // the scroll wheel once usa3DToggle is on, and 0.5 gives a field of view of 65.
        Comando("pinch -40");
        Assert.Equal(16f, gc.topCamera.GetComponent<Camera>().orthographicSize, 3);
        Comando("click btnMenu");
        Comando("toggle usa3DToggle");
        Comando("click btnChiudiMenu");
        Comando("scroll 0.5");
        Assert.Equal(65f, gc.mainCamera.GetComponent<Camera>().fieldOfView, 3);
    }

    [Fact]
    public void SpinResetPutsTheSpinAndItsCursorsBack()
    {
        Comando("click strikeButton");
        Comando("click btnEffetto");
        Comando("spin 700 960");
        Assert.NotEqual(0f, gc.spinX);
        // The reset zeroes both spins and puts the big cursor back at its centre and the small one
        // 75 px in from the screen's top-left corner.
        Comando("click btnResettaEffetto");
        Assert.Equal(0f, gc.spinX);
        Assert.Equal(0f, gc.spinY);
        Assert.Equal(Vector3.zero, gc.aimingCursorBig.transform.localPosition);
        Assert.Equal(new Vector3(75f, Screen.height - 75f, 0f), gc.aimingCursor.transform.position);
    }

    [Fact]
    public void StrikePlacesTheBallThenShootsWithTheSliderForceAndTheSpin()
    {
        Comando("click strikeButton");
        Assert.IsType<WaitingForStrikeState>(gc.currentState);
        // With the slider at 50 the starting speed is 1 + 12.5·0.5 = 7.25.
        Comando("slider forzaSlider 50");
        Comando("click btnEffetto");
        Comando("spin 700 960");
        Comando("click btnChiudiEffetto");
        gc.strikeButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

        Assert.IsType<StrikingState>(gc.currentState);
        Assert.Equal(1f + (15f * 0.9f - 1f) * 0.5f, gc.PallaBianca.GetComponent<Rigidbody>().velocity.magnitude, 3);
        // Setting the spin at 700, 960 gives spinX −0.4.
        Assert.Equal(-0.4f, gc.spinX, 3);
        FinoAFineTiro();
        // The spin is cleared once the shot ends.
        Assert.Equal(0f, gc.spinX);
        Assert.IsType<WaitingForStrikeState>(gc.currentState);
    }

    [Fact]
    public void CpuThinksThenFindsItsShotAndPlays()
    {
        // A soft miss far from yellow, which takes the CPU more than one frame to answer.
        Tira(-5f, -11f, 5f, 11f, 4f, -8f, 0f, 1f, 3f);
        Comando("slider forzaSlider 85");
        Vector3 bianca = gc.PallaBianca.transform.position;
        Assert.Same(gc.PlayerGiallo, gc.CurrentPlayer);
        // The CPU's thinking message stays up until it strikes, which must happen within 50
        // frames.
        Assert.True(Visibile(gc.stoPensandoMessage));
        for (int i = 0; i < 50 && !gc.isStriking; i++)
            PlayerLoop.Frame();
        Assert.IsType<StrikingState>(gc.currentState);
        Assert.False(Visibile(gc.stoPensandoMessage));
        FinoAFineTiro();
        // The CPU's shot moved white's ball and handed the turn back to white.
        Assert.NotEqual(bianca, gc.PallaBianca.transform.position);
        Assert.Same(gc.PlayerBianco, gc.CurrentPlayer);
    }

    [Fact]
    public void MatchEndsAtSixtyOneAndNewGameRestarts()
    {
        // From 59 a scoring shot ends the match. After 50 frames nothing is striking but the state
        // stays StrikingState, and the strike button starts a new game from zero with ball in
        // hand.
        gc.PlayerBianco.Points = 59;
        Tira(0.5f, -6f, 0.5f, -3f, -4f, 5f, 0f, 1f);
        Assert.True(gc.gameOver);
        Assert.Equal("Game Over\nIl vincitore e' Player 1", Testo(gc.winnerMessage));
        Assert.True(Visibile(gc.winnerMessage));
        Comando("frames 50");
        Assert.False(gc.isStriking);
        Assert.IsType<StrikingState>(gc.currentState);
        Comando("click strikeButton");
        Assert.Equal(0, gc.PlayerBianco.Points);
        Assert.IsType<PallaInManoState>(gc.currentState);
        Assert.False(Visibile(gc.winnerMessage));
    }

    [Fact]
    public void PracticeModeLetsTheSecondPlayerShoot()
    {
        Comando("click btnMenu");
        // In practice mode the CPU stays quiet: yellow's ball waits, and the first press of the
        // button strikes it.
        Comando("toggle modalitaPraticaToggle");
        Comando("click btnChiudiMenu");
        Tira(-3f, -6f, 3f, 6f, 4f, -8f, 0f, 1f);
        Vector3 gialla = gc.PallaGialla.transform.position;
        Comando("frames 20");
        Assert.False(Visibile(gc.stoPensandoMessage));
        Assert.Equal(gialla, gc.PallaGialla.transform.position);
        Comando("click strikeButton");
        Assert.IsType<StrikingState>(gc.currentState);
        Assert.NotEqual(gialla, gc.PallaGialla.transform.position);
    }

    [Fact]
    public void ABankShotEndsAlikeAfterAShotThatStoppedShortOfYellow()
    {
        // 1 vs 1: white stops short of yellow, yellow plays, then white's bank shot with follow
        // must end where the same shot ends as the first of a game.
        Comando("click btnMenu");
        Comando("toggle modalitaPraticaToggle");
        Comando("click btnChiudiMenu");
        Tira(-3f, -6f, -3f, -2f, 4f, -8f, 0f, 1f, 6.4f);
        // The last shot is played once after two earlier shots and once from a fresh start, and
        // white must end exactly alike both times.
        Colpo(-3f, -6f, 3f, 6f, 4f, -8f, 0f, -1f, 5f);
        // The follow is set just before each run of the last shot, because spin is cleared after
        // every shot.
        gc.spinY = 0.6f;
        Colpo(2f, 6f, -4f, -8f, 4f, -8f, -0.5f, 1f, 40f);
        Vector3 bianca = gc.PallaBianca.transform.position;
        // A new start gives the same shot a clean table.
        gc = Avvia();
        gc.spinY = 0.6f;
        Tira(2f, 6f, -4f, -8f, 4f, -8f, -0.5f, 1f, 40f);
        Assert.Equal(gc.PallaBianca.transform.position, bianca);
    }

    [Fact]
    public void OnlyTheStrikersBallTakesTheFollowAtACushion()
    {
        // White's follow drops to a third on leaving yellow; yellow's cushion leaves it there.
        Comando("click strikeButton");
        // White starts 3 units behind yellow on the same line and is shot straight up the table
        // with follow 0.6.
        gc.PallaBianca.transform.position = new Vector3(-3f, 0.25f, 2f);
        gc.PallaGialla.transform.position = new Vector3(-3f, 0.25f, 5f);
        gc.strikeDirection = Vector3.forward;
        gc.spinY = 0.6f;
        Comando("click strikeButton");
        // Frames run until yellow comes back off the far cushion, seen as its z speed turning
        // negative, with 500 frames at most.
        for (int i = 0; i < 500 && gc.PallaGialla.GetComponent<Rigidbody>().velocity.z >= 0f; i++)
            PlayerLoop.Frame();
        Assert.Equal(0.2f, gc.spinY, 4);
    }

    [Fact]
    public void TheCpusShotTakesTheSpinAtItsFirstCushionAfterYellowBounced()
    {
        // White sends yellow off three cushions; the spin set while the CPU thinks is used at once.
        Tira(3f, 6f, 4.5f, 9f, -4f, 5f, 1f, 2f, 100f);
        // The spin is chosen while the CPU is still thinking.
        Comando("click btnEffetto");
        Comando("spin 700 960");
        Comando("click btnChiudiEffetto");
        float effetto = gc.spinX;
        for (int i = 0; i < 50 && !gc.isStriking; i++)
            PlayerLoop.Frame();
        // Frames run until the spin changes or the shot ends; the assertion passes only if the
        // spin changed while the shot was still running.
        while (gc.isStriking && gc.spinX == effetto)
            PlayerLoop.Frame();
        Assert.True(gc.isStriking);
    }

    [Fact]
    public void GorizianaPutsUpNinePins()
    {
        Comando("click btnMenu");
        Comando("toggle gorizianaToggle");
        // Goriziana makes all nine pins active: the red one and white 1 to 8.
        Assert.All(new[] { gc.BirilloRosso, gc.BirilloBianco1, gc.BirilloBianco2, gc.BirilloBianco3, gc.BirilloBianco4,
            gc.BirilloBianco5, gc.BirilloBianco6, gc.BirilloBianco7, gc.BirilloBianco8 }, b => Assert.True(b.activeInHierarchy));
    }

    [Fact]
    public void LoginPanelHidesTheStudyMessageUntilItIsClosed()
    {
        Comando("click btnMenu");
        Comando("toggle modalitaStudioToggle");
        Comando("click btnChiudiMenu");
        // The study message is hidden while the login panel is open and must come back when the
        // panel closes.
        Comando("click btnLogin");
        Assert.True(gc.pannelloLogin.activeSelf);
        Assert.False(Visibile(gc.modStudioMessage));
        Comando("click btnChiudiLogin");
        Assert.False(gc.pannelloLogin.activeSelf);
        Assert.True(Visibile(gc.modStudioMessage));
    }

    [Fact]
    public void StudyModePlacesTheBallsShootsAndPutsThemBack()
    {
        Comando("click btnMenu");
        Comando("toggle modalitaStudioToggle");
        Comando("click btnChiudiMenu");
        Assert.IsType<ModalitaStudioState>(gc.currentState);
        Assert.True(Visibile(gc.modStudioMessage));
        Assert.False(Visibile(gc.pallaInManoMessage));
        // The tap selects yellow, so the drag of 100 moves it from x = 0 to x = 1, the same scale
        // as the ball in hand.
        Comando("tap PallaGialla");
        Comando("drag 100 0");
        Vector3 gialla = gc.PallaGialla.transform.position;
        Assert.Equal(1f, gialla.x, 3);
        Comando("click strikeButton");
        Assert.IsType<WaitingForStrikeState>(gc.currentState);
        Vector3 bianca = gc.PallaBianca.transform.position;
        // White is aimed at the origin, where the red pin is put back after the shot.
        gc.strikeDirection = new Vector3(-bianca.x, 0f, -bianca.z);
        Comando("click strikeButton");
        Assert.IsType<StrikingState>(gc.currentState);
        FinoAFineTiro();
        // Right after the shot the pin is still where it was knocked. Two frames later study mode
        // has put the pins and balls back, scored no points and kept white to play.
        Assert.NotEqual(Vector3.zero, gc.BirilloRosso.transform.position);
        Comando("frames 2");
        Assert.Equal(Vector3.zero, gc.BirilloRosso.transform.position);
        Assert.True(gc.BirilloRosso.activeInHierarchy);
        Assert.Equal(bianca, gc.PallaBianca.transform.position);
        Assert.Equal(gialla, gc.PallaGialla.transform.position);
        Assert.Equal(0, gc.PlayerBianco.Points + gc.PlayerGiallo.Points);
        Assert.Same(gc.PlayerBianco, gc.CurrentPlayer);
    }
}
