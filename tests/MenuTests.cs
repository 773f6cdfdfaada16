/*
 * Checks the main menu: how start-up treats the save's version, which level buttons it makes
 * pressable, the stars and best scores it shows, how the chapter carousel moves and what it stores
 * in last_chapter, and the tap and quit buttons when the program runs from standard input through
 * Host.Main. Each test writes PlayerPrefs before its first command, so the menu meets that save
 * when it starts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void StartWipesAnOldSaveAndOpensTheFirstThreeLevelsOfEachChapter()
    {
        // With version 15 the save is dropped: a0_5, though written here, is gone after start-up,
        // and every star count and best score starts at 0.
        PlayerPrefs.SetInt("version", 15);
        PlayerPrefs.SetInt("a0_5", 3 << 16 | 20);
        var menu = Run("wait 0.1", "show");
        // All 60 level buttons carry a one-based label, while their names are zero-based.
        for (var chapter = 1; chapter <= 4; chapter++)
            for (var level = 1; level <= 15; level++)
                Assert.Contains($"menuUI/longPanel/chapter{chapter}/{level - 1}/Text: {level}\n", menu);
        Assert.Contains("menuUI/starText: 0/180\nmenuUI/mini1Text: 最高分: 0\nmenuUI/mini2Text: 最高分: 0\n", menu);
        Assert.Contains("menuUI/longPanel/chapter1/5/star1: [starNull]\n", menu);
        Assert.False(PlayerPrefs.HasKey("a0_5"));
        // An empty save opens only the first three levels of a chapter, so button 3 (level 4)
        // refuses and button 2 opens level 2 - 3.
        Assert.Equal("menuUI/longPanel/chapter2/3 cannot be pressed now\n", Run("click menuUI/longPanel/chapter2/3"));
        Assert.Contains("gameUI/title: 关卡2 - 3\n", Run("click menuUI/longPanel/chapter2/2", "wait 0.1", "show"));
    }

    [Fact]
    public void StartShowsTheStarsUnlockedLevelsAndBestScoresOfTheSave()
    {
        PlayerPrefs.SetInt("version", 16);
        // The menu shows the high part of each save value as stars and sums them: 4 << 16 lights
        // all three stars of level 1, 2 << 16 lights two of level 2, and 3 + 2 = 5 of 180. Keys
        // set to 0 open levels 3 to 5 without stars, so button 4 opens level 2 - 5 while level 6
        // shows starNull.
        PlayerPrefs.SetInt("a1_0", 4 << 16 | 12);
        PlayerPrefs.SetInt("a1_1", 2 << 16 | 15);
        foreach (var level in new[] { 2, 3, 4 })
            PlayerPrefs.SetInt($"a1_{level}", 0);
        PlayerPrefs.SetInt("mini2", 7);
        var menu = Run("wait 0.1", "show");
        Assert.Contains("menuUI/starText: 5/180\n", menu);
        Assert.Contains("menuUI/mini2Text: 最高分: 7\n", menu);
        Assert.Contains("chapter2/0/star3: [starOn]\n", menu);
        Assert.Contains("chapter2/1/star2: [starOn]\nmenuUI/longPanel/chapter2/1/star3: [starOff]\n", menu);
        Assert.Contains("chapter2/5/star1: [starNull]\n", menu);
        Assert.Contains("gameUI/title: 关卡2 - 5\n", Run("click menuUI/longPanel/chapter2/4", "wait 0.1", "show"));
    }

    [Fact]
    public void CarouselSettlesOnPagesAndStartGoesToTheLastChapterSeen()
    {
        // One page is 1080 in panel x, and the asserted pairs fit chapter n settling at (3 − n) ×
        // 1080, for example last_chapter 2 at 1080 and 4 at −1080.
        var panel = GameObject.Find("longPanel").transform;
        var indicator = GameObject.Find("indicator").transform;
        // A page button pressed before the carousel has ever moved still turns the page.
        Run("wait 0.1");
        GameObject.Find("menuUI").transform.Find("left").gameObject.SetActive(true);
        Run("click menuUI/left", "wait 1");
        Assert.Equal(3240, panel.localPosition.x);
        Run("click menuUI/start", "wait 1");
        Assert.Equal(1080, panel.localPosition.x);
        Assert.Equal(2, PlayerPrefs.GetInt("last_chapter"));
        Assert.NotNull(GameObject.Find("left"));

        // Five right presses, four of them without a wait between, leave the panel at −3240 and
        // the indicator at −420.
        Run("click menuUI/right", "click menuUI/right", "click menuUI/right", "click menuUI/right", "wait 2", "click menuUI/right", "wait 1");
        Assert.Equal(-3240, panel.localPosition.x);
        Assert.Equal(-420, indicator.localPosition.x);

        // The swipe value sets how far the panel travels: 2000 moves two pages from −3240 and 3000
        // moves three from −1080, but 2000 moves only one page from 2160, stopping at 3240.
        Run("swipe menuUI/longPanel 2000", "wait 1");
        Assert.Equal(-1080, panel.localPosition.x);
        Assert.Equal(4, PlayerPrefs.GetInt("last_chapter"));

        Run("swipe menuUI/longPanel 3000", "wait 1");
        Assert.Equal(2160, panel.localPosition.x);
        Assert.Null(GameObject.Find("left"));
        Run("swipe menuUI/longPanel 2000", "wait 1");
        Assert.Equal(3240, panel.localPosition.x);

        Run("click menuUI/start", "wait 1", "click menuUI/left", "wait 1");
        Assert.Equal(0, panel.localPosition.x);
        Assert.Equal(3, PlayerPrefs.GetInt("last_chapter"));
    }

    [Fact]
    public void TapPrintsItsAddressAndQuitEndsTheProgram()
    {
        // Host.Main reads commands from Console.In and prints to Console.Out, so both are swapped
        // for string ones and restored in finally even if Main throws.
        var (output, input) = (Console.Out, Console.In);
        var printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetIn(new StringReader("wait 0.1\nclick menuUI/tap\nclick menuUI/quit\nshow\n"));
        try
        {
            Host.Main();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetIn(input);
        }
        // The whole output is the single OpenURL line that tap prints; nothing from show follows
        // it, so quit ended Main before that line was read.
        Assert.Equal("OpenURL: https://www.taptap.com/app/APP_ID/topic\n", printed.ToString());
    }
}
