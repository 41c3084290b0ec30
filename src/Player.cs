using System.Collections.Generic;

/// <summary>
/// One of the two players: the name shown on the scoreboard, the points, whether the CPU plays
/// for it, and the ball numbers it has collected.
/// </summary>
public class Player
{
    public bool isCPU;
    private readonly List<int> _biglieRaccolte = new List<int>();

    public Player(string name)
    {
        Name = name;
    }

    public string Name { get; set; }

    public int Points { get; set; }

    public void Collect(int ballNumber)
    {
        _biglieRaccolte.Add(ballNumber);
    }
}
