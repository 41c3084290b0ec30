using Xunit;

/// <summary>
/// The scoring rules, each case a shot played on the table by white.
/// </summary>
public class PunteggioTests : ScenaTest
{
    [Theory]
    // Valid: white hits yellow, which knocks white pin 3 alone: 2 to white.
    [InlineData(0.5f, -6f, 0.5f, -3f, -4f, 5f, 0f, 1f, false, 2, 0)]
    // Miss: 2 to the opponent.
    [InlineData(-3f, -6f, 3f, 6f, 4f, -8f, 0f, 1f, false, 0, 2)]
    // Valid: yellow knocks the red pin alone: 10.
    [InlineData(-3f, -3f, -1.5f, -1.5f, 4f, -8f, 1f, 1f, false, 10, 0)]
    // Foul: white's own ball knocks the red pin, alone: the 10 go to the opponent.
    [InlineData(-3f, -3f, 4f, 8f, 4f, -8f, 1f, 1f, false, 0, 10)]
    // Valid: yellow touches Pallino: 3.
    [InlineData(-3f, -6f, -3f, -3f, -3f, 0f, 0f, 1f, false, 3, 0)]
    // Foul: white touches Pallino first (4), so the 4 go to the opponent.
    [InlineData(-3f, -6f, -3f, 0f, -3f, -3f, 0f, 1f, false, 0, 4)]
    // Goriziana: yellow knocks inner white pin 3 alone: 8.
    [InlineData(0.5f, -6f, 0.5f, -3f, -4f, 5f, 0f, 1f, true, 8, 0)]
    // Goriziana: yellow knocks outer white pin 7 alone: 2.
    [InlineData(1.1f, -6f, 1.1f, -3f, -4f, 5f, 0f, 1f, true, 2, 0)]
    // Goriziana: yellow knocks the red pin alone: 30.
    [InlineData(-3f, -3f, -1.5f, -1.5f, 4f, -8f, 1f, 1f, true, 30, 0)]
    // Goriziana: white meets a cushion before yellow, which touches Pallino: 3 doubled.
    [InlineData(-3f, -10f, -3f, -6f, -3f, -2f, 0f, -1f, true, 6, 0)]
    public void ShotIsScoredByTheRules(float bx, float bz, float gx, float gz, float px, float pz, float dx, float dz,
        bool goriziana, int puntiBianco, int puntiGiallo)
    {
        if (goriziana)
            gc.gorizianaToggle.isOn = true;
        Tira(bx, bz, gx, gz, px, pz, dx, dz);
        Assert.Equal(puntiBianco, gc.PlayerBianco.Points);
        Assert.Equal(puntiGiallo, gc.PlayerGiallo.Points);
    }
}
