/// <summary>
/// An online table as the server has it: the names in seat "1" (white) and seat "2"
/// (yellow), empty for a free seat, and the game, 0 for five-pin and anything else for Goriziana.
/// </summary>
public class Tavolo
{
    public string player1Name;
    public string player2Name;
    public int tipoGioco;
}
