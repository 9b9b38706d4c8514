/*
 * Plays the win sequence when GameSystem calls ShowWinProcess. The home animation starts and the
 * door and heart vanish. The result window opens after delayShowWindowTime and its text after
 * delayShowTextTime, and the buttons restart or quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameWin : MonoBehaviour
{
    [SerializeField]
    private Animator homeAnim;
    [SerializeField]
    private GameObject doorGo;
    [SerializeField]
    private GameObject windowGo;
    [SerializeField]
    private float delayShowWindowTime = 2.0f;
    [SerializeField]
    private float delayShowTextTime = 5.0f;

    [SerializeField]
    private Button restartBtn;
    [SerializeField]
    private Button exitBtn;

    [SerializeField]
    private GameObject textGo;

    private void Start()
    {
        restartBtn.onClick.AddListener(Restart);
        exitBtn.onClick.AddListener(ExitGame);
        windowGo.SetActive(false);
        textGo.SetActive(false);
    }

    public void ShowWinProcess()
    {
        OnGameWin();
    }

    private void OnGameWin()
    {
        homeAnim.enabled = true;
        doorGo.SetActive(false);
        GameSystem.Instance.Heart.Hit();
        // Deactivating the heart object also stops the rebirth coroutine that Hit just started, so
        // the heart stays hidden.
        GameSystem.Instance.Heart.gameObject.SetActive(false);
        Invoke("OpenWindow", delayShowWindowTime);
        Invoke("ShowText", delayShowTextTime);
    }

    private void ShowText()
    {
        textGo.SetActive(true);
    }

    private void OpenWindow()
    {
        windowGo.SetActive(true);
    }

    private void ExitGame()
    {
        Application.Quit();
    }

    private void Restart()
    {
        SceneManager.LoadScene("Main");
        // AudioSystem lives on across the scene load, so the click sound still plays.
        AudioSystem.Instance.PlayBtnSound();
    }
}
