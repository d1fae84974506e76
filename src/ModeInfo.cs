using UnityEngine;

/// <summary>
/// The mode the player chose in the menu, kept across scenes.
/// </summary>
public class ModeInfo : MonoBehaviour
{
    static ModeInfo sington;

    public bool freeMode;

    public bool xMode;

    public static ModeInfo GetSington()
    {
        if (sington == null)
        {
            sington = new GameObject("ModeInfo").AddComponent<ModeInfo>();
        }

        return sington;
    }

    public bool IsInFreeMode()
    {
        return freeMode;
    }

    public bool IsInXMode()
    {
        return xMode;
    }
}
