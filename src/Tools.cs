/*
 * Holds prefabs and sprites set in the scene, plus static helpers for level parsing, rolling and
 * ball numbering.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tools: MonoBehaviour {
    public GameObject[] balls;
    public GameObject[] entries;
    public GameObject boxGround;
    public GameObject boxWall;
    public GameObject grassDesk;
    public GameObject rockGround;
    public GameObject dirt;
    public GameObject iceDesk;
    public GameObject iceWall;
    public GameObject ice;
    public GameObject hexGround;
    public GameObject sandDesk;
    public GameObject sandWall;
    public GameObject track;
    public Sprite[] balls2D;
    public Sprite[] vortices;
    public Sprite starOn;
    public Sprite starOff;
    public Sprite starNull;
    public static readonly float sqrt3 = Mathf.Sqrt(3);

    public static int ToNum(char c) {
        // Digits give 0 to 9 and lowercase letters count on from 10, e.g. 'c' gives 12.
        return c < 'a' ? c - '0' : c - 'a' + 10;
    }

    //ball滚动到位置v
    public static void RollTo(Ball ball, Vector3 v) {
        RollBy(ball, v - ball.transform.localPosition);
    }

    //ball滚动到距离原位置v
    public static void RollBy(Ball ball, Vector3 v) {
        ball.transform.localPosition += v;
        // Turning |v| * 2 radians about up × v is rolling without slipping for radius 0.5.
        ball.transform.Rotate(Vector3.Cross(Vector3.up, v), v.magnitude * 2 * Mathf.Rad2Deg, Space.World);
    }

    //生成1~15编号球
    public static int[] RandomNumber() {
        var t = new int[8];
        var ran = new List<int>();
        for (var i = 0; i < 7; i++) {
            ran.Add(i + 1);
        }
        for (var i = 0; i < 7; i++) {
            var r = Random.Range(0, 7 - i);
            // Draws 1 to 7 without repeats and adds 8 with even odds, so slots 0 to 6 get distinct
            // numbers from 1 to 15; slot 7 stays 8.
            t[i] = ran[r] + (Random.value < 0.5f ? 8 : 0);
            ran.RemoveAt(r);
        }
        t[7] = 8;
        return t;
    }
}
