using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named piece of UI that is shown or hidden by name, such as the stars of the win screen. Nothing is
/// animated here: the show and hide tweens end where SetTweenTarget and SetTweenHide put it at once.
/// </summary>
public class UITween : MonoBehaviour
{
    static readonly List<UITween> tweens = new List<UITween>();

    public string tweenName;

    public bool shown;

    void Awake()
    {
        tweens.Add(this);
    }

    static void Set(string name, bool show)
    {
        tweens.RemoveAll(t => t == null);
        foreach (UITween tween in tweens)
        {
            if (tween.tweenName == name)
            {
                tween.shown = show;
            }
        }
    }

    public static void ShowTween(string name)
    {
        Set(name, true);
    }

    public static void HideTween(string name)
    {
        Set(name, false);
    }

    public static void SetTweenHide(string name)
    {
        Set(name, false);
    }

    public static void SetTweenTarget(string name)
    {
        Set(name, true);
    }
}
