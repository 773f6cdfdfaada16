/*
 * Lays out a hexagonal board and maps its cells and six move directions to world space. ReadConfig
 * reads size and shape from levelInfo, marks open cells in a flat array indexed z * xx + x, puts
 * ground tiles on open cells and Wall objects on the rest, then spawns balls and optional
 * vortices. GetPos, NextPos, GetDirection and ParseDirection share one set of axes, so a step from
 * NextPos lands where GetDirection points.
 */
using UnityEngine;

public class MainGameD: AbstractMainGame {
    /// <summary>
    /// All six vectors have length 2/√3, the gap between neighbouring cell centers; index 2, for
    /// example, is one x step (2/√3, 0) plus one z step (-1/√3, 1).
    /// </summary>
    public override Vector3 GetDirection() {
        switch (dir) {
            case 0: return new Vector3(2f / Tools.sqrt3, 0, 0);
            case 1: return new Vector3(-2f / Tools.sqrt3, 0, 0);
            case 2: return new Vector3(Tools.sqrt3 / 3, 0, 1);
            case 3: return new Vector3(-Tools.sqrt3 / 3, 0, -1);
            case 4: return new Vector3(-Tools.sqrt3 / 3, 0, 1);
            default: return new Vector3(Tools.sqrt3 / 3, 0, -1);
        }
    }

    public override Vector3 GetPos(int x, int z, float y) {
        // Cell z raises world z by 1 and shifts world x back by 1/√3, which skews the grid into
        // hexagonal rows.
        return new Vector3(2f / Tools.sqrt3 * x + startX - z / Tools.sqrt3, y, z + startZ);
    }

    /// <summary>
    /// With indices z * xx + x, ±1 changes the column and ±xx the row, matching the axes in GetPos.
    /// </summary>
    public override int NextPos(int pos, int dir) {
        switch (dir) {
            case 0: return pos + 1;
            case 1: return pos - 1;
            case 2: return pos + xx + 1;
            case 3: return pos - xx - 1;
            case 4: return pos + xx;
            default: return pos - xx;
        }
    }

    public override int ParseDirection(Vector3 v) {
        // Splits the plane into 60-degree sectors centered on the six directions; e.g. v = (1, 0,
        // 1) is 45 degrees from +x with z > 0, giving 2.
        var angle = Vector3.Angle(v, Vector3.right);
        if (angle < 30) {
            return 0;
        } else if (angle < 90) {
            return v.z > 0 ? 2 : 5;
        } else if (angle < 150) {
            return v.z > 0 ? 4 : 3;
        } else {
            return 1;
        }
    }

    public override void ReadConfig() {
        xx = Tools.ToNum(levelInfo.environment[1]);
        zz = Tools.ToNum(levelInfo.environment[2]);
        // The zoom grows with board width; xx = 6 gives scale 1.
        Camera.main.GetComponent<Menu>().SetFOV((xx + 6) / 12f);
        var block = new int[xx * zz];
        // No shape marks rows 0 and zz - 1 or columns 0 and xx - 1, so the border becomes walls;
        // an unknown shape letter leaves every cell a wall.
        if (levelInfo.environment[3] == 't') {
            //梯形
            for (var z = 1; z < zz - 1; z++) {
                for (var x = z; x < xx - 1; x++) {
                    block[z * xx + x] = 1;
                }
            }
            startX = (xx - 2) / -Tools.sqrt3;
            startZ = -0.5f * (zz - 2);
        } else if (levelInfo.environment[3] == 'h') {
            //六边形
            for (var z = 1; z < zz - 1; z++) {
                for (var x = Mathf.Max(1, z - 3); x <= Mathf.Min(xx - 2, z + 3); x++) {
                    block[z * xx + x] = 1;
                }
            }
            startX = 4f / -Tools.sqrt3;
            startZ = -0.5f * 7;
        } else if (levelInfo.environment[3] == 'r') {
            //菱形
            for (var z = 1; z < zz - 1; z++) {
                for (var x = Mathf.Max(1, z - xx + 3); x <= Mathf.Min(xx - 2, z); x++) {
                    block[z * xx + x] = 1;
                }
            }
            startX = 1f / -Tools.sqrt3;
            startZ = -0.5f * (zz - 1);
        }
        for (var i = 0; i < xx * zz; i++) {
            if (block[i] == 1) {
                desk.Add(Instantiate(tools.hexGround, GetPos(i % xx, i / xx, 0), Quaternion.Euler(90, 0, 0)));
            } else {
                var obj = new GameObject($"wall_{i}");
                var wall = obj.AddComponent<Wall>();
                wall.pos = i;
                downObj.Add(wall);
            }
        }
        // map sends content slot k to ball number map[k - 1], so the same level text gets fresh
        // numbering on each load.
        var map = Tools.RandomNumber();
        foreach (var item in levelInfo.content.Split(' ')) {
            if (item[0] >= '1' && item[0] <= '8') {
                var num = map[Tools.ToNum(item[0]) - 1];
                var ball = Instantiate(tools.balls[num - 1]).GetComponent<Ball>();
                ball.num = num;
                ball.id = balls.Count;
                ball.pos0 = Tools.ToNum(item[1]) + Tools.ToNum(item[2]) * xx;
                balls.Add(ball);
                upObj.Add(ball);
                if (item.Length > 3) {
                    var obj = new GameObject($"vortex{num}");
                    obj.AddComponent<SpriteRenderer>().sprite = tools.vortices[(num & 7) - 1];
                    var vortex = obj.AddComponent<Vortex>();
                    // num & 7 maps 9 to 15 back onto 1 to 7, e.g. ball 11 uses vortices[2].
                    vortex.num = num & 7;
                    vortex.pos = Tools.ToNum(item[3]) + Tools.ToNum(item[4]) * xx;
                    obj.transform.position = GetPos(vortex.pos % xx, vortex.pos / xx, 0.01f);
                    obj.transform.rotation = Quaternion.Euler(90, 0, 0);
                    vortices.Add(vortex);
                }
            }
        }
    }
}
