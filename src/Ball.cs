/*
 * A ball is a movable piece whose Undo rolls it back to the restored cell rather than snapping it
 * there, and a mouse drag on it becomes a move request.
 */
using UnityEngine;

public class Ball : AbstractMoveableObject
{
    public int num;

    public override void Restart(AbstractGame game)
    {
        base.Restart(game);
        transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    public override void Undo(AbstractGame game, int info)
    {
        pos = info;
        active = true;
        Tools.RollTo(this, game.GetPos(pos % game.xx, pos / game.xx, 0.5f));
    }

    public void RollBy(Vector3 v)
    {
        Tools.RollBy(this, v);
    }

    public void RollTo(Vector3 v)
    {
        Tools.RollTo(this, v);
    }

    private void OnMouseDrag()
    {
        Vector3 delta = new Vector3(Input.GetAxis("Mouse X"), 0, Input.GetAxis("Mouse Y"));
        // The mouse axes map onto the board's x-z plane, and a smaller drag is ignored. The
        // request goes to the game component on the main camera.
        if (delta.magnitude > 0.2f)
            Camera.main.GetComponent<AbstractGame>().InputMove(this, delta);
    }
}
