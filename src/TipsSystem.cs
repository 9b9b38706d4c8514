/*
 * Shows a tip by cloning a hidden template under the same parent, writing the text into the
 * clone's Text and activating it. The template itself stays hidden, and each call adds a new
 * clone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsSystem : MonoBehaviour
{
    public static TipsSystem Instance { get; private set; }

    [SerializeField]
    private GameObject tipTemplate;

    private void Awake()
    {
        Instance = this;
        tipTemplate.SetActive(false);
    }

    public void ShowTips(string content)
    {
        GameObject go = Instantiate(tipTemplate, tipTemplate.transform.parent);
        go.GetComponentInChildren<Text>().text = content;
        go.SetActive(true);
    }
}
