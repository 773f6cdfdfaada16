/*
 * Builds an ice board on which balls keep rolling until blocked, break ice blocks they stop
 * against, and run off when they reach a border cell. Update moves every ball sharing the dragged
 * ball's number one cell per unit of schedule. History entries pack id << 16 | cell, and Undo
 * replays them back to a -1 marker.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainGameC : AbstractMainGame
{
    /// <summary>
    /// It is set once a rolling ball reaches a border cell. While it is set, Update keeps rolling
    /// the balls but never moves their cells on, until Restart or Undo clears it.
    /// </summary>
    private bool missing;

    public override void ReadConfig()
    {
        xx = Tools.ToNum(levelInfo.environment[1]);
        zz = Tools.ToNum(levelInfo.environment[2]);
        startX = -0.5f * xx + 0.5f;
        startZ = -0.5f * (zz - 3);
        Camera.main.GetComponent<Menu>().SetFOV((2 + xx) / 12.0f);
        int[] state = new int[xx * zz];
        int[] map = Tools.RandomNumber();
        foreach (string s in levelInfo.content.Split(' '))
        {
            if (s[0] >= '1' && s[0] <= '8')
            {
                int num = map[Tools.ToNum(s[0]) - 1];
                Ball ball = Instantiate(tools.balls[num - 1]).GetComponent<Ball>();
                ball.num = num;
                ball.id = balls.Count;
                ball.pos0 = Tools.ToNum(s[1]) + Tools.ToNum(s[2]) * xx;
                balls.Add(ball);
                upObj.Add(ball);
                if (s.Length > 3)
                {
                    GameObject v = new GameObject($"vortex{num}");
                    v.AddComponent<SpriteRenderer>().sprite = tools.vortices[(num & 7) - 1];
                    Vortex vortex = v.AddComponent<Vortex>();
                    vortex.num = num & 7;
                    vortex.pos = Tools.ToNum(s[3]) + Tools.ToNum(s[4]) * xx;
                    v.transform.position = GetPos(vortex.pos % xx, vortex.pos / xx, 0.01f);
                    v.transform.rotation = Quaternion.Euler(90, 0, 0);
                    vortices.Add(vortex);
                }
            }
            else if (s[0] == 'w' || s[0] == 'g')
            {
                // The meaning is the reverse of the painted board: w gives 1, a wall, and g gives
                // 0, open ice.
                int st = s[0] == 'w' ? 1 : 0;
                if (s.Length == 3)
                {
                    state[Tools.ToNum(s[2]) * xx + Tools.ToNum(s[1])] = st;
                }
                else
                {
                    int x0 = Tools.ToNum(s[1]), x1 = Tools.ToNum(s[2]), z0 = Tools.ToNum(s[3]), z1 = Tools.ToNum(s[4]);
                    for (int i = x0; i <= x1; i++)
                        for (int j = z0; j <= z1; j++)
                            state[j * xx + i] = st;
                }
            }
            else if (s[0] == 'i')
            {
                int pos = Tools.ToNum(s[2]) * xx + Tools.ToNum(s[1]);
                state[pos] = 2;
            }
        }
        int iceNum = 0;
        for (int i = 0; i < xx * zz; i++)
        {
            desk.Add(Instantiate(tools.iceDesk, GetPos(i % xx, i / xx, 0), Quaternion.Euler(90, 0, 0)));
            if (state[i] == 1)
            {
                Wall wall = Instantiate(tools.iceWall).AddComponent<Wall>();
                wall.pos = i;
                downObj.Add(wall);
            }
            else if (state[i] == 2)
            {
                Ice ice = Instantiate(tools.ice).AddComponent<Ice>();
                ice.pos0 = i;
                // Ice ids start at 17, above the below-16 range that Undo treats as ball indexes.
                ice.id = (++iceNum) + 16;
                upObj.Add(ice);
            }
        }
    }

    public override void Restart()
    {
        base.Restart();
        missing = false;
    }

    public override void Undo()
    {
        if (move == 0)
            return;
        ui.Find("moveText").GetComponent<Text>().text = $"步数 : {--move}";
        int info = history.Pop();
        // Pops entries until the -1 that ends one move, undoing each one. For example, 2 << 16 |
        // 30 = 131102 puts ball 2 back on cell 30.
        while (info != -1)
        {
            if ((info >> 16) < 16)
            {
                Ball ball = balls[info >> 16];
                // The ball is taken out before its cell changes and inserted afterwards, so upObj
                // holds it under its restored cell.
                if (upObj.FastFind(ball) != -1)
                    upObj.FastRemove(ball);
                ball.Undo(this, info & 65535);
                upObj.Insert(ball);
                RefreshBall2D(ball);
            }
            else
            {
                // Ice Undo restores its cell, makes it active and snaps its transform back, which
                // reverses the 100-unit shift that hid it.
                AbstractMoveableObject o = upObj.Find(g => g.id == info >> 16);
                o.Undo(this, info & 65535);
            }
            info = history.Pop();
        }
        rolling = false;
        rollingBalls = null;
        missing = false;
    }

    public override void SetRollingBall(Ball firstBall)
    {
        // All balls with the dragged ball's number roll together; with two balls of number 3, both
        // move.
        rollingBalls = balls.Where(ball => ball.num == firstBall.num).ToArray();
    }

    private void Update()
    {
        if (rolling && playing)
        {
            foreach (Ball ball in rollingBalls)
            {
                Tools.RollBy(ball, speed * Time.deltaTime * GetDirection());
                // A ball whose cell lies on the border sets missing.
                if (ball.pos / xx == 0 || ball.pos / xx == zz - 1 || ball.pos % xx == 0 || ball.pos % xx == xx - 1)
                    missing = true;
            }
            if (missing)
                return;
            // schedule counts cells travelled. At speed 5 and a 0.02 s frame it gains 0.1 per
            // frame, so the balls cross a cell about every ten frames.
            if ((schedule += Time.deltaTime * speed) > 1)
            {
                schedule -= 1;
                foreach (Ball ball in rollingBalls)
                    ball.pos = NextPos(ball.pos, dir);
                // The cells have already moved one step; when CanMove returns false, the balls
                // stop on these new cells.
                if (!CanMove())
                {
                    rolling = false;
                    foreach (Ball ball in rollingBalls)
                    {
                        Tools.RollTo(ball, GetPos(ball.pos % xx, ball.pos / xx, 0.5f));
                        upObj.Insert(ball);
                        RefreshBall2D(ball);
                        // Unbroken ice just ahead of a ball that has stopped is broken: it is moved
                        // out of view, marked inactive and logged so Undo can restore it.
                        if (upObj.At(NextPos(ball.pos, dir)) is Ice ice && ice.active)
                        {
                            ice.active = false;
                            ice.transform.position += 100 * Vector3.forward;
                            history.Push(ice.id << 16 | ice.pos);
                        }
                    }
                    rollingBalls = null;
                    // The level ends once every entry of settled is true.
                    if (settled.All(b => b))
                        GameOver();
                }
            }
        }
    }

    public override bool CanMoveTo(int pos, int dir)
    {
        int nextPos = NextPos(pos, dir);
        AbstractObject atDown = downObj.At(nextPos);
        AbstractMoveableObject atUp = upObj.At(nextPos);
        // Walls block, while an up piece blocks only while it is active, so broken ice no longer
        // does. Unlike the painted board, the ball's own cell is not checked.
        return atDown == null && (atUp == null || !atUp.active);
    }
}
