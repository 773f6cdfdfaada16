/*
 * Board pieces share one flat cell index, pos, read as column pos % xx and row pos / xx, and
 * CompareTo orders pieces by it. Restart places each piece over its cell, 0.5 up for solid pieces
 * and 0.005 for flat ones. Movable pieces also go back to pos0 and become active, and Undo returns
 * one to a given cell.
 */
using System;
using UnityEngine;

public class AbstractObject : MonoBehaviour, IComparable<AbstractObject>
{
    public int pos;
    /// <summary>
    /// Gives the difference of cell indexes; for example, pos 7 against pos 12 gives -5.
    /// </summary>
    public int CompareTo(AbstractObject other) => pos - other.pos;

    public virtual void Restart(AbstractGame game)
    {
        transform.localPosition = game.GetPos(pos % game.xx, pos / game.xx, 0.5f);
    }
}


public class AbstractMoveableObject : AbstractObject
{
    public int id;
    public int pos0;
    public bool active;

    public override void Restart(AbstractGame game)
    {
        pos = pos0;
        active = true;
        transform.localPosition = game.GetPos(pos % game.xx, pos / game.xx, 0.5f);
    }

    public virtual void Undo(AbstractGame game, int info)
    {
        pos = info;
        active = true;
        transform.localPosition = game.GetPos(pos % game.xx, pos / game.xx, 0.5f);
    }
}

public class Wall : AbstractObject { }

public class Dirt : AbstractObject
{
    public override void Restart(AbstractGame game)
    {
        transform.localPosition = game.GetPos(pos % game.xx, pos / game.xx, 0.005f);
        transform.localRotation = Quaternion.Euler(90, 0, 0);
    }
}

public class Ice : AbstractMoveableObject { }

public class Track : AbstractObject
{
    public int state;
    public override void Restart(AbstractGame game)
    {
        transform.localPosition = game.GetPos(pos % game.xx, pos / game.xx, 0.005f);
        // State -3 lies flat with no turn, and each step down adds another -90 degrees, so state
        // -5 gives -180.
        transform.localRotation = Quaternion.Euler(90, 0, -90 * (-3 - state));
    }
    public bool Test(int dir, bool from)
    {
        // States -3, -4 and -5, and any other value, each allow one pair of directions; from
        // inverts the result, so with from true it reports dirs outside the pair.
        return (state switch
        {
            -3 => dir == 1 || dir == 2,
            -4 => dir == 0 || dir == 2,
            -5 => dir == 0 || dir == 3,
            _ => dir == 1 || dir == 3,
        }) ^ from;
    }
}
