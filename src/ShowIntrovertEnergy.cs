/*
 * Shows a fill bar for the introvert's energy for a short time after each change, together with a
 * sound. At full energy it also replays an effect and shows a tip. Each new change restarts the
 * display timer, so the bar stays up for maxShowTime after the latest change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShowIntrovertEnergy : MonoBehaviour {
    private IntrovertEnergy introvertEnergy;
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
        if (introvertEnergy != null) {
            introvertEnergy.ValueChangedEvent -= OnValueChanged;
        }
    }
    private void Init() {
        introvertEnergy = GameSystem.Instance.IntrovertEnergy;
        introvertEnergy.ValueChangedEvent += OnValueChanged;
        Hide();
    }

    private void OnValueChanged(int value) {
        // Zero comes from resets, so a reset leaves the bar as it is and plays no sound.
        if (value == IntrovertEnergy.MinValue)
            return;
        // The bar fills by the share of MaxValue: 45 fills it to 0.45.
        barImg.fillAmount = value / (float)IntrovertEnergy.MaxValue;
        Show();
        AudioClip sound = addValueSound;
        if (value == IntrovertEnergy.MaxValue) {
            // Turning the effect off before turning it on makes it activate again, even if it was
            // already showing.
            maxValueEffect.SetActive(false);
            maxValueEffect.SetActive(true);
            sound = maxValueSound;
            TipsSystem.Instance.ShowTips("<size=120><color=yellow>推开门</color></size>，与世界相连。");
        }
        AudioSystem.Instance.PlaySound(sound, soundVolume);
    }

    private void Show() {
        // Stopping the running coroutine first means that an earlier timer cannot hide the bar
        // early.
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
    private IEnumerator ShowCoroutine() {
        appearanceGo.SetActive(true);
        yield return new WaitForSeconds(maxShowTime);
        Hide();
    }
}
