// Stand-in for UniWebView, a third-party web view: nothing is shown. Load reports the page as started,
// Show marks the view shown, InternalOnShouldClose closes it (the view's object is destroyed).
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public event PageStartedDelegate OnPageStarted;

    public string url;
    public bool shown;

    public void SetUrl(string url) => this.url = url;

    public void Load(string url)
    {
        this.url = url;
        OnPageStarted?.Invoke(this, url);
    }

    public void Show()
    {
        shown = true;
        Engine.Note("[web view] " + url);
    }

    public void InternalOnShouldClose()
    {
        shown = false;
        Engine.Note("[web view closed]");
        Destroy(gameObject);
    }
}
