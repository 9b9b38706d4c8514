/*
 * Runs the opening screen. After a delay the door appears and becomes clickable. The first click
 * after that opens it, plays a sound and ends the background animation, then after a second delay
 * loads the Main scene and starts the music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Begin : MonoBehaviour
{
    [SerializeField]
    private float showDoorDelayTime = 2.0f;
    [SerializeField]
    private float switchSceneDelayTime = 4.0f;
    [Range(0, 1)]
    [SerializeField]
    private float soundVolume = 0.5f;

    [SerializeField]
    private GameObject doorGo;
    private bool canClick;
    private bool hasClick;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Animator doorAnim;
    [SerializeField]
    private Animator bgAnim;
    [SerializeField]
    private AudioClip clickSound;

    private void Start()
    {
        doorGo.SetActive(false);
        canClick = false;
        hasClick = false;

        // Invoke finds the method by name, so renaming ShowDoor or ToMainScene breaks the delayed
        // calls without any compile error.
        Invoke("ShowDoor", showDoorDelayTime);
        btn.onClick.AddListener(OnClick);
    }

    private void ShowDoor()
    {
        doorGo.SetActive(true);
        canClick = true;
    }

    private void OnClick()
    {
        // hasClick makes the click act only once, and canClick ignores clicks made before ShowDoor
        // has run.
        if (hasClick)
        {
            return;
        }
        if (! canClick)
        {
            return;
        }

        doorAnim.SetBool("IsOpen", true);
        AudioSystem.Instance.PlaySound(clickSound, soundVolume);
        bgAnim.SetTrigger("End");
        Invoke("ToMainScene", switchSceneDelayTime);
        hasClick = true;
    }

    private void ToMainScene()
    {
        SceneManager.LoadScene("Main");
        AudioSystem.Instance.PlayBgm();
    }
}
