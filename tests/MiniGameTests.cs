/*
 * Plays both mini-games from the menu: a seeded board is cleared with known moves, a new board
 * follows, and the clock is run down to the game-over panel and the saved best score. Other tests
 * generate many boards, find a move CanMove rejects, probe NextPos at the board's edge, and
 * compare the board after undo and restart. Open seeds Random after the menu's first wait and
 * before the mini-game's button, so the seed decides the board.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test seeds the random numbers so the mini-game generates a board whose solution is known.
/// </summary>
public class MiniGameTests : Play
{
    /// <summary>
    /// Returns the mini-game component on the main camera so tests can call its methods directly.
    /// </summary>
    static AbstractMiniGame Open(int mini, int seed)
    {
        Run("wait 0.1");
        Random.InitState(seed);
        Run($"click menuUI/mini{mini}", "wait 0.1");
        return Camera.main.GetComponent<AbstractMiniGame>();
    }

    /// <summary>
    /// Counts the lines in show that describe a ball with a cell.
    /// </summary>
    static int BallsOnTheBoard(string show) => Regex.Matches(show, @": ball \d+ at \(").Count;

    /// <summary>Clears the first board with the moves, then lets the time run out.</summary>
    static void ClearThenRunOutOfTime(int mini, string rule, params (int x, int z, string direction)[] moves)
    {
        var board = Show();
        Assert.Contains($"gameUI/message: {rule}\n", board);
        Assert.InRange(BallsOnTheBoard(board), 6, 9);
        foreach (var (x, z, direction) in moves)
            Drag(x, z, direction);
        var next = Show();
        Assert.Contains("gameUI/message: 当前分数 : 1\n", next);
        // Score 1 and a fresh board of 6 to 9 balls show that the clear brought a new board.
        Assert.InRange(BallsOnTheBoard(next), 6, 9);

        var timer = GameObject.Find("moveText").GetComponent<Text>();
        // The wait is the remaining time less 10: if show reads 时间 : 115, the test waits 105, and
        // the timer must then read 10 in red.
        Run($"wait {int.Parse(Regex.Match(next, @"时间 : (\d+)").Groups[1].Value) - 10}");
        Assert.Equal("时间 : 10", timer.text);
        Assert.Equal(Color.red, timer.color);
        var over = Run("wait 10", "show");
        // Running out the last 10 seconds opens the panel with score and best both 1, and saves
        // the best under mini1 or mini2.
        Assert.Contains("gameUI/gameOverMini/text1: 得分 : 1\ngameUI/gameOverMini/text2: 最高分 : 1\n", over);
        Assert.Equal(1, PlayerPrefs.GetInt($"mini{mini}"));
    }

    [Fact]
    public void Mini1LeavesOneBallForANewBoardAndSavesTheBest()
    {
        Open(1, 15);
        ClearThenRunOutOfTime(1, "利用碰撞使场上只剩一个球即可获胜\n(非8号球撞不动8号球)",
            (5, 1, UpLeft), (3, 6, Right), (6, 1, UpLeft), (5, 3, UpLeft), (5, 4, UpRight));
        // Button1 returns to the menu, which shows the new best.
        Assert.Contains("menuUI/mini1Text: 最高分: 1\n", Run("click gameUI/gameOverMini/button1", "show"));
    }

    [Fact]
    public void Mini2WantsTheLastBallOnTheVortexAndStartsAgain()
    {
        var game = Open(2, 1);
        // ParseDirection maps the diagonal vector (1,0,1) to direction 0.
        Assert.Equal(0, game.ParseDirection(new Vector3(1, 0, 1)));
        ClearThenRunOutOfTime(2, "本模式中最后一个球必须在漩涡上",
            (4, 2, Up), (1, 5, Right), (6, 8, Down), (6, 6, Left), (6, 9, Left), (5, 9, Down));
        // Button2 starts the mini-game again with the timer at 120, the score at 0 and a vortex on
        // the board.
        var again = Run("click gameUI/gameOverMini/button2", "show");
        Assert.Contains("gameUI/moveText: 时间 : 120\ngameUI/message: 当前分数 : 0\n", again);
        Assert.DoesNotContain("gameOverMini", again);
        Assert.NotNull(GameObject.Find("vortex"));
    }

    [Fact]
    public void EveryGeneratedBoardHoldsSixToNineBalls()
    {
        var game = Open(1, 1);
        for (var board = 0; board < 1000; board++)
        {
            // Counts active root objects that carry a Ball, so balls removed by collision are not
            // counted.
            Assert.InRange(Loop.roots.Count(root => root.activeSelf && root.GetComponent<Ball>() != null), 6, 9);
            game.NextLevel();
        }
    }

    [Fact]
    public void AMoveThatCannotBeMadeIsRefusedAndUndoOrRestartTakesBackAStrike()
    {
        var game = Open(1, 15);
        var board = Show();
        // The ball lines are kept so that the board after undo and after restart can be compared
        // with them exactly.
        var balls = Regex.Matches(board, @"^\d+: ball .*$", RegexOptions.Multiline).Select(ball => ball.Value).ToList();
        // The array's order follows CanMove's direction index, so directions[dir] is the vector
        // for dir.
        var directions = new[] { Right, Left, UpRight, DownLeft, UpLeft, DownRight };
        // Group 1 is the index drag takes and group 2 the ball's pos; the query takes the first
        // ball and direction that CanMove rejects.
        var refused = Regex.Matches(board, @"^(\d+): ball \d+ at \S+ pos (\d+)", RegexOptions.Multiline)
            .SelectMany(ball => Enumerable.Range(0, 6).Where(dir => !game.CanMove(int.Parse(ball.Groups[2].Value), dir))
                .Select(dir => $"drag {ball.Groups[1].Value} {directions[dir]}"))
            .First();
        Assert.Contains("gameUI/message: 此方向无法移动\n", Run(refused, "wait 1", "show"));
        // Diagonal neighbours on the board's edge: up-left from (0,1) and up-right from (1,0).
        Assert.Equal((16, 9, -1), (game.NextPos(8, 4), game.NextPos(1, 2), game.NextPos(16, 4)));

        // UpLeft from (5,1) knocks one ball off, leaving one ball fewer.
        Drag(5, 1, UpLeft);
        Assert.Equal(balls.Count - 1, BallsOnTheBoard(Show()));
        foreach (var button in new[] { "undo", "restart" })
        {
            // Each button must bring back the original balls, and the drag is made again so the
            // next button also has a move to take back.
            Run($"click gameUI/{button}", "wait 1");
            Assert.Equal(balls, Regex.Matches(Show(), @"^\d+: ball .*$", RegexOptions.Multiline).Select(ball => ball.Value));
            Drag(5, 1, UpLeft);
        }
    }
}
