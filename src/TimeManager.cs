using UnityEngine;

/// <summary>
/// The game's time scale: pause and slow motion go through it.
/// </summary>
public static class TimeManager
{
    public static float scale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }
}
