/*
 * Static loading overlay: Show sets the text, defaulting to the localized connecting message, and
 * activates the overlay. Its spinner appears only after 0.3 s, so brief waits show just the label.
 * Show and Hide need Awake to have set the instance.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    static Loading instance;
    public GameObject loading;
    public UILabel label;

    float delay;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        loading.SetActive(false);
        delay = 0.3f;
    }

    void Update()
    {
        if (delay >= 0) {
            delay -= Time.deltaTime;
            if (delay < 0)
                loading.SetActive(true);
        }
    }

    public static void Show(string info = null)
    {
        instance.label.text = info == null ? Localization.Get("connecting") : info;
        instance.gameObject.SetActive(true);
        instance.transform.localPosition = Vector3.zero;
    }

    public static void Hide()
    {
        instance.gameObject.SetActive(false);
    }
}
