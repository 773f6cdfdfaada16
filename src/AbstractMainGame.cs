/*
 * Runs one puzzle level on a grid whose cells are indexed as x + z * xx. InputMove picks the
 * rolling balls and checks their first step, StartRoll records them in history, and Update then
 * slides them one cell at a time until they are blocked. Stopped balls go back into the upper
 * layer and their 2D progress icons are refreshed; once every numbered ball is settled on a
 * matching vortex, GameOver scores the move count and saves the record. NewGame, Restart, Undo and
 * QuitGame build, reset, rewind and tear down this shared state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AbstractMainGame : AbstractGame
{
    protected readonly List<Image> balls2D = new List<Image>();
    protected readonly List<GameObject> desk = new List<GameObject>();
    protected LevelInfo levelInfo;
    protected Tools tools;

    protected int mode;
    protected int move;

    protected int dir;
    protected bool rolling;
    protected bool playing;
    /// <summary>
    /// One flag per ball whose num is not 8, indexed by id; NewGame's sort gives those balls ids 0
    /// to count-1, so the index lines up.
    /// </summary>
    protected bool[] settled;

    protected float startX;
    protected float startZ;
    /// <summary>
    /// Fraction of the current cell the rolling balls have covered; Update steps their grid
    /// position each time it passes 1.
    /// </summary>
    protected float schedule;
    protected Ball[] rollingBalls;

    // UI
    protected Transform ui;
    protected Transform gameOver;

    // const
    protected const int speed = 9;

    public virtual void ReadConfig() { }

    public virtual Vector3 GetDirection()
    {
        return dir switch
        {
            0 => Vector3.right,
            1 => Vector3.left,
            2 => Vector3.forward,
            _ => Vector3.back
        };
    }

    public virtual void SetRollingBall(Ball firstBall)
    {
        rollingBalls = new Ball[]{firstBall};
    }

    protected void RefreshBall2D(Ball ball)
    {
        // Balls numbered 8 have no settled slot or 2D icon, so they are skipped.
        if(ball.num == 8)
            return;
        // A ball counts as settled when a vortex shares its cell and the vortex number equals the
        // low three bits of the ball number; otherwise sprite 0 is shown.
        settled[ball.id] = vortices.Any(v => v.pos == ball.pos && v.num == (ball.num & 7));
        balls2D[ball.id].sprite = tools.balls2D[settled[ball.id] ? ball.num : 0];
    }

    protected bool CanMove()
    {
        return rollingBalls.All(b => CanMoveTo(b.pos, dir));
    }

    private void Update()
    {
        if (!rolling || !playing) return;
        
        foreach (var ball in rollingBalls)
        {
            Tools.RollBy(ball, speed * Time.deltaTime * GetDirection());
        }

        // At 9 cells per second and a 0.02 s frame, schedule grows by 0.18 per frame, so after six
        // frames it reaches 1.08, one cell is stepped and 0.08 carries over.
        schedule += Time.deltaTime * speed;
        if(schedule > 1)
        {
            schedule--;
            foreach (var ball in rollingBalls)
            {
                ball.pos = NextPos(ball.pos, dir);
            }

            // 移动完毕
            if (!CanMove())
            {
                rolling = false;
                foreach (var ball in rollingBalls)
                {
                    Tools.RollTo(ball, GetPos(ball.pos % xx, ball.pos / xx, 0.5f));
                    upObj.Insert(ball);
                    RefreshBall2D(ball);
                }
                rollingBalls = null;
                if(settled.All(b => b))
                {
                    GameOver();
                }
            }
        }
    }

    public void Start()
    {
        tools = Camera.main.GetComponent<Tools>();
        ui = Camera.main.GetComponent<Menu>().gameUI.transform;
        ui.Find("title").gameObject.SetActive(true);

        gameOver = ui.Find("gameOver");
        NewGame();
    }

    public override void NextLevel()
    {
        gameOver.gameObject.SetActive(false);
        QuitGame();
        level++;
        NewGame();
    }

    public override void NewGame()
    {
        ui.Find("title").GetComponent<Text>().text = $"关卡{chapter + 1} - {level + 1}";
        levelInfo = LevelInfo.GetLevel(chapter, level);
        ReadConfig();

        // Mapping num 8 to 16 sorts those balls last, so the other balls get ids that match
        // settled and balls2D.
        balls.Sort((a, b) => (a.num == 8 ? 16 : a.num) - (b.num == 8 ? 16 : b.num));
        for (int i = 0; i < balls.Count; i++)
            balls[i].id = i;

        settled = new bool[balls.Count(g => g.num != 8)];
        var count = balls.Count(g => g.num != 8);
        for (int i = 0; i < count; i++)
        {
            var obj = new GameObject($"ball2D_{i}");
            var rect = obj.AddComponent<RectTransform>();
            rect.SetParent(ui.Find("process"), false);
            // More than six icons use 50-pixel cells in two rows, e.g. i = 3 lands at (50, -25);
            // otherwise one row of 100-pixel icons ends at x = 250, e.g. with count 4, i = 0 sits
            // at -50.
            if(count > 6)
            {
                rect.sizeDelta = new Vector2(50, 50);
                rect.anchoredPosition = new Vector2(i / 2 * 50, 25 - i % 2 * 50);
            }
            else
            {
                rect.sizeDelta = new Vector2(100, 100);
                rect.anchoredPosition = new Vector2((i - count) * 100 + 350, 0);
            }
            balls2D.Add(obj.AddComponent<Image>());
        }
        Restart();
    }

    public override void Restart()
    {
        // Any ball missing from upObj is added back before every object restarts and both layers
        // are re-sorted.
        foreach (var ball in balls)
            if (upObj.FastFind(ball) == -1)
                upObj.Add(ball);

        foreach (var obj in upObj)
            obj.Restart(this);
        upObj.Sort();
        foreach (var obj in downObj)
            obj.Restart(this);
        downObj.Sort();

        ui.Find("moveText").GetComponent<Text>().text = $"步数 : {move = 0}";
        foreach (var ball in balls)
            RefreshBall2D(ball);

        history.Clear();
        rolling = false;
        playing = true;
        gameOver.gameObject.SetActive(false);
    }

    public override void Undo()
    {
        if (move == 0) return;
        ui.Find("moveText").GetComponent<Text>().text = $"步数 : {--move}";
        // Each move is stored as a -1 marker followed by one (id << 16) | pos entry per rolled
        // ball; popping back to the marker restores the whole move, e.g. 0x20007 sends ball 2 back
        // to cell 7.
        var info = history.Pop();
        while (info != -1)
        {
            var ball = balls[info >> 16];

            if (upObj.FastFind(ball) != -1)
                upObj.FastRemove(ball);
            ball.Undo(this, info & 65535);
            upObj.Insert(ball);
            RefreshBall2D(ball);

            info = history.Pop();
        }
        rolling = false;
        rollingBalls = null;
    }

    public override void InputMove(Ball ball, int dir)
    {
        if (rolling || !playing || !ball.active || dir < 0) return;
        this.dir = dir;
        SetRollingBall(ball);
        // Rolling balls are taken out of upObj so CanMoveTo does not treat them as blocking their
        // own path; if the first step is blocked they are reinserted and no move is counted.
        foreach(var b in rollingBalls)
            upObj.FastRemove(b);

        if (CanMove())
        {
            StartRoll();
        }
        else
        {
            foreach(var b in rollingBalls)
                upObj.Insert(b);

            this.dir = -1;
            rollingBalls = null;
        }
    }

    protected void StartRoll()
    {
        history.Push(-1);
        foreach(var b in rollingBalls)
            history.Push((b.id << 16) | b.pos);
        ui.Find("moveText").GetComponent<Text>().text = $"步数 : {++move}";

        schedule = 0;
        rolling = true;
    }

    public virtual void GameOver()
    {
        gameOver.gameObject.SetActive(true);
        playing = false;

        var key = $"a{chapter}_{level}";
        // The saved value keeps the best move count in the low 16 bits and the star rating above
        // them; a key never saved reads as 0.
        int record = PlayerPrefs.GetInt(key) & 65535;
        // Stars: 4 at or under optimal, otherwise 3, 2 or 1 by the star3 and star2 thresholds.
        int star = record <= levelInfo.optimal ? 4 : record <= levelInfo.star3 ? 3 : record <= levelInfo.star2 ? 2 : 1;
        // The record is replaced when this run is shorter, or when the stored count is below the
        // optimum, as an unsaved 0 is.
        if (move < record || record < levelInfo.optimal)
        {
            record = move;
            star = record <= levelInfo.optimal ? 4 : record <= levelInfo.star3 ? 3 : record <= levelInfo.star2 ? 2 : 1;
            PlayerPrefs.SetInt(key, (star << 16) | record);

            for (int i = 0, n = 3; i < 15; i++)
            {
                if(PlayerPrefs.GetInt($"a{chapter}_{i}") == 0)
                {
                    PlayerPrefs.SetInt($"a{chapter}_{i}", 0);
                    if (--n == 0) break;
                }
            }
            PlayerPrefs.Save();
            Camera.main.GetComponent<Menu>().needRefresh = true;
        }

        gameOver.Find("text1").GetComponent<Text>().text = $"步数 : {move}";
        gameOver.Find("text2").GetComponent<Text>().text = $"个人最好 : {record}";
        gameOver.Find("text3").GetComponent<Text>().text = $"最优解 : {levelInfo.optimal}";
        for (int i = 0; i < 3; i++)
        {
            var img = gameOver.Find($"star{i + 1}").GetComponent<Image>();
            img.sprite = i < star ? tools.starOn : tools.starOff;
            // A rating of 4 fills all three stars and shows them white instead of slightly grey.
            img.color = star == 4 ? Color.white : new Color(.95f, .95f, .95f);
        }

        gameOver.Find("button3").GetComponent<Button>().interactable = level != 14;
    }

    public override void QuitGame()
    {
        playing = false;
        rolling = false;

        gameOver.gameObject.SetActive(false);

        history.Clear();

        foreach (var obj in downObj)
            Destroy(obj.gameObject);
        downObj.Clear();

        // Balls are skipped here because the loop over balls destroys them below.
        foreach (var obj in upObj)
            if (obj is not Ball)
                Destroy(obj.gameObject);
        upObj.Clear();

        foreach (var obj in vortices)
            Destroy(obj.gameObject);
        vortices.Clear();

        foreach (var ball in balls)
            Destroy(ball.gameObject);
        balls.Clear();

        foreach (var ball in balls2D)
            Destroy(ball.gameObject);
        balls2D.Clear();

        foreach (var point in desk)
            Destroy(point);
        desk.Clear();
    }

    public override Vector3 GetPos(int x, int z, float y)
    {
        return new Vector3(startX + x, y, startZ + z);
    }

    public virtual int NextPos(int pos, int dir)
    {
        // With xx = 5, cell 7 is (2, 1); direction 2 gives 12 and direction 3 gives 2.
        return dir switch
        {
            0 => pos + 1,
            1 => pos - 1,
            2 => pos + xx,
            _ => pos - xx,
        };
    }

    public override int ParseDirection(Vector3 v)
    {
        // Only vectors within 30 degrees of the x axis or between 60 and 120 degrees from +x give
        // a direction; others, e.g. (1, 0, 1) at 45 degrees, return -1, which InputMove ignores.
        float angle = Vector3.Angle(v, Vector3.right);
        if (angle < 30) return 0;
        if (angle > 60 && angle < 120) return v.z > 0 ? 2 : 3;
        if (angle > 150) return 1;
        return -1;
    }

    public virtual bool CanMoveTo(int pos, int dir)
    {
        int t = NextPos(pos, dir);
        return downObj.At(t) == null && upObj.At(t) == null;
    }
}
