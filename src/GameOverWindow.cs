/*
 * Hides the game-over window at start, and shows it and stops the music when GameSystem raises
 * GameOverEvent. Its button reloads Main and restarts the music. Subscribing in Start relies on
 * GameSystem's Awake having set Instance already.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject windowGo;
    [SerializeField]
    private Button btn;

    private void OnDestroy()
    {
        if (GameSystem.Instance != null)
        {
            GameSystem.Instance.GameOverEvent -= OnGameOver;
        }
    }

    private void Start()
    {
        GameSystem.Instance.GameOverEvent += OnGameOver;
        
        windowGo.SetActive(false);
        btn.onClick.AddListener(Restart);
    }

    private void OnGameOver()
    {
        windowGo.SetActive(true);
        AudioSystem.Instance.StopBgm();
    }

    private void Restart()
    {
        SceneManager.LoadScene("Main");
        AudioSystem.Instance.PlayBgm();
    }
}
