using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's state (scene, Camera.main, PlayerPrefs, time) is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins with an empty save and the example's scene, and plays it through the example's
/// commands, reading what show prints.
/// </summary>
public abstract class Play
{
    protected const string Right = "1 0", Left = "-1 0", Up = "0 1", Down = "0 -1";
    protected const string UpRight = "0.5 0.87", DownLeft = "-0.5 -0.87", UpLeft = "-0.5 0.87", DownRight = "0.5 -0.87";

    protected Play()
    {
        PlayerPrefs.DeleteAll();
        GameScene.Build();
    }

    protected static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (var line in lines)
            Host.Run(line, output);
        return output.ToString();
    }

    protected static string Show() => Run("show");

    /// <summary>The index that drag takes for the ball on cell (x, z), from a new show.</summary>
    protected static string BallAt(int x, int z)
    {
        var ball = Regex.Match(Show(), $@"^(\d+): ball \d+ at \({x},{z}\)", RegexOptions.Multiline);
        Assert.True(ball.Success, $"no ball at ({x},{z})");
        return ball.Groups[1].Value;
    }

    /// <summary>Drags the ball on cell (x, z) and plays the roll out.</summary>
    protected static void Drag(int x, int z, string direction)
    {
        Run($"drag {BallAt(x, z)} {direction}", "wait 3");
    }
}
