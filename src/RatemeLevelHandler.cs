using UnityEngine;

/// <summary>
/// Asks the player to rate the game: the first completion of each level id gives the prompt.
/// </summary>
public class RatemeLevelHandler
{
    static readonly RatemeLevelHandler instance = new RatemeLevelHandler();

    public static RatemeLevelHandler GetInstance()
    {
        return instance;
    }

    public void CompleteLevel(string levelId, System.Action showPrompt)
    {
        if (PlayerPrefs.GetInt("RatemeLevel" + levelId, 0) == 1)
        {
            return;
        }

        PlayerPrefs.SetInt("RatemeLevel" + levelId, 1);
        showPrompt();
    }
}
