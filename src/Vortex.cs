/*
 * Spins its object 60 degrees per second about local z.
 */
using UnityEngine;

public class Vortex: MonoBehaviour {
    public int num;
    public int pos;

    private void Update() {
        transform.Rotate(0, 0, 60 * Time.deltaTime);
    }
}
