// The host's part of starting the game: the scene that the scripts look up, built in code with blank
// placeholder art (empty objects and named sprites) in place of Unity's scene file and prefabs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Only builds the objects; no Start or Update runs on any script until the host plays frames
    /// through Loop.Play.
    /// </summary>
    public static void Build()
    {
        Loop.NewScene();
        // Made right after NewScene cleared Camera.main, so this is the first Camera constructed
        // and becomes Camera.main; Menu and Tools hang on it and are reached through it.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(Menu), typeof(Tools));

        var prefabs = new GameObject("prefabs");
        // The templates sit under an inactive parent, so Loop.Play runs nothing on them and
        // GameObject.Find cannot reach them. Each template keeps activeSelf true, so a copy made
        // elsewhere by Instantiate is active.
        prefabs.SetActive(false);
        var tools = camera.GetComponent<Tools>();
        // Fifteen ball templates named ball1 to ball15, so balls[0] is ball1.
        tools.balls = Enumerable.Range(1, 15).Select(i => Child(prefabs, $"ball{i}", typeof(Ball))).ToArray();
        tools.entries = Enumerable.Range(1, 4).Select(i =>
        {
            // Each entry is an Image with a Text child and three star images, star1 to star3.
            var entry = Child(prefabs, $"entry{i}", typeof(Image));
            Child(entry, "Text", typeof(Text));
            for (var k = 1; k <= 3; k++)
                Child(entry, $"star{k}", typeof(Image));
            return entry;
        }).ToArray();
        tools.boxGround = Child(prefabs, "boxGround");
        tools.boxWall = Child(prefabs, "boxWall");
        tools.grassDesk = Child(prefabs, "grassDesk");
        tools.rockGround = Child(prefabs, "rockGround");
        tools.dirt = Child(prefabs, "dirt");
        tools.iceDesk = Child(prefabs, "iceDesk");
        tools.iceWall = Child(prefabs, "iceWall");
        tools.ice = Child(prefabs, "ice");
        tools.hexGround = Child(prefabs, "hexGround");
        tools.sandDesk = Child(prefabs, "sandDesk");
        tools.sandWall = Child(prefabs, "sandWall");
        tools.track = Child(prefabs, "track");
        // Sixteen icons, ballIcon0 to ballIcon15, so here index i is icon i, unlike balls above,
        // where index i is ball i + 1.
        tools.balls2D = Enumerable.Range(0, 16).Select(i => new Sprite { name = $"ballIcon{i}" }).ToArray();
        tools.vortices = Enumerable.Range(1, 7).Select(i => new Sprite { name = $"vortex{i}" }).ToArray();
        tools.starOn = new Sprite { name = "starOn" };
        tools.starOff = new Sprite { name = "starOff" };
        tools.starNull = new Sprite { name = "starNull" };

        var menu = camera.GetComponent<Menu>();
        var menuUI = menu.menuUI = new GameObject("menuUI", typeof(ChapterView));
        var longPanel = Child(menuUI, "longPanel", typeof(ChapterCarousel));
        // Chapters are 1080 apart at (i - 2) * 1080: chapter1 at -1080, chapter2 at 0, chapter5 at
        // 3240. With the panel at 2160, chapter1's position is 1080 and chapter2's is 2160.
        longPanel.transform.localPosition = new Vector3(2160, 0, 0);
        for (var i = 1; i <= 5; i++)
            Child(longPanel, $"chapter{i}").transform.localPosition = new Vector3((i - 2) * 1080, 0, 0);
        var carousel = longPanel.GetComponent<ChapterCarousel>();
        carousel.chapterView = menuUI.GetComponent<ChapterView>();
        // Adding a RectTransform swaps out the indicator's Transform in place and keeps its
        // parent, so the carousel holds the object's own transform.
        carousel.indicator = Child(menuUI, "indicator").AddComponent<RectTransform>();
        menu.starText = Child(menuUI, "starText", typeof(Text)).GetComponent<Text>();
        menu.mini1Text = Child(menuUI, "mini1Text", typeof(Text)).GetComponent<Text>();
        menu.mini2Text = Child(menuUI, "mini2Text", typeof(Text)).GetComponent<Text>();
        Child(menuUI, "mini1", typeof(Button));
        Child(menuUI, "mini2", typeof(Button));
        var left = Button(menuUI, "left", carousel.Left);
        var right = Button(menuUI, "right", carousel.Right);
        // ChapterView.ShowChapter toggles these two, and they stay hidden until it is called with
        // a page above 1.
        carousel.chapterView.basicObjects = new[] { left, right };
        left.SetActive(false);
        right.SetActive(false);
        // A click through the host calls the carousel's or menu's method directly; mini1, mini2
        // and the gameUI buttons get no listener here.
        Button(menuUI, "start", carousel.Start_Click);
        Button(menuUI, "tap", menu.Tap);
        Button(menuUI, "quit", menu.Quit);

        var gameUI = menu.gameUI = new GameObject("gameUI", typeof(GameUI));
        foreach (var name in new[] { "title", "moveText", "message" })
            Child(gameUI, name, typeof(Text));
        Child(gameUI, "process");
        foreach (var name in new[] { "menu", "undo", "restart" })
            Child(gameUI, name, typeof(Button));
        var gameOver = Child(gameUI, "gameOver");
        for (var i = 1; i <= 3; i++)
        {
            Child(gameOver, $"text{i}", typeof(Text));
            Child(gameOver, $"star{i}", typeof(Image));
            Child(gameOver, $"button{i}", typeof(Button));
        }
        var gameOverMini = Child(gameUI, "gameOverMini");
        for (var i = 1; i <= 2; i++)
        {
            Child(gameOverMini, $"text{i}", typeof(Text));
            Child(gameOverMini, $"button{i}", typeof(Button));
        }
        // Both result panels and the whole gameUI start inactive, so show prints nothing from them
        // and Loop.Play runs no script under them until something activates them.
        gameOver.SetActive(false);
        gameOverMini.SetActive(false);
        gameUI.SetActive(false);
    }

    /// <summary>
    /// new GameObject first adds the object to the scene roots, and SetParent without
    /// worldPositionStays takes it off them and keeps its zero local position. So only the camera,
    /// prefabs, menuUI and gameUI stay roots.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>A button wired in the scene, as Unity's inspector would.</summary>
    static GameObject Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        var button = Child(parent, name, typeof(Button));
        button.GetComponent<Button>().onClick.AddListener(onClick);
        return button;
    }
}
