/*
 * Mirrors the introvert bar for the player's energy. Every non-zero change fills the bar by its
 * share of MaxValue, shows it for maxShowTime and plays a sound. At full energy it also replays an
 * effect, switches to the max sound and shows a tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShowPlayerEnergy : MonoBehaviour {
    private PlayerEnergy playerEnergy;
    [SerializeField]
    private float maxShowTime = 2;
    [SerializeField]
    private GameObject appearanceGo;
    [SerializeField]
    private Image barImg;
    private IEnumerator showCoroutine;
    [SerializeField]
    private float soundVolume = 0.1f;
    [SerializeField]
    private GameObject maxValueEffect;
    [SerializeField]
    private AudioClip addValueSound, maxValueSound;
    private void Start() {
        Init();
    }
    private void OnDestroy() {
        if (playerEnergy != null) {
            playerEnergy.ValueChangedEvent -= OnValueChanged;
        }
    }
    private void Init() {
        playerEnergy = GameSystem.Instance.PlayerEnergy;
        playerEnergy.ValueChangedEvent += OnValueChanged;
        // The bar starts hidden until the first non-zero change arrives.
        Hide();
    }

    private void OnValueChanged(int value) {
        // A reset to zero is skipped, leaving the bar hidden or as it was last shown.
        if (value == PlayerEnergy.MinValue)
            return;
        // Fill is the share of MaxValue: 60 gives 0.6.
        barImg.fillAmount = value / (float)PlayerEnergy.MaxValue;
        Show();
        AudioClip sound = addValueSound;
        if (value == PlayerEnergy.MaxValue) {
            // Deactivating and then activating the effect makes a still-active effect start anew.
            maxValueEffect.SetActive(false);
            maxValueEffect.SetActive(true);
            sound = maxValueSound;
            TipsSystem.Instance.ShowTips("可以<size=120><color=yellow>开门</color></size>啦！");
        }
        AudioSystem.Instance.PlaySound(sound, soundVolume);
    }

    private void Show() {
        Hide();
        showCoroutine = ShowCoroutine();
        StartCoroutine(showCoroutine);
    }
    private void Hide() {
        if (showCoroutine != null) {
            StopCoroutine(showCoroutine);
            showCoroutine = null;
        }
        appearanceGo.SetActive(false);
    }
    /// <summary>
    /// Ends by calling Hide, which also clears showCoroutine, so the next Show starts fresh.
    /// </summary>
    private IEnumerator ShowCoroutine() {
        appearanceGo.SetActive(true);
        yield return new WaitForSeconds(maxShowTime);
        Hide();
    }
}
