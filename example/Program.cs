using System;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for one play of level 1 (builds the scene, runs frames, delivers the
/// car's trigger contacts) and prints what the player would see.
/// </summary>
public static class Program
{
    static CarParkGameRule rule;

    public static void Main()
    {
        rule = LevelScene.Build();
        Host.Run(0.5f);
        Say("Level " + rule.level + " with " + rule.userCar.name + ": " + rule.missionCount + " mission points, best time " +
            rule.uiCtrl.bestTime.text + ", camera " + rule.followCamera.current.name + ", " + rule.musicText.text + " on " + MasterAudio.playlist);

        foreach (GameObject point in GameObject.FindGameObjectsWithTag("MissionPoint"))
        {
            DriveTo(point, 12);
            Say("Parked at " + point.name + ": camera " + rule.followCamera.current.name + ", control " + rule.userCar.canControl);
            Host.Run(3.5f);
            Say("Passengers in: control " + rule.userCar.canControl + ", " + rule.missionCount + " mission points left, final point shown " +
                rule.finalPoint.activeSelf);
        }

        DriveTo(rule.finalPoint, 10);
        Say("Parked at the final point");
        Host.Run(3);
        Say("Mission complete: " + string.Join(", ", MasterAudio.sounds));
        Host.Run(5);
        Say("Win screen open " + rule.uiCtrl.winText.gameObject.activeSelf + ": " + rule.uiCtrl.winText.text);
        int stars = (Shown("Star1") ? 1 : 0) + (Shown("Star2") ? 1 : 0) + (Shown("Star3") ? 1 : 0);
        global::Main data = global::Main.Sington();
        Say(stars + " stars, coins " + data.GetUserData().money + ", level 2 unlocked " + data.GetNowLevelData(2).isunlcok +
            ", rate prompt " + Shown("RateOver"));
    }

    public static bool Shown(string tweenName)
    {
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<UITween>(), t => t.tweenName == tweenName && t.shown);
    }

    /// <summary>
    /// Runs the frames the drive takes, puts the car at the point and delivers its ParkCube's contact.
    /// </summary>
    static void DriveTo(GameObject point, float seconds)
    {
        Host.Run(seconds);
        rule.userCar.transform.position = point.transform.position;
        LevelScene.Touch(point, rule);
    }

    static void Say(string seen)
    {
        string info = rule.uiCtrl.infoText.text;
        Console.WriteLine("[" + rule.uiCtrl.timeText.text + "] " + (info == null ? "" : info + ": ") + seen);
    }
}
