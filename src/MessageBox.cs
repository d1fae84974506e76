using UnityEngine;

/// <summary>
/// A tip box with one button; the button closes it and calls back.
/// </summary>
public class MessageBox : MonoBehaviour
{
    public string text;

    public string buttonText;

    public System.Action callback;

    public static MessageBox ShowTip(string text, string buttonText, System.Action callback)
    {
        MessageBox box = new GameObject("MessageBox").AddComponent<MessageBox>();
        box.text = text;
        box.buttonText = buttonText;
        box.callback = callback;
        return box;
    }

    public void OnButton()
    {
        if (callback != null)
        {
            callback();
        }

        Destroy(gameObject);
    }
}
