/*
 * Shows the guide objects one after another, each for interval seconds, hiding the previous one as
 * the next appears. It then deactivates its own object, which happens at once if the array is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartGuide : MonoBehaviour
{
    [SerializeField]
    private float interval = 2.0f;
    [SerializeField]
    private GameObject[] guideGos;

    private void Start()
    {
        StartCoroutine(GuideCoroutine());
    }

    private IEnumerator GuideCoroutine()
    {
        for (int i = 0; i < guideGos.Length; ++i)
        {
            guideGos[i].SetActive(true);
            if (i > 0)
            {
                guideGos[i - 1].SetActive(false);
            }
            yield return new WaitForSeconds(interval);
        }

        gameObject.SetActive(false);
    }
}
