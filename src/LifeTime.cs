/*
 * Plays an optional clip through AudioSystem when the object starts, and destroys the object
 * lifeTime seconds later.
 */
using UnityEngine;

public class LifeTime : MonoBehaviour
{
    [SerializeField]
    private float lifeTime = 2.0f;
    [SerializeField]
    private AudioClip clip;
    [SerializeField]
    private float clipVolume = 0.1f;

    private void Start()
    {
        if (clip != null)
        {
            AudioSystem.Instance.PlaySound(clip, clipVolume);
        }
        // Invoke looks the method up by name, so this call depends on the private Destroy below.
        Invoke("Destroy", lifeTime);
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
