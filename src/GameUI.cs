/*
 * At Start, buttons found by child name are bound to game and menu actions: quit, undo and restart
 * on the main bar, quit, restart or next level on the game-over panel, and quit or new game on the
 * small panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    private void Start()
    {
        /* Menu Options */
        transform.Find("menu").GetComponent<Button>().onClick.AddListener(Camera.main.GetComponent<Menu>().QuitGame);
        transform.Find("undo").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<AbstractGame>().Undo());
        transform.Find("restart").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<AbstractGame>().Restart());

        /* Game Over Options */
        Transform gameOver = transform.Find("gameOver");
        // A method group binds the Menu found at Start. The lambdas, like the one on the mini
        // panel, look the component up on the camera at click time.
        gameOver.Find("button1").GetComponent<Button>().onClick.AddListener(Camera.main.GetComponent<Menu>().QuitGame);
        gameOver.Find("button2").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<AbstractGame>().Restart());
        gameOver.Find("button3").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<AbstractGame>().NextLevel());

        /* Mini Game Over Options */
        Transform gameOverMini = transform.Find("gameOverMini");
        gameOverMini.Find("button1").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<Menu>().QuitGame());
        gameOverMini.Find("button2").GetComponent<Button>().onClick.AddListener(() => Camera.main.GetComponent<AbstractGame>().NewGame());
    }
}
