using UnityEngine;

/// <summary>
/// The vehicle radio's display, shown while the music plays.
/// </summary>
public class RadioUI : MonoBehaviour
{
    public void StartPlay()
    {
        gameObject.SetActive(true);
    }

    public void StopPlay()
    {
        gameObject.SetActive(false);
    }
}
