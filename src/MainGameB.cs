/*
 * Builds a board painted by cell tokens. State 1 cells get rock ground, state 2 cells get dirt,
 * and every other cell, including any no token names, gets an invisible wall. Balls and vortices
 * are made as on the walled board, and CanMoveTo lets a ball enter dirt but not leave it.
 */
using UnityEngine;

public class MainGameB : AbstractMainGame
{
    public override void ReadConfig()
    {
        xx = Tools.ToNum(levelInfo.environment[1]);
        zz = Tools.ToNum(levelInfo.environment[2]);
        startX = -0.5f * xx + 0.5f;
        startZ = -0.5f * zz + 0.5f;
        Camera.main.GetComponent<Menu>().SetFOV((5 + xx) / 12.0f);
        // Every cell starts at 0, which the loop below turns into a wall.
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
                // In this class w gives 0, a wall, and g gives 1, ground.
                int st = s[0] == 'w' ? 0 : 1;
                if (s.Length == 3)
                {
                    state[Tools.ToNum(s[2]) * xx + Tools.ToNum(s[1])] = st;
                }
                else
                {
                    // A five-character token fills a rectangle: columns from s[1] to s[2] and rows
                    // from s[3] to s[4].
                    int x0 = Tools.ToNum(s[1]), x1 = Tools.ToNum(s[2]), z0 = Tools.ToNum(s[3]), z1 = Tools.ToNum(s[4]);
                    for (int i = x0; i <= x1; i++)
                        for (int j = z0; j <= z1; j++)
                            state[j * xx + i] = st;
                }
            }
            else if (s[0] == 'h')
            {
                // An h token marks one cell as dirt, with column s[1] and row s[2], the same order
                // as in ball tokens.
                int pos = Tools.ToNum(s[2]) * xx + Tools.ToNum(s[1]);
                state[pos] = 2;
            }
        }
        // A single grass surface lies under the whole board, 0.01 below the tile height of 0.
        desk.Add(Instantiate(tools.grassDesk, 0.01f * Vector3.down, Quaternion.identity));
        for (int i = 0; i < xx * zz; i++)
        {
            if (state[i] == 1)
            {
                desk.Add(Instantiate(tools.rockGround, GetPos(i % xx, i / xx, 0), Quaternion.Euler(90, 0, 0)));
            }
            else if (state[i] == 2)
            {
                Dirt dirt = Instantiate(tools.dirt).AddComponent<Dirt>();
                dirt.pos = i;
                downObj.Add(dirt);
            }
            else
            {
                // The wall is an empty GameObject with no mesh, so it blocks only through its
                // entry in downObj.
                Wall wall = new GameObject().AddComponent<Wall>();
                wall.pos = i;
                downObj.Add(wall);
            }
        }
    }

    public override bool CanMoveTo(int pos, int dir)
    {
        int nextPos = NextPos(pos, dir);
        AbstractObject at = downObj.At(nextPos);
        // A ball on a cell that holds a down piece, such as dirt, cannot move. The next cell must
        // hold no up piece and either nothing below it or dirt, so walls block.
        return downObj.At(pos) == null &&
            upObj.At(nextPos) == null &&
            (at == null || at is Dirt);
    }
}
