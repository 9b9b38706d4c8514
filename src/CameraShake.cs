/*
 * Shakes the main camera by jumping it to random offsets around the position it had when this
 * component woke, then putting it back. Instance creates a host object on first use if none
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Transform cameraTrans;

    public static CameraShake Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("CameraShake").AddComponent<CameraShake>();
            }
            return instance;
        }
    }
    private static CameraShake instance;

    private IEnumerator shakeCoroutine;
    private Vector3 originalPos;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        cameraTrans = Camera.main.transform;
        // The rest position is read only once, so every shake returns the camera to this spot.
        originalPos = cameraTrans.position;
    }

    public void ShakeCamera(float duration = 0.1f, float maxShakeDistance = 0.5f, float rate  = 1.0f)
    {
        // A new shake cancels the running one and starts over, instead of stacking offsets.
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
            shakeCoroutine = null;
        }

        shakeCoroutine = ShakeCoroutine(duration, maxShakeDistance, rate);
        StartCoroutine(shakeCoroutine);
    }

    private IEnumerator ShakeCoroutine(float duration, float maxShakeDistance, float rate)
    {
        float timer = duration;
        while (timer > 0.0f)
        {
            // insideUnitSphere gives an offset of length up to 1 in x, y and z, scaled here to at
            // most maxShakeDistance.
            cameraTrans.position = originalPos + Random.insideUnitSphere * maxShakeDistance;
            timer -= Time.deltaTime * rate;

            yield return new WaitForSeconds(Time.deltaTime * rate);
        }

        cameraTrans.position = originalPos;

        StopCoroutine(shakeCoroutine);
        shakeCoroutine = null;
    }
}
