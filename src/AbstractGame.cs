/*
 * Base game component holding the board width and depth (xx, zz), the two ordered object layers,
 * the ball and vortex lists, a move history stack and the chapter and level indices; subclasses
 * supply level setup, movement, undo and teardown.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGame : MonoBehaviour 
{
    public int xx;
    public int zz;

    protected readonly OrderedList<AbstractMoveableObject> upObj = new OrderedList<AbstractMoveableObject>();
    protected readonly OrderedList<AbstractObject> downObj = new OrderedList<AbstractObject>();
    protected readonly List<Ball> balls = new List<Ball>();
    protected readonly List<Vortex> vortices = new List<Vortex>();

    protected readonly Stack<int> history = new Stack<int>();

    public int chapter;
    public int level;

    public abstract void NewGame();
    public abstract void NextLevel();
    public abstract Vector3 GetPos(int x, int z, float y);
    public abstract void Restart();
    public abstract void Undo();
    public abstract int ParseDirection(Vector3 v);
    public abstract void InputMove(Ball ball, int dir);
    public abstract void QuitGame();

    /// <summary>
    /// Converts a direction vector to a direction index, then forwards it to the integer overload.
    /// </summary>
    public void InputMove(Ball ball, Vector3 v)
    {
        InputMove(ball, ParseDirection(v));
    }
}
