/*
 * Builds a walled rectangular board from the level info. Border cells get wall pieces and inner
 * cells get ground tiles. Each ball token makes a ball, plus a vortex when the token has five
 * characters.
 */
using UnityEngine;

public class MainGameA : AbstractMainGame
{
    public override void ReadConfig()
    {
        xx = Tools.ToNum(levelInfo.environment[1]);
        zz = Tools.ToNum(levelInfo.environment[2]);
        startX = -0.5f * xx + 0.5f;
        startZ = -0.5f * zz + 0.5f;
        // The field of view scales with board width; for example, xx = 6 gives 12 / 12 = 1.
        Camera.main.GetComponent<Menu>().SetFOV((6 + xx) / 12.0f);
        for (int i = 0; i < xx * zz; i++)
        {
            // Row 0, row zz - 1, column 0 and column xx - 1 form the border. With xx = 6, cell 14
            // is column 2, row 2, an inner cell.
            if (i / xx == 0 || i / xx == zz - 1 || i % xx == 0 || i % xx == xx - 1)
            {
                Wall wall = Instantiate(tools.boxWall).AddComponent<Wall>();
                wall.pos = i;
                downObj.Add(wall);
            }
            else
            {
                desk.Add(Instantiate(tools.boxGround, GetPos(i % xx, i / xx, 0), Quaternion.Euler(90, 0, 0)));
            }
        }
        int[] map = Tools.RandomNumber();
        foreach (string s in levelInfo.content.Split(' '))
        {
            if (s[0] >= '1' && s[0] <= '8')
            {
                // The ball's number comes from the map slot, not straight from the token, so
                // tokens with equal first characters always share a number.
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
        }
    }
}
