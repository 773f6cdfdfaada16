/*
 * Runs a timed, endless puzzle mode. Each board comes from the nested Generator, which works
 * backward from a one-ball solution, and the player pushes balls that roll until stopped, passing
 * their motion on to balls they strike. NewGame resets score and timer and calls NextLevel.
 * NextLevel clears the last board through QuitLevel, picks one of four chapters (chapter 3 is
 * hexagonal), turns the generator's arrays into objects and ends with Restart. Update then moves
 * the single rolling ball cell by cell, and Check advances to a new board once one ball is left.
 * The Timer coroutine counts down, and at zero GameOver stores the best score for the level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class AbstractMiniGame : AbstractGame
{
    /// <summary>
    /// One parent object per chapter, indexed chapter - 1. Its children are created on first use
    /// and reused, with the xx * zz playable tiles first, so child i is the tile under cell i.
    /// </summary>
    GameObject[] environments;
    Text timerText;
    Text messageText;
    Transform ui;
    Transform gameOver;
    /// <summary>
    /// Boards cleared in the current run. -1 means no board exists yet, so NewGame and NextLevel
    /// skip QuitLevel, and the first NextLevel raises it to 0.
    /// </summary>
    int score = -1;
    /// <summary>
    /// Direction of the current roll: 0 and 1 are +x and -x, and the rest come in opposite pairs
    /// (2/3, and 4/5 on hex boards), so dir ^ 1 is always the reverse.
    /// </summary>
    int dir;
    /// <summary>
    /// Progress through the current cell; each time it passes 1 the ball's cell index advances. A
    /// negative value keeps a ball that has left the board rolling on screen for extra cells.
    /// </summary>
    float schedule;
    /// <summary>
    /// Roll speed in world units per second. StartRoll resets it to 9, and Update raises it by 9
    /// for every second of rolling.
    /// </summary>
    float speed = 9f;
    bool playing = false;
    /// <summary>
    /// Set when the rolling ball's next cell is off the board; the next time schedule passes 1, the
    /// ball is taken out of play with pos -1.
    /// </summary>
    bool missing = false;
    /// <summary>
    /// The ball in motion, or null. StartRoll removes it from upObj, so every way a roll ends must
    /// insert it back.
    /// </summary>
    Ball rollingBall;
    int timer;
    bool Hexagon
    {
        get => chapter == 3;
    }
    /// <summary>
    /// Finds the UI pieces and creates the four empty chapter parents before NewGame, because
    /// NextLevel writes to timerText, messageText and environments.
    /// </summary>
    void Start()
    {
        ui = GameObject.Find("gameUI").transform;
        ui.Find("title").gameObject.SetActive(false);
        timerText = ui.Find("moveText").GetComponent<Text>();
        messageText = ui.Find("message").GetComponent<Text>();
        environments = new GameObject[4];
        for (int i = 0; i < 4; i++) environments[i] = new GameObject($"stage{i + 1}");
        gameOver = ui.Find("gameOverMini");
        NewGame();
        // The rule text appears only the first time each mode is played, tracked by a PlayerPrefs
        // flag keyed by level + 1.
        if (!PlayerPrefs.HasKey($"miniRule{level + 1}"))
        {
            PlayerPrefs.SetInt($"miniRule{level + 1}", 1);
            messageText.text = level == 1 ? "本模式中最后一个球必须在漩涡上" : "利用碰撞使场上只剩一个球即可获胜\n(非8号球撞不动8号球)";
        }
    }
    /// <summary>
    /// Grid logic runs only when schedule passes 1, once per cell; between those points the ball
    /// just slides along GetDirection.
    /// </summary>
    void Update()
    {
        if (playing && rollingBall != null)
        {
            // On hex boards the step is scaled by 2 / sqrt3, which is also the length of every hex
            // direction vector in GetDirection.
            schedule += Time.deltaTime * (speed += Time.deltaTime * 9f) * (Hexagon ? 2 / Tools.sqrt3 : 1);
            rollingBall.RollBy(speed * Time.deltaTime * GetDirection());
            if (schedule > 1f)
            {
                // Subtracting 1 instead of zeroing keeps the overshoot, so a long frame does not
                // lose distance.
                schedule--;
                if (missing)
                {
                    // The ball goes back into upObj with pos -1, so it stays in the lists but
                    // Check no longer counts it as on the board.
                    rollingBall.pos = -1;
                    upObj.Insert(rollingBall);
                    rollingBall = null;
                    missing = false;
                    Check();
                    return;
                }
                rollingBall.pos = NextPos(rollingBall.pos, dir);//变量为当前所在格子
                if (downObj.At(rollingBall.pos) is Track tr)
                {
                    // A conveyor turns the ball. state % 2 is -1 for states -3 and -5, giving dir
                    // ^= 2, and 0 for -4 and -6, giving dir ^= 3. For example, a ball moving +x
                    // (0) onto state -3 leaves moving 2. The ball is snapped to the cell centre so
                    // the turn starts there.
                    dir ^= 3 + tr.state % 2;
                    rollingBall.RollTo(GetPos(rollingBall.pos % xx, rollingBall.pos / xx, .5f));
                }
                int pos = rollingBall.pos;
                int nextPos = NextPos(pos, dir);
                if (nextPos == -1)
                {
                    missing = true;
                    // A negative schedule lets the ball roll on off screen before removal: 6
                    // cells' worth for dir 0 and 1, and 10 for the others.
                    schedule = dir < 2 ? -5f : -9f;
                }
                else
                {
                    // Blocked by a wall, by sand under the ball, or by a conveyor that refuses
                    // this direction, so the ball stops in its current cell.
                    if (!CanMoveTo(pos, nextPos, dir))
                    {
                        upObj.Insert(rollingBall);
                        rollingBall.RollTo(GetPos(pos % xx, pos / xx, .5f));
                        rollingBall = null;
                    }
                    else if (SomethingUpAt(nextPos))
                    {
                        // On striking an object, the moving ball stops and its motion passes along
                        // the line of touching balls. The loop steps through each ball in turn,
                        // following conveyors, and stops at a non-ball, or at an 8 ball when the
                        // striker is not an 8.
                        upObj.Insert(rollingBall);
                        rollingBall.RollTo(GetPos(pos % xx, pos / xx, .5f));
                        while (CanMoveTo(pos, nextPos, dir))
                        {
                            if (!(upObj.At(nextPos) is Ball ball) || (ball.num == 8 && rollingBall.num != 8)) break;
                            rollingBall = ball;
                            if (downObj.At(nextPos) is Track t) dir ^= 3 + t.state % 2;
                            nextPos = NextPos(pos = nextPos, dir);
                        }
                        // Only the last ball of the chain rolls, and only if its own next cell is
                        // passable and free; otherwise nothing moves on. If the first struck
                        // object was not a ball, rollingBall is still the stopped ball and fails
                        // this test on that object.
                        if (CanMoveTo(pos, nextPos, dir) && !SomethingUpAt(nextPos)) StartRoll(rollingBall);
                        else rollingBall = null;
                    }
                    // Active ice in the cell ahead, as nextPos stands after the branches above, is
                    // broken. It is moved far along z and logged with its id, so Undo can restore
                    // it.
                    if (upObj.At(nextPos) is Ice ice && ice.active)
                    {
                        ice.active = false;
                        ice.transform.position += 100f * Vector3.forward;
                        history.Push((ice.id << 16) | ice.pos);
                    }
                }
                // On level 1 the win test runs after every cell, so the board is won as soon as
                // the last ball reaches the vortex cell. On level 0 it runs only when a ball
                // leaves the board.
                if (level == 1) Check();
            }
        }
    }
    /// <summary>
    /// Starts a run: any board is cleared, the score is reset and the start time is 60 + 30 * level
    /// seconds, before NextLevel adds its per-board bonus.
    /// </summary>
    public override void NewGame()
    {
        if (score != -1)
        {
            QuitLevel();
            score = -1;
        }
        timer = 60 + 30 * level;
        NextLevel();
        StartCoroutine("Timer");
    }
    /// <summary>
    /// Ticks once a second and restarts itself. At 10 seconds the text turns red, and at 0 GameOver
    /// runs instead of a new tick.
    /// </summary>
    IEnumerator Timer()
    {
        yield return new WaitForSeconds(1f);
        timerText.text = $"时间 : {--timer}";
        if (timer == 0) GameOver();
        else
        {
            if (timer == 10) timerText.color = Color.red;
            StartCoroutine("Timer");
        }
    }
    /// <summary>
    /// Builds the next random board, after a win or at the start of a run.
    /// </summary>
    public override void NextLevel()
    {
        if (score != -1) QuitLevel();
        // Each board adds 20 + 10 * level seconds, capped at 100 + 50 * level. For example, level
        // 0 starts at 60, so the first board shows min(100, 80) = 80.
        timerText.text = $"时间 : {timer = Mathf.Min(100 + 50 * level, timer + 20 + 10 * level)}";
        messageText.text = $"当前分数 : {++score}";
        StartCoroutine("HideMessage");
        timerText.color = Color.black;
        // Random.Range with ints excludes the upper bound, so chapter is 1 to 4. Chapter 3 is
        // hexagonal and uses an 8 x 10 grid instead of 9 x 11.
        chapter = Random.Range(1, 5);
        environments[chapter - 1].SetActive(true);
        Camera.main.GetComponent<Menu>().SetFOV(Hexagon ? 1.25f : 1.15f);
        xx = Hexagon ? 8 : 9;
        zz = Hexagon ? 10 : 11;
        var tr = environments[chapter - 1].transform;
        var tool = Camera.main.GetComponent<Tools>();
        // Tiles are created only the first time a chapter is used. The playable tiles come first
        // in row-major order, which the cell loop relies on when it calls GetChild(i).
        if (tr.childCount == 0)
        {
            for (int z = 0; z < zz; z++)
            {
                for (int x = 0; x < xx; x++)
                {
                    Instantiate(chapter switch
                    {
                        1 => tool.rockGround,
                        2 => tool.iceDesk,
                        3 => tool.hexGround,
                        _ => tool.sandDesk
                    }, GetPos(x, z, 0f), Quaternion.Euler(90f, 0f, 0f), tr);
                }
            }
            if (chapter == 1) Instantiate(tool.grassDesk, Vector3.down * .01f, Quaternion.identity, tr);
            // Border tiles: three columns on each side, six rows below and seven (ten on hex
            // boards) above, skipping the playable cells already made.
            for (int z = -6; z < zz + (Hexagon ? 10 : 7); z++)
            {
                for (int x = -3; x < xx + 3; x++)
                {
                    if (x < 0 || x >= xx || z < 0 || z >= zz)
                    {
                        Instantiate(chapter switch
                        {
                            1 => tool.rockGround,
                            2 => tool.iceDesk,
                            3 => tool.hexGround,
                            _ => tool.sandDesk
                        }, GetPos(x, z, 0f), Quaternion.Euler(90f, 0f, 0f), tr);
                    }
                }
            }
        }
        // Generator does all its work in its constructor and reads chapter, xx and zz, so it must
        // come after they are set.
        var gen = new Generator(this);
        int iceCnt = 0;
        if (level == 1)
        {
            // Each board gets a new vortex, as QuitLevel destroys the last one.
            vortices.Add(new GameObject("vortex", typeof(SpriteRenderer)).AddComponent<Vortex>());
            // firstPos is the cell where the generator's solved state leaves its last ball, so the
            // vortex marks the cell the final ball must reach.
            vortices[0].pos = gen.firstPos;
            vortices[0].transform.SetPositionAndRotation(GetPos(vortices[0].pos % xx, vortices[0].pos / xx, 0.01f), Quaternion.Euler(90f, 0f, 0f));
            vortices[0].GetComponent<SpriteRenderer>().sprite = tool.vortices[Random.Range(0, 7)];
        }
        for (int i = 0; i < xx * zz; i++)
        {
            // Tiles are reactivated because an earlier board may have hidden them under sand or
            // walls.
            tr.GetChild(i).gameObject.SetActive(true);
            if (gen.downState[i] == -2)//沙子
            {
                // Sand replaces the tile under it. As a down object it lets balls enter, but
                // CanMoveTo will not let them leave.
                AbstractObject dirt = Instantiate(tool.dirt).AddComponent<Dirt>();
                dirt.pos = i;
                downObj.Add(dirt);
                tr.GetChild(i).gameObject.SetActive(false);
            }
            else if (gen.downState[i] <= -3)//传送带
            {
                var t = Instantiate(tool.track).AddComponent<Track>();
                t.pos = i;
                // The conveyor keeps the generator's code (-3 to -6), which the turn rule in
                // Update and CanMove reads.
                t.state = gen.downState[i];
                downObj.Add(t);
            }
            if (gen.state[i] == 16)//墙
            {
                GameObject o = chapter switch
                {
                    2 => Instantiate(tool.iceWall),
                    4 => Instantiate(tool.sandWall),
                    _ => new()
                };
                var w = o.AddComponent<Wall>();//此处关卡模式的墙都在砖上所以没放和删砖的step
                w.pos = i;
                downObj.Add(w);
                // On chapters 1 and 3 the wall is an empty object, and the tile beneath it is
                // hidden.
                if (chapter == 1 || chapter == 3) tr.GetChild(i).gameObject.SetActive(false);
            }
            else if (gen.state[i] == 17)//冰块
            {
                var ice = Instantiate(tool.ice).AddComponent<Ice>();
                ice.pos0 = i;
                // Ice ids start at 17, so Undo can tell them from ball ids, which are indices into
                // balls and stay below 16.
                ice.id = ++iceCnt + 16;
                upObj.Add(ice);
            }
            else if (gen.state[i] >= 0)
            {
                // For ball cells, state holds the generator's ball index, which Is8 is keyed by;
                // all other balls get a random number other than 8.
                int num = gen.Is8[gen.state[i]] ? 8 : RandomNon8Number();
                var b = Instantiate(tool.balls[num - 1]).GetComponent<Ball>();
                b.num = num;
                b.id = balls.Count;
                b.pos0 = i;
                balls.Add(b);
                upObj.Add(b);
            }
        }
        Restart();
    }

    /// <summary>
    /// Accepts a move only if the first step lands on a free, passable cell and the path, turned by
    /// conveyors, later meets a blocker or an object. A path that runs off the board returns false,
    /// so a ball cannot be pushed straight off.
    /// </summary>
    public bool CanMove(int pos, int dir)
    {
        int nextPos = NextPos(pos, dir);
        if (nextPos == -1 || SomethingUpAt(nextPos) || !CanMoveTo(pos, nextPos, dir)) return false;
        if (downObj.At(nextPos) is Track tr) dir ^= 3 + tr.state % 2;
        while ((nextPos = NextPos(pos = nextPos, dir)) != -1)
        {
            if (!CanMoveTo(pos, nextPos, dir) || SomethingUpAt(nextPos)) return true;
            if (downObj.At(nextPos) is Track t) dir ^= 3 + t.state % 2;
        }
        return false;
    }
    /// <summary>
    /// Inactive objects, such as broken ice, do not block.
    /// </summary>
    bool SomethingUpAt(int pos)
    {
        AbstractMoveableObject obj = upObj.At(pos);
        return obj != null && obj.active;
    }
    //1~7 -> 1~7  8~14 -> 9~15  1~14不是8
    int RandomNon8Number()
    {
        int result = Random.Range(1, 15);
        return result / 8 + result;
    }
    /// <summary>
    /// All hex vectors have length 2 / sqrt3, the spacing of neighbouring hex cells in GetPos;
    /// square vectors are unit steps.
    /// </summary>
    Vector3 GetDirection() => Hexagon ? dir switch
    {
        0 => new Vector3(2 / Tools.sqrt3, 0, 0),
        1 => new Vector3(-2 / Tools.sqrt3, 0, 0),
        2 => new Vector3(Tools.sqrt3 / 3, 0, 1),
        3 => new Vector3(-Tools.sqrt3 / 3, 0, -1),
        4 => new Vector3(-Tools.sqrt3 / 3, 0, 1),
        _ => new Vector3(Tools.sqrt3 / 3, 0, -1)
    } :
    dir switch
    {
        0 => Vector3.right,
        1 => Vector3.left,
        2 => Vector3.forward,
        _ => Vector3.back
    };
    /// <summary>
    /// Wins when exactly one ball is still on the board. Level 1 also needs a ball on the vortex,
    /// and since balls off the board have pos -1, that can only be the remaining one. The level
    /// test comes first, so vortices[0] is read only on level 1.
    /// </summary>
    void Check()
    {
        if (balls.Count(g => g.pos != -1) == 1) if (level == 0 || balls.Any(g => g.pos == vortices[0].pos)) NextLevel();
    }
    /// <summary>
    /// The ball's start cell is logged before it leaves upObj, so Undo can return it. Speed and
    /// progress are reset, so each roll starts slow.
    /// </summary>
    void StartRoll(Ball ball)
    {
        schedule = 0f;
        speed = 9f;
        history.Push((ball.id << 16) | ball.pos);
        upObj.FastRemove(ball);
        rollingBall = ball;
    }
    /// <summary>
    /// Shows the end panel and stops input. If the score beats the saved best for this level, it is
    /// saved and max takes its value, so the panel shows it as the best.
    /// </summary>
    public void GameOver()
    {
        gameOver.gameObject.SetActive(true);
        playing = false;
        int max = PlayerPrefs.GetInt($"mini{level + 1}");
        if (score > max)
        {
            PlayerPrefs.SetInt($"mini{level + 1}", max = score);
            PlayerPrefs.Save();
            Camera.main.GetComponent<Menu>().needRefresh = true;
        }
        gameOver.Find("text1").GetComponent<Text>().text = string.Format("得分 : {0}", score);
        gameOver.Find("text2").GetComponent<Text>().text = string.Format("最高分 : {0}", max);
    }
    /// <summary>
    /// Centres the grid using integer halves of xx and zz. On hex boards x is scaled by 2 / sqrt3,
    /// odd rows sit a quarter cell right and even rows a quarter left. For example, cell (0, 0) of
    /// an 8 x 10 board is at x = (0 - 4 - 0.25) * 2 / sqrt3 ≈ -4.91, z = -5.
    /// </summary>
    public override Vector3 GetPos(int x, int z, float y) => Hexagon ? new((x - xx / 2 + (z % 2 - 0.5f) / 2) * 2 / Tools.sqrt3, y, z - zz / 2) : new(x - xx / 2, y, z - zz / 2);
    /// <summary>
    /// Ignored while a ball rolls or the board is not in play.
    /// </summary>
    public override void InputMove(Ball ball, int dir)
    {
        if (rollingBall != null || !playing) return;
        if (CanMove(ball.pos, dir))
        {
            this.dir = dir;
            // This marker lets Undo pop every entry of one move, including balls knocked on and
            // ice broken, in a single call.
            history.Push(-1);
            StartRoll(ball);
        }
        else
        {
            messageText.text = "此方向无法移动";
            StartCoroutine("HideMessage");
        }
    }
    IEnumerator HideMessage()
    {
        yield return new WaitForSeconds(5f);
        messageText.text = "";
    }
    /// <summary>
    /// Destroys the board's objects and empties the lists. Balls are skipped in the upObj pass and
    /// destroyed from balls, so each is destroyed once.
    /// </summary>
    public void QuitLevel()
    {
        playing = false;
        rollingBall = null;
        history.Clear();
        gameOver.gameObject.SetActive(false);
        foreach (var g in downObj) Destroy(g.gameObject);
        downObj.Clear();
        foreach (var g in upObj) if (!(g is Ball)) Destroy(g.gameObject);
        upObj.Clear();
        foreach (var g in vortices) Destroy(g.gameObject);
        vortices.Clear();
        foreach (var g in balls) Destroy(g.gameObject);
        balls.Clear();
        environments[chapter - 1].SetActive(false);
        messageText.text = "";
    }
    /// <summary>
    /// Returns the neighbour of pos in dir across the full grid, or -1 off the board. Hex rows are
    /// offset as in GetPos, so a diagonal step's size depends on whether the row is even or odd.
    /// </summary>
    public int NextPos(int pos, int dir)
    {
        if (dir == 0) return pos % xx == xx - 1 ? -1 : pos + 1;
        if (dir == 1) return pos % xx == 0 ? -1 : pos - 1;
        if (!Hexagon)
        {
            if (dir == 2) return pos / xx == zz - 1 ? -1 : pos + xx;
            return pos / xx == 0 ? -1 : pos - xx;
        }
        // On hex boards a diagonal move leaves from the last row it heads for, and from the side
        // column its row's offset turns it to: x = 0 on even rows (dir 3, 4), x = xx - 1 on odd.
        if (pos / xx == (dir % 2 == 0 ? zz - 1 : 0) || pos % xx == (pos / xx % 2 == 0 ? 0 : xx - 1) && (dir == 3 || dir == 4) == (pos / xx % 2 == 0)) return -1;
        // Example on an 8-wide board: cell 18 (row 2, even) moves to 26 with dir 2, and cell 26
        // (row 3, odd) moves to 35.
        if (dir == 2) return pos + (pos / xx % 2 == 0 ? xx : xx + 1);
        if (dir == 3) return pos - (pos / xx % 2 == 0 ? xx + 1 : xx);
        if (dir == 4) return pos + (pos / xx % 2 == 0 ? xx - 1 : xx);
        /* dir == 5 */
        return pos - (pos / xx % 2 == 0 ? xx : xx - 1);
    }
    /// <summary>
    /// Picks a direction by angle from +x, with the sign of z choosing up or down. Square boards
    /// cut at 60° and 120°; hex boards at 30°, 90° and 150°. Example: (1, 0, 1) is 45°, giving 0 on
    /// a square board and 2 on a hex board.
    /// </summary>
    public override int ParseDirection(Vector3 v)
    {
        float angle = Vector3.Angle(v, Vector3.right);
        if (Hexagon)
        {
            if (angle < 30) return 0;
            if (angle < 90) return v.z > 0 ? 2 : 5;
            if (angle < 150) return v.z > 0 ? 4 : 3;
            return 1;
        }
        else
        {
            if (angle <= 60) return 0;
            else if (angle > 60 && angle < 120)
            {
                if (v.z > 0) return 2;
                else return 3;
            }
            else return 1;
        }
    }
    public override void QuitGame()
    {
        // A best score not yet saved is recorded through GameOver before the board is cleared;
        // StopAllCoroutines then ends the timer and message coroutines.
        if (PlayerPrefs.GetInt($"mini{level + 1}") < score) GameOver();
        QuitLevel();
        level = -1;
        foreach (var g in environments) Destroy(g);
        foreach (var g in vortices) Destroy(g.gameObject);
        vortices.Clear();
        StopAllCoroutines();
    }
    /// <summary>
    /// Leaving pos needs no down object, or a conveyor that lets the ball out in dir. Entering
    /// nextPos needs nothing, sand, or a conveyor that accepts dir. Walls are down objects, so they
    /// fail; up objects are not checked here.
    /// </summary>
    bool CanMoveTo(int pos, int nextPos, int dir)
    {
        AbstractObject atPos = downObj.At(pos);
        AbstractObject atNext = downObj.At(nextPos);
        if ((atPos == null || (atPos is Track t1 && t1.Test(dir, false))) && (atNext == null || atNext is Dirt || (atNext is Track t2 && t2.Test(dir, true)))) return true;
        return false;
    }
    /// <summary>
    /// Balls that are mid-roll or off the board are missing from upObj, so they are added back.
    /// Then all objects return to their start state and both lists are re-sorted.
    /// </summary>
    public override void Restart()
    {
        foreach (var g in balls) if (upObj.FastFind(g) == -1) upObj.Add(g);
        foreach (var g in upObj) g.Restart(this);
        upObj.Sort();
        foreach (var g in downObj) g.Restart(this);
        downObj.Sort();
        history.Clear();
        rollingBall = null;
        playing = true;
        missing = false;
    }
    /// <summary>
    /// Each entry is id &lt;&lt; 16 | pos; for example, ball 3 at cell 40 is 196648. Ids below 16
    /// are balls, which are taken out of upObj if present and reinserted after moving back; higher
    /// ids are ice, found by id.
    /// </summary>
    public override void Undo()
    {
        if (history.Count == 0) return;
        int info = history.Pop();
        while (info != -1)
        {
            if ((info >> 16) < 16)
            {
                Ball b = balls[info >> 16];
                if (upObj.FastFind(b) != -1) upObj.FastRemove(b);
                b.Undo(this, info & 65535);
                upObj.Insert(b);
            }
            else upObj.Find(g => g.id == info >> 16).Undo(this, info & 65535);
            info = history.Pop();
        }
        rollingBall = null;
        missing = false;
    }
    /// <summary>
    /// Builds a solvable board as arrays: state holds up objects and downState ground objects, in
    /// the codes listed in GeneratePuzzle. Its NextPos keeps balls off the outer ring, which serves
    /// as the edge through which knocked balls leave.
    /// </summary>
    class Generator
    {
        public readonly int[] state;
        public readonly int[] downState;
        public readonly int chapter;
        public readonly int xx;
        public readonly int zz;
        public int firstPos;
        public bool[] Is8;
        bool UseDirt
        {
            get => chapter == 1;
        }
        bool UseIce
        {
            get => chapter == 2;
        }
        bool Hexagon
        {
            get => chapter == 3;
        }
        bool UseTrack
        {
            get => chapter == 4;
        }
        int TotalDir
        {
            get => Hexagon ? 6 : 4;
        }
        /// <summary>
        /// Copies the board shape from the game, so the game must set chapter, xx and zz first.
        /// </summary>
        internal Generator(AbstractMiniGame game)
        {
            chapter = game.chapter;
            xx = game.xx;
            zz = game.zz;
            state = new int[xx * zz];
            downState = new int[xx * zz];
            GeneratePuzzle();
        }
        void GeneratePuzzle()
        {
            // Generation works backward from a solved state. It starts with one ball and
            // repeatedly adds balls or walls that would have knocked balls into their current
            // places. State values are: -1 empty, 0..15 ball index, 16 wall, 17 ice. downState
            // values are: -2 sand, and -3 or lower conveyor.
            for (int x = 0; x < xx; x++) for (int z = 0; z < zz; z++) { state[z * xx + x] = -1; downState[z * xx + x] = -1; }
            // Reused for several lists: blocker moves packed as type << 16 | ball << 8 | dir, edge
            // cells packed as dir << 8 | cell, and start cells for the backward walk. Types: 0 new
            // ball, 1 new 8 ball, 2 existing ball stopped by its neighbour, 3 wall, 4 ice.
            List<int> candidates = new();
            // Marks cells on the solution's roll paths; wall placement and sand both skip them.
            bool[] trackFlag = new bool[xx * zz];
            // 6 to 9 balls, with ball 0 the one left at the end.
            int count = Random.Range(6, 10);
            int index = 1;
            Is8 = new bool[count];
            Is8[0] = Random.value < .5f;
            int[] ballPos = new int[count];
            ballPos[0] = RandomPosInBound();
            firstPos = ballPos[0];
            state[ballPos[0]] = 0;
            trackFlag[ballPos[0]] = true;
            int t = 0, addedTrackCount = 0;
            bool complete = false;
            // Each of up to 100 rounds undoes one roll. With 30% chance the roll ended against a
            // blocker (a neighbour, a new wall or ice); otherwise it knocked a new ball off the
            // board. The rolling ball is then walked back to its start.
            do
            {
                int dir = 0, next = 0, backDir;//小球下一步的方向和位置，小球撞上砖后循环的方向
                int type, cur, nextCur;
                bool moved = false;
                bool isBlackBall;
                if (Random.value < .3f)
                {
                    candidates.Clear();
                    for (int i = 0; i < index; i++)
                    {
                        for (int j = 0; j < TotalDir; j++)
                        {
                            int nextPos = NextPos(ballPos[i], j);
                            if (nextPos >= 0)
                            {
                                // Ball i could have stopped moving in j if that cell blocks it
                                // (ice aside), or holds an 8 ball that a non-8 cannot push.
                                if ((!CanMoveTo(ballPos[i], nextPos, j) && state[nextPos] != 17) || (!Is8[i] && state[nextPos] is >= 0 and < 16 && Is8[state[nextPos]])) candidates.Add(131072 | (i << 8) | j);
                            }
                        }
                    }
                    // On the ice chapter, half the rounds offer ice instead of a wall, as one
                    // candidate beside all the ball candidates.
                    if (UseIce && Random.value < .5f) candidates.Add(262144);//冰块
                    else candidates.Add(196608);//石墙
                    // candidates always holds at least the wall entry here, so this skip only
                    // matters if that entry is removed.
                    if (candidates.Count == 0) continue;
                    int cand = candidates[Random.Range(0, candidates.Count)];//先在所有可能的移动方式中随机挑一个
                    type = cand >> 16;
                    if (type == 4)//冰
                    {
                        // Ice needs a free cell beside a random ball, in a random direction.
                        do cur = Random.Range(0, index); while ((next = NextPos(ballPos[cur], dir = Random.Range(0, TotalDir))) == -1 || state[next] != -1);
                    }
                    else if (type == 3)//墙
                    {
                        // A wall may not sit on a flagged path cell; after 30 failed picks the
                        // round is skipped.
                        int tries = 0;
                        do
                        {
                            cur = Random.Range(0, index);
                            next = NextPos(ballPos[cur], dir = Random.Range(0, TotalDir));
                        } while (++tries != 30 && (next == -1 || trackFlag[next]));
                        if (tries == 30) continue;
                    }
                    else//小球
                    {
                        cur = (cand >> 8) & 255;
                        dir = cand & 255;
                    }
                    isBlackBall = Is8[cur];
                    next = NextPos(ballPos[cur], dir);
                }
                else
                {
                    if (index == count)
                    {
                        complete = true;
                        break;
                    }
                    // An 8 ball can be added only when ball 0 is an 8, and then with 20% chance.
                    isBlackBall = Is8[0] && Random.value < .2f;
                    type = isBlackBall ? 1 : 0;
                    // Edge cells are taken in line with each allowed ball, one per direction. On
                    // hex boards the diagonal is indexed by row / 2 - column or (row + 1) / 2 +
                    // column. For example, cell 36 (row 4, column 4) gives 4 / 2 - 4 = -2, and
                    // GetBoundaryPos(2, -2) = 78, the top-row cell that dir 2 reaches from 36.
                    if (index < 4 || isBlackBall)
                    {
                        candidates.Clear();
                        for (int i = 0; i < index; i++)
                        {
                            if (!isBlackBall || Is8[i])
                            {
                                candidates.Add(0 | GetBoundaryPos(0, ballPos[i] / xx));
                                candidates.Add(256 | GetBoundaryPos(1, ballPos[i] / xx));
                                if (!Hexagon)
                                {
                                    candidates.Add(512 | GetBoundaryPos(2, ballPos[i] % xx));
                                    candidates.Add(768 | GetBoundaryPos(3, ballPos[i] % xx));
                                }
                                else
                                {
                                    candidates.Add(512 | GetBoundaryPos(2, ballPos[i] / xx / 2 - ballPos[i] % xx));
                                    candidates.Add(768 | GetBoundaryPos(3, ballPos[i] / xx / 2 - ballPos[i] % xx));
                                    candidates.Add(1024 | GetBoundaryPos(4, (ballPos[i] / xx + 1) / 2 + ballPos[i] % xx));
                                    candidates.Add(1280 | GetBoundaryPos(5, (ballPos[i] / xx + 1) / 2 + ballPos[i] % xx));
                                }
                            }
                        }
                        cur = -1;
                        while (candidates.Count > 0)
                        {
                            int cand = Random.Range(0, candidates.Count);
                            dir = candidates[cand] >> 8;
                            next = candidates[cand] & 255;
                            candidates.RemoveAt(cand);
                            // HitInfo looks inward from the edge for the first ball. The new ball
                            // will sit just beyond it, so forward that ball rolls into the new one
                            // and knocks it out through this edge.
                            if ((cur = HitInfo(next, dir ^ 1, isBlackBall)) != -1) break;
                        }
                        if (cur == -1) continue;
                        // cur becomes the rolling ball, and next the cell that receives the new
                        // ball.
                        dir = cur >> 8;
                        cur &= 255;
                        next = NextPos(ballPos[cur], dir);//小球之后的第一个方向
                    }
                    else
                    {
                        int tries = 0;
                        while (true)
                        {
                            dir = Random.Range(0, TotalDir);
                            // Later non-8 balls use random edge cells; on hex boards the diagonal
                            // parameter is -5 to 2 for dirs 2 and 3, and 3 to 9 for dirs 4 and 5.
                            if (dir < 2) next = GetBoundaryPos(dir, Random.Range(1, zz - 1));
                            else if (!Hexagon) next = GetBoundaryPos(dir, Random.Range(1, xx - 1));
                            else if (dir < 4) next = GetBoundaryPos(dir, Random.Range(-5, 3));
                            else next = GetBoundaryPos(dir, Random.Range(3, 10));
                            // On the twentieth pick the whole puzzle is regenerated.
                            if (++tries == 20)
                            {
                                GeneratePuzzle();
                                return;
                            }
                            if ((cur = HitInfo(next, dir ^ 1, false)) != -1)
                            {
                                dir = cur >> 8;
                                cur &= 255;
                                next = NextPos(ballPos[cur], dir);//小球之后的第一个方向
                                break;
                            }
                        }
                    }
                }
                moved = false;
                nextCur = ballPos[cur];
                // The walk runs opposite to the forward roll. dig records a conveyor laid during
                // it, and curDig counts the free cells passed.
                backDir = dir ^ 1;
                int dig = -1, curDig = 0, last;
                candidates.Clear();
                while (true)
                {
                    // The struck ball is walked backward from its position. The walk collects
                    // possible earlier resting cells in candidates, and the chance of collecting a
                    // cell grows with distance.
                    if (downState[nextCur] <= -3) backDir ^= 3 + downState[nextCur] % 2;
                    nextCur = NextPos(last = nextCur, backDir);//上一块砖的位置，下一步的位置
                    // A backward step counts only if nextCur is inside and a ball could roll
                    // forward from nextCur into last.
                    bool hit = nextCur >= 0 && CanMoveTo(nextCur, last, backDir ^ 1);
                    if (!hit || state[nextCur] >= 0)
                    {
                        // A ball behind cur counts as its striker only if it could push cur; an 8
                        // ball may only be struck by an 8 ball.
                        bool isBall = hit && state[nextCur] is >= 0 and < 16 && (!isBlackBall || Is8[state[nextCur]]);
                        int ncur = last;
                        if (candidates.Count > 0)
                        {
                            moved = true;//产生移动
                            // With 30% chance, a walk ended by a ball places cur right against
                            // that ball, which keeps the chain going.
                            if (isBall && Random.value < .3f) ncur = last;
                            else ncur = candidates[Random.Range(0, candidates.Count)];
                            state[ballPos[cur]] = -1;
                            state[ballPos[cur] = ncur] = cur;
                            candidates.Clear();//清空缓冲区
                        }
                        // When cur touches its striker, the walk continues from the striker,
                        // because forward it passed its motion to cur.
                        if (!isBall || ncur != last) break;
                        cur = state[nextCur];
                        isBlackBall = Is8[cur];
                        curDig = 0;
                    }
                    else
                    {
                        // The chance of taking a cell grows by 10% per cell; for example, the
                        // third free cell is taken with 30%. Failing that, with 25% per cell, it
                        // is taken if it has an occupied neighbour outside dir ^ 2 and dir ^ 3,
                        // which on square boards is the perpendicular axis.
                        if (Random.value < (++curDig) * 0.1f) candidates.Add(nextCur);
                        else if (Random.value < curDig * 0.25f)
                        {
                            for (int i = 0; i < TotalDir; i++)
                            {
                                if (((i ^ dir) >> 1) == 1) continue;
                                int pos = NextPos(nextCur, i);
                                if (pos >= 0 && state[pos] != -1)
                                {
                                    candidates.Add(nextCur);
                                    break;
                                }
                            }
                        }
                        // On the conveyor chapter, a walk may lay one conveyor on an unflagged
                        // bare cell, once a start cell exists and fewer than two are outstanding.
                        if (UseTrack && !trackFlag[nextCur] && dig == -1 && candidates.Count > 0 && addedTrackCount < 2 && downState[nextCur] == -1 && Random.value < 0.2f)
                        {
                            // Two codes per walk direction: backDir 2 gives -5 or -6, 1 gives -4
                            // or -5, 0 gives -3 or -6, and 3 gives -3 or -4. The turn applies on
                            // the next step.
                            downState[dig = nextCur] = -3 - (
                                backDir == 2 ? Random.Range(2, 4) :
                                backDir == 1 ? Random.Range(1, 3) :
                                backDir == 0 ? Random.Range(0, 2) * 3 :
                                Random.Range(0, 2));
                            addedTrackCount++;
                        }
                    }
                }
                // Only a round that moved a ball changes the board. The roll is replayed forward
                // from the stop cell, flagging cells from the ball's new start onward, up to the
                // blocker for types above 1, or to the edge for new balls.
                if (moved)
                {
                    bool reached = false;
                    int newBackDir = backDir ^ 1;
                    while (true)
                    {
                        if (last == ballPos[cur]) reached = true;//代表已经到过移动后所在的位置
                        if (reached) trackFlag[last] = true;
                        if (type > 1 && last == next) break;
                        if (downState[last] <= -3) newBackDir ^= 3 + downState[last] % 2;
                        last = NextPos(last, newBackDir);
                        if (last == -1) break;
                    }
                    // A conveyor the replayed roll never crossed, or one under the ball's new
                    // start, is removed again.
                    if (dig >= 0)
                    {
                        if (!trackFlag[dig] || dig == ballPos[cur]) { downState[dig] = -1; addedTrackCount--; }
                    }
                    // Ice also counts toward the limit of two used for conveyors.
                    if (type == 4) { addedTrackCount++; state[next] = 17; }
                    else if (type == 3) state[next] = 16;
                    else if (type < 2)
                    {
                        state[next] = index;
                        ballPos[index] = next;
                        Is8[index] = type == 1;
                        index++;
                    }
                }
            } while (++t != 100);
            // Rounds ran out before every ball was placed.
            if (!complete)
            {
                GeneratePuzzle();//防止后面的有一个所有球都没动过时的情况
                return;
            }
            // Sand goes on unflagged inner cells between the balls' extreme rows or columns, never
            // two in the same row or column. Each pick has a 40% chance of ending placement.
            if (UseDirt)
            {
                int minX, maxX, minZ, maxZ;
                minX = maxX = ballPos[0] % xx;
                minZ = maxZ = ballPos[0] / xx;
                foreach (int cur in ballPos)
                {
                    if (cur % xx < minX) minX = cur % xx;
                    if (cur % xx > maxX) maxX = cur % xx;
                    if (cur / xx < minZ) minZ = cur / xx;
                    if (cur / xx > maxZ) maxZ = cur / xx;
                }
                candidates.Clear();
                for (int i = 1; i < xx - 1; i++) for (int j = minZ + 1; j < maxZ; j++) if (!trackFlag[j * xx + i]) candidates.Add(j * xx + i);
                for (int i = minX + 1; i < maxX; i++) for (int j = 1; j < zz - 1; j++) if (!trackFlag[j * xx + i]) candidates.Add(j * xx + i);
                List<int> dirts = new();
                while (candidates.Count > 0)
                {
                    int cand = Random.Range(0, candidates.Count);
                    if (!dirts.Any(placed => (candidates[cand] / xx == placed / xx) || (candidates[cand] % xx == placed % xx)))
                    {
                        dirts.Add(candidates[cand]);
                        downState[candidates[cand]] = -2;
                    }
                    candidates.RemoveAt(cand);
                    if (Random.value < 0.4f) break;
                }
            }
        }
        /// <summary>
        /// Start cell for ball 0, at least two cells from every edge.
        /// </summary>
        int RandomPosInBound() => Random.Range(2, zz - 2) * xx + Random.Range(2, xx - 2);
        /// <summary>
        /// Returns the edge cell for dir. On square boards param is the row (dirs 0, 1) or the
        /// column (dirs 2, 3); on hex boards dirs 2 to 5 index a diagonal, and the result is where
        /// it meets an edge.
        /// </summary>
        int GetBoundaryPos(int dir, int param)
        {
            if (dir == 0) return param * xx + xx - 1;
            if (dir == 1) return param * xx;
            if (!Hexagon)
            {
                if (dir == 2) return (zz - 1) * xx + param;
                return param;
            }
            if (dir == 2)
            {
                if (param < -2) return (zz + 2 * param + 5) * xx - 1;
                return zz * xx - 4 - param;
            }
            if (dir == 3)
            {
                if (param < 0) return -param;
                return (param * 2 + 1) * xx;
            }
            if (dir == 4)
            {
                if (param < 5) return (2 * param - 1) * xx;
                return (zz - 1) * xx + param - 5;
            }
            if (param < 8) return param;
            return (param * 2 - 13) * xx - 1;
        }
        /// <summary>
        /// Returns (backDir ^ 1) &lt;&lt; 8 | ball index for the first ball along backDir, with
        /// conveyors turning the line. It returns -1 if the cell next to the edge is taken, the
        /// line is blocked or runs out, or use8ball is set and the ball found is not an 8.
        /// </summary>
        int HitInfo(int pos, int backDir, bool use8ball)
        {
            if (state[NextPos(pos, backDir)] >= 0) return -1;
            int next = pos;
            while ((next = NextPos(pos = next, backDir)) != -1)
            {
                if (!CanMoveTo(next, pos, backDir ^ 1)) return -1;
                if (state[next] is >= 0 and < 16)
                {
                    if (!use8ball || Is8[state[next]]) return (backDir ^ 1) << 8 | state[next];
                    return -1;
                }
                if (downState[next] <= -3) backDir ^= 3 + downState[next] % 2;
            }
            return -1;
        }
        /// <summary>
        /// Like the game's NextPos, but a step into the outer ring returns -1. Example on a 9 x 11
        /// board: from column 7, dir 0 gives -1, since 7 is not below xx - 2 = 7.
        /// </summary>
        int NextPos(int pos, int dir)
        {
            if (dir == 0) return pos % xx < xx - 2 ? pos + 1 : -1;
            if (dir == 1) return pos % xx > 1 ? pos - 1 : -1;
            if (!Hexagon)
            {
                if (dir == 2) return pos / xx < zz - 2 ? pos + xx : -1;
                return pos / xx > 1 ? pos - xx : -1;
            }
            if (dir == 2) return pos / xx < zz - 2 && pos % xx < xx - 1 - pos / xx % 2 ? pos + (pos / xx % 2 == 0 ? xx : xx + 1) : -1;
            if (dir == 3) return pos / xx > 1 && pos % xx > 1 - pos / xx % 2 ? pos - (pos / xx % 2 == 0 ? xx + 1 : xx) : -1;
            if (dir == 4) return pos / xx < zz - 2 && pos % xx > 1 - pos / xx % 2 ? pos + (pos / xx % 2 == 0 ? xx - 1 : xx) : -1;
            /* dir == 5 */
            return pos / xx > 1 && pos % xx < xx - 1 - pos / xx % 2 ? pos - (pos / xx % 2 == 0 ? xx : xx - 1) : -1;
        }
        /// <summary>
        /// Conveyor codes: -3 lets a ball leave in dir 1 or 2 and enter in 0 or 3; -4 leaves in 0
        /// or 2 and enters in 1 or 3; -5 leaves in 0 or 3 and enters in 1 or 2; -6 leaves in 1 or 3
        /// and enters in 0 or 2. Walls and ice (16, 17) block entry.
        /// </summary>
        bool CanMoveTo(int pos, int nextPos, int dir)
        {
            if (UseTrack)
            {
                if ((downState[pos] != -1 && !((downState[pos] == -3 && (dir == 1 || dir == 2)) || (downState[pos] == -4 && (dir == 0 || dir == 2)) || (downState[pos] == -5 && (dir == 0 || dir == 3)) || (downState[pos] == -6 && (dir == 1 || dir == 3)))) || state[nextPos] >= 16) return false;
                return downState[nextPos] == -1 || (downState[nextPos] == -3 && (dir == 0 || dir == 3)) || (downState[nextPos] == -4 && (dir == 1 || dir == 3)) || (downState[nextPos] == -5 && (dir == 1 || dir == 2)) || (downState[nextPos] == -6 && (dir == 0 || dir == 2));
            }
            // Off the conveyor chapter, a ball may leave only bare ground, but may enter sand.
            return downState[pos] == -1 && downState[nextPos] < 0 && state[nextPos] < 16;
        }
    }
}
