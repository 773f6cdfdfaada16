/*
 * Builds the level menu and switches between menu and game. Start clears saved progress when the
 * stored version is below 16, builds a 4 by 15 grid of level buttons, hooks them and the two mini
 * buttons to LoadGame, then shows stars. LoadGame attaches a game component to the main camera;
 * QuitGame removes it and refreshes stars only when needRefresh was set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu: MonoBehaviour {
    public bool needRefresh = false;
    public GameObject gameUI;
    public GameObject menuUI;
    public Text starText;
    public Text mini1Text;
    public Text mini2Text;
    GameObject[,] entries;

    void Start() {
        SetFOV(1);
        // GetInt gives 0 for a missing key, so a first launch also clears and stamps the version.
        if (PlayerPrefs.GetInt("version") < 16) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("version", 16);
            PlayerPrefs.Save();
        }
        var tools = Camera.main.GetComponent<Tools>();
        var chapters = new Transform[5];
        var longPanel = GameObject.Find("longPanel").transform;
        for (var i = 0; i < 5; i++) {
            chapters[i] = longPanel.Find($"chapter{i + 1}");
        }
        entries = new GameObject[4, 15];
        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < 15; j++) {
                entries[i, j] = Instantiate(tools.entries[i]);
                entries[i, j].transform.SetParent(chapters[i], false);
                // Four buttons per row, 240 apart, rows 200 apart; e.g. j = 5 sits at (-120, 160).
                entries[i, j].transform.localPosition = new Vector2(-360 + (j % 4) * 240, 360 - (j / 4) * 200);
                entries[i, j].GetComponentInChildren<Text>().text = $"{j + 1}";
                // Copies give each listener its own indices instead of the shared loop variables.
                var ii = i;
                var jj = j;
                entries[i, j].AddComponent<Button>().onClick.AddListener(() => {
                    LoadGame(ii, jj);
                });
            }
        }
        GameObject.Find("mini1").GetComponent<Button>().onClick.AddListener(() => {
            LoadGame(-1, 0);
        });
        GameObject.Find("mini2").GetComponent<Button>().onClick.AddListener(() => {
            LoadGame(-1, 1);
        });
        RefreshStar();
    }

    public void SetFOV(float scale) {
        // Scales by height over width relative to 16:9, so a 1080 by 1920 portrait screen keeps 60
        // * scale and taller screens widen the view.
        Camera.main.fieldOfView = 60 * scale * (float)Screen.height / Screen.width / (16f / 9);
    }

    void RefreshStar() {
        var count = 0;
        var tools = Camera.main.GetComponent<Tools>();
        for (var i = 0; i < 4; i++) {
            for (var j = 0; j < 15; j++) {
                var objs = entries[i, j].GetComponentsInChildren<Image>();
                // The first three levels are always open; later ones open once a result key
                // exists.
                if (j < 3 || PlayerPrefs.HasKey($"a{i}_{j}")) {
                    // Stars sit in the upper 16 bits; 4 tints them white but counts as 3, so the
                    // total peaks at 4 * 15 * 3 = 180.
                    var num = PlayerPrefs.GetInt($"a{i}_{j}") >> 16;
                    for (var k = 0; k < 3; k++) {
                        objs[k + 1].sprite = num > k ? tools.starOn : tools.starOff;
                        objs[k + 1].color = num == 4 ? Color.white : new Color(0.95f, 0.95f, 0.95f);
                    }
                    entries[i, j].GetComponent<Button>().enabled = true;
                    count += Mathf.Min(num, 3);
                } else {
                    for (var k = 0; k < 3; k++) {
                        objs[k + 1].sprite = tools.starNull;
                    }
                    entries[i, j].GetComponent<Button>().enabled = false;
                }
            }
        }
        starText.text = $"{count}/180";
        mini1Text.text = $"最高分: {PlayerPrefs.GetInt("mini1")}";
        mini2Text.text = $"最高分: {PlayerPrefs.GetInt("mini2")}";
    }

    public void LoadGame(int chapter, int level) {
        menuUI.SetActive(false);
        gameUI.SetActive(true);
        AbstractGame game;
        switch (chapter) {
            case 0: game = Camera.main.gameObject.AddComponent<MainGameA>(); break;
            case 1: game = Camera.main.gameObject.AddComponent<MainGameB>(); break;
            case 2: game = Camera.main.gameObject.AddComponent<MainGameC>(); break;
            case 3: game = Camera.main.gameObject.AddComponent<MainGameD>(); break;
            // Chapter -1 from the mini buttons lands here.
            default: game = Camera.main.gameObject.AddComponent<AbstractMiniGame>(); break;
        }
        // AddComponent has already run Awake, so only code that runs later, such as Start, sees
        // these values.
        game.chapter = chapter;
        game.level = level;
    }

    public void QuitGame() {
        menuUI.SetActive(true);
        gameUI.SetActive(false);
        var game = Camera.main.GetComponent<AbstractGame>();
        game.QuitGame();
        Destroy(game);
        if (needRefresh) {
            needRefresh = false;
            RefreshStar();
        }
        // Undoes the zoom a game such as MainGameD sets.
        SetFOV(1);
    }

    public void Tap() {
        Application.OpenURL("https://www.taptap.com/app/APP_ID/topic");
    }

    public void Quit() {
        Application.Quit();
    }
}
