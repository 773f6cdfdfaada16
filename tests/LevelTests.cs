/*
 * Plays the first level of each of the four chapters to a clear through the example's commands,
 * then checks single board rules: blocked and diagonal drags, undo and restart, dirt, ice, a ball
 * falling off the edge, balls that roll together, and boards of other shapes. Open reaches a level
 * from the menu, and Clear adds the checks every clear shares. Each test starts from the empty
 * save that Play's constructor leaves, so a test that needs a level past the first three of a
 * chapter writes its save key first; a value of 0 is enough to make that button pressable.
 */
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
    /// <summary>
    /// Level buttons are named by zero-based index, so level 1 of chapter 3 is clicked as
    /// menuUI/longPanel/chapter3/0.
    /// </summary>
    static string Open(int chapter, int level)
    {
        return Run("wait 0.1", $"click menuUI/longPanel/chapter{chapter}/{level - 1}", "wait 0.1", "show");
    }

    /// <summary>Clears level 1 of the chapter with the moves, each a ball's cell and a direction.</summary>
    static void Clear(int chapter, int optimal, params (int x, int z, string direction)[] moves)
    {
        // The first ball icon is present before the moves and absent after them, and that absence
        // is what marks the board as cleared here.
        Assert.Contains("[ballIcon0]", Open(chapter, 1));
        foreach (var (x, z, direction) in moves)
            Drag(x, z, direction);
        var end = Show();
        Assert.DoesNotContain("[ballIcon0]", end);
        // The move count, the personal best and the optimum text must all equal optimal, so the
        // moves given must be an optimal solution, which lights the third star.
        Assert.Contains($"gameUI/gameOver/text1: 步数 : {optimal}\n", end);
        Assert.Contains($"gameUI/gameOver/text2: 个人最好 : {optimal}\n", end);
        Assert.Contains($"gameUI/gameOver/text3: 最优解 : {optimal}\n", end);
        Assert.Contains("gameUI/gameOver/star3: [starOn]\n", end);
        // The save packs two values in one int, with the move count in the low 16 bits: for
        // chapter 1 with optimal 5, key a0_0 holds 4 << 16 | 5 = 262149. The key uses the
        // zero-based chapter and level.
        Assert.Equal(4 << 16 | optimal, PlayerPrefs.GetInt($"a{chapter - 1}_0"));
    }

    [Fact]
    public void Chapter1Level1ClearsAndTheMenuCountsItsStars()
    {
        Clear(1, 5, (1, 4, Right), (3, 4, Down), (4, 4, Left), (3, 1, Up), (1, 4, Right));
        var menu = Run("click gameUI/gameOver/button1", "show");
        // 180 is 4 chapters × 15 levels × 3 stars.
        Assert.Contains("menuUI/starText: 3/180\n", menu);
        Assert.Contains("menuUI/longPanel/chapter1/0/star3: [starOn]\n", menu);
        // Clearing level 1 opens level 4 (button 3), while level 5 (button 4) stays locked.
        Assert.Equal("menuUI/longPanel/chapter1/4 cannot be pressed now\n", Run("click menuUI/longPanel/chapter1/4"));
        Assert.Contains("gameUI/title: 关卡1 - 4\n", Run("click menuUI/longPanel/chapter1/3", "wait 0.1", "show"));
    }

    [Fact]
    public void Chapter2Level1ClearsAndRestartsFromTheGameOverPanel()
    {
        Clear(2, 12, (1, 6, Right), (4, 6, Down), (4, 5, Left), (1, 7, Down), (1, 6, Right), (4, 6, Down),
            (4, 5, Left), (2, 5, Down), (2, 1, Left), (1, 5, Down), (1, 1, Up), (1, 3, Right));
        // Button2 on the game-over panel replays the same level: the panel goes, the count is 0
        // again, and a ball stands again on (1,7), where the fourth move started.
        var again = Run("click gameUI/gameOver/button2", "wait 0.1", "show");
        Assert.DoesNotContain("gameOver", again);
        Assert.Contains("gameUI/moveText: 步数 : 0\n", again);
        BallAt(1, 7);
    }

    [Fact]
    public void Chapter3Level1Clears()
    {
        Clear(3, 9, (9, 10, Left), (6, 10, Left), (6, 13, Down), (3, 10, Right), (6, 7, Up), (6, 10, Up),
            (7, 10, Left), (6, 13, Down), (3, 10, Right));
    }

    [Fact]
    public void Chapter4Level1ClearsAndNextOpensLevel2()
    {
        // Chapter 4 uses the diagonal vectors from Play as well as Left and Right.
        Clear(4, 6, (4, 1, Left), (2, 1, UpRight), (1, 1, Right), (4, 1, UpLeft), (4, 2, DownLeft), (3, 1, UpLeft));
        // Button3 opens the next level, here 4 - 2, with a fresh count.
        var next = Run("click gameUI/gameOver/button3", "wait 0.1", "show");
        Assert.Contains("gameUI/title: 关卡4 - 2\ngameUI/moveText: 步数 : 0\n", next);
        Assert.DoesNotContain("gameOver", next);
    }

    [Fact]
    public void BlockedAndDiagonalDragsCountNoMove()
    {
        Open(1, 1);
        // Right from (4,4) is blocked, and "1 1" is a diagonal this board does not take; neither
        // counts as a move, and the ball stays put.
        Drag(4, 4, Right);
        Drag(4, 4, "1 1");
        Assert.Contains("gameUI/moveText: 步数 : 0\n", Show());
        BallAt(4, 4);
    }

    [Fact]
    public void UndoTakesBackOneMoveAndRestartTheLevel()
    {
        Open(1, 1);
        Drag(1, 4, Right);
        Drag(3, 4, Down);
        // Undo after two moves leaves the count at 1 and puts the second move's ball back on
        // (3,4); restart then takes back the rest.
        Assert.Contains("gameUI/moveText: 步数 : 1\n", Run("click gameUI/undo", "show"));
        BallAt(3, 4);
        Assert.Contains("gameUI/moveText: 步数 : 0\n", Run("click gameUI/restart", "show"));
        BallAt(1, 4);
    }

    [Fact]
    public void ABallInDirtCannotLeaveIt()
    {
        Open(2, 1);
        // The downward drag stops on (1,4), which holds dirt, so the upward drag from there is
        // ignored and the count stays 1.
        Drag(1, 6, Down);
        Drag(1, 4, Up);
        Assert.Contains("gameUI/moveText: 步数 : 1\n", Show());
        BallAt(1, 4);
    }

    [Fact]
    public void IceThatStopsABallBreaksAndUndoBringsItBack()
    {
        Open(3, 1);
        Drag(6, 10, Left);
        // The ball rolling down from (6,13) stops on (6,7), beside the ice at (6,6), which show
        // then lists as inactive; undo restores both the ice and the ball.
        Drag(6, 13, Down);
        BallAt(6, 7);
        Assert.Contains("ice at (6,6) pos 78 active False\n", Show());
        Assert.Contains("ice at (6,6) pos 78 active True\n", Run("click gameUI/undo", "show"));
        BallAt(6, 13);
    }

    [Fact]
    public void ABallOnTheEdgeFallsOffAndTheBoardWaitsForUndo()
    {
        Open(3, 1);
        Drag(9, 10, Right);
        // The ball dragged right from (9,10) falls off. The next drag is sent with a shorter wait,
        // and the count staying at 1 shows it was ignored until undo, after which the same drag
        // rolls to (3,10).
        Run($"drag {BallAt(6, 10)} {Left}", "wait 1");
        Assert.Contains("gameUI/moveText: 步数 : 1\n", Show());
        Assert.Contains("gameUI/moveText: 步数 : 0\n", Run("click gameUI/undo", "show"));
        BallAt(9, 10);
        Drag(6, 10, Left);
        BallAt(3, 10);
    }

    [Fact]
    public void BallsOfOneNumberRollTogetherAndUndoTogether()
    {
        // Version 16 keeps the save instead of wiping it, and a2_14 at 0 makes chapter 3's
        // fifteenth level pressable.
        PlayerPrefs.SetInt("version", 16);
        PlayerPrefs.SetInt("a2_14", 0);
        Open(3, 15);
        Drag(4, 10, Left);
        // After the drag both (3,10) and (4,10) hold balls, and undo puts one back on (5,10), so
        // the ball from (5,10) moved with the one dragged.
        BallAt(3, 10);
        BallAt(4, 10);
        Run("click gameUI/undo");
        BallAt(5, 10);
    }

    [Fact]
    public void HexagonAndRhombusBoardsEndAtTheirShapesEdges()
    {
        PlayerPrefs.SetInt("version", 16);
        // a3_6 and a3_9 open levels 7 and 10 of chapter 4.
        PlayerPrefs.SetInt("a3_6", 0);
        PlayerPrefs.SetInt("a3_9", 0);
        Open(4, 7);
        Drag(4, 1, Right);
        Drag(4, 1, UpRight);
        // Right from (4,1) is refused at the shape's edge while UpRight rolls to (7,4), so the
        // count reads 1 after both drags.
        Assert.Contains("gameUI/moveText: 步数 : 1\n", Show());
        BallAt(7, 4);
        Run("click gameUI/menu");
        Open(4, 10);
        Drag(5, 9, DownRight);
        BallAt(5, 5);
    }
}
