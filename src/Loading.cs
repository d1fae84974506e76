using UnityEngine;

/// <summary>
/// Goes to a scene through the loading scene, which loads sceneName.
/// </summary>
public static class Loading
{
    public static string sceneName;

    public static void LoadScene(string sceneName, string loadingSceneName)
    {
        Loading.sceneName = sceneName;
        Application.LoadLevel(loadingSceneName);
    }
}
