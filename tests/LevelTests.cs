/*
 * Runs whole level sessions of CarParkGameRule through the test host and checks what a player
 * would see: UI texts, cameras, car control, saved prefs, and the audio, ad and analytics records.
 * Each test calls Host.Reset in the constructor, builds the scene with Begin, moves simulated time
 * forward with Host.Run, then asserts. A test that plays more than one session calls Host.Reset
 * again before each later Begin. It sets mode flags or prefs between the reset and Begin so that
 * the build sees them. Calls to Host.Run add up, so time thresholds in the asserts count every
 * earlier run, including Begin's.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Set by Begin; every assertion reads the level through this rule.
    /// </summary>
    CarParkGameRule rule;

    public LevelTests()
    {
        Host.Reset();
    }

    /// <summary>
    /// Builds the level and runs half a second so start-up work has happened; the timer asserts
    /// count this 0.5 s.
    /// </summary>
    void Begin()
    {
        rule = LevelScene.Build();
        Host.Run(0.5f);
    }

    static bool Shown(string tweenName)
    {
        return Program.Shown(tweenName);
    }

    /// <summary>
    /// Unity names instantiated copies with a (Clone) suffix, so this detects that the prefab was
    /// spawned into the scene.
    /// </summary>
    static bool Loaded(string prefabName)
    {
        return Object.FindObjectsOfType<Transform>().Any(t => t.name == prefabName + "(Clone)");
    }

    /// <summary>
    /// A named object with a sphere collider, passed as cargo to the goods trigger's callbacks.
    /// </summary>
    static Collider Thing(string name)
    {
        return new GameObject(name).AddComponent<SphereCollider>();
    }

    [Fact]
    public void LevelStartLoadsTheLevelAndVehicleAndStartsTimerCameraAndMusic()
    {
        Begin();
        Assert.True(Loaded("Level1") && Loaded("Bus1"));
        Assert.Equal(rule.userCar.transform, rule.followCamera.target);
        Assert.Equal(-2, rule.followCamera.cameraSettings.Single(s => s.name == "FristCamera").distance);
        // After Begin's 0.5 s, a 120 s countdown reads about 119.5; the band allows for frame-step
        // error.
        Assert.InRange(rule.time, 119.4f, 119.6f);
        Assert.Equal(2, rule.missionCount);
        Assert.Equal("Camera1", rule.followCamera.current.name);
        Assert.Equal("InGame", MasterAudio.playlist);
        // The best-time target starts at 01:30 and drops as thresholds pass (see the timer test).
        Assert.Equal("01:30", rule.uiCtrl.bestTime.text);
        Assert.Equal(1, SDKManager.Instance().interstitialsShown);
        // Normal mode sends no analytics event at start, unlike free and x mode below.
        Assert.Empty(AnalyticsEvent.events);
    }

    [Fact]
    public void FreeModeAndXModeStartTheirLevelAndCountUp()
    {
        ModeInfo.GetSington().freeMode = true;
        Begin();
        Assert.True(Loaded("FreeMode"));
        Host.Run(1);
        Assert.InRange(rule.time, 2.4f, 2.6f);
        // The expected event text ends in a space and must match exactly.
        Assert.Equal(new[] { "enter free mode " }, AnalyticsEvent.events);

        Host.Reset();
        ModeInfo.GetSington().xMode = true;
        Begin();
        Assert.Equal(rule.xmode, XModeManager.instance);
        Assert.Equal(new[] { "enter x Mode" }, AnalyticsEvent.events);

        Host.Reset();
        ModeInfo.GetSington().xMode = true;
        // With this pref set, x mode loads the XMode2 level and the rule's own x mode object is
        // switched off.
        PlayerPrefs.SetInt("isaddxmode2", 1);
        Begin();
        Assert.True(Loaded("XMode2"));
        Assert.False(rule.xmode.gameObject.activeSelf);
    }

    [Fact]
    public void TimerPassesTheThresholdsAndTimesOut()
    {
        Begin();
        // Steps of 0.1 s. With Begin's 0.5 s, about 30.5 s have passed and 89.5 s remain: past the
        // first star threshold, and the best-time target now reads 01:00.
        Host.Run(30, 0.1f);
        Assert.True(Shown("BestStar1"));
        Assert.False(Shown("BestStar2"));
        Assert.Equal("01:00", rule.uiCtrl.bestTime.text);
        // 91 more seconds bring the total to about 121.5 s, past the 120 s limit. The last star
        // shows, the time-out message appears and the time scale drops to 0.
        Host.Run(91, 0.5f);
        Assert.True(Shown("BestStar3"));
        Assert.Equal("Time Out!", rule.uiCtrl.infoText.text);
        Assert.True(rule.uiCtrl.failPanel.activeSelf);
        Assert.Equal(0, TimeManager.scale);
    }

    [Fact]
    public void MissionPointsStopTheCarThenRevealTheFinalPoint()
    {
        Begin();
        GameObject[] points = GameObject.FindGameObjectsWithTag("MissionPoint");
        // The first mission point takes control away and switches to Camera2 for about three
        // seconds.
        LevelScene.Touch(points[0], rule);
        Assert.False(rule.userCar.canControl);
        Assert.Equal("Camera2", rule.followCamera.current.name);
        Host.Run(3.1f);
        Assert.True(rule.userCar.canControl);
        Assert.Equal("Camera1", rule.followCamera.current.name);
        Assert.False(rule.finalPoint.activeSelf);
        // The final point appears only after the last mission point is touched and about four
        // seconds pass, together with the Tip2 prompt.
        LevelScene.Touch(points[1], rule);
        Host.Run(4.1f);
        Assert.True(rule.finalPoint.activeSelf);
        Assert.True(Loaded("Tip2"));
    }

    [Fact]
    public void WinPaysStarsAboveTheBestAndTheTimeBonus()
    {
        // Carries the rate-prompt pref from the first pass into the second.
        int rated = 0;
        foreach (int storedBest in new[] { 1, 3 })
        {
            // The second play is a replay: the prefs of the first are kept.
            Host.Reset();
            // On the first pass this is 0 and the rate prompt shows; the value read back at the
            // end of a pass is written here so the replay sees it.
            PlayerPrefs.SetInt("RatemeLevel1", rated);
            Begin();
            Main.LevelData data = Main.Sington().GetNowLevelData(1);
            // The stored best before this win: 1 leaves two stars to pay, 3 leaves none.
            data.nowStars = storedBest;
            rule.finalPoint.SetActive(true);
            LevelScene.Touch(rule.finalPoint, rule);
            Host.Run(3.1f);
            Assert.False(rule.userCar.transform.FindChild("All Audio Sources").gameObject.activeSelf);
            Host.Run(2.1f);
            // Worked case: best 1 gives (3-1)*50 = 100 star coins and best 3 gives 0; the bonus is
            // the remaining time doubled and truncated.
            int starCoins = (3 - storedBest) * 50, timeBonus = (int)(rule.time * 2);
            Assert.Equal("Stars x" + (3 - storedBest) + "    x50 = " + starCoins + ", time x115    x2 = " + timeBonus, rule.uiCtrl.winText.text);
            Assert.True(Shown("Star3"));
            // Money must equal this win's payout alone, so each pass expects the balance to start
            // at zero.
            Assert.Equal(starCoins + timeBonus, Main.Sington().GetUserData().money);
            Assert.Equal(3, data.nowStars);
            Assert.True(Main.Sington().GetNowLevelData(2).isunlcok);
            Host.Run(2.5f);
            Assert.True(Shown("winOver"));
            // The rate prompt appears on the first pass only; on the replay, the pref carried over
            // from the first pass keeps it hidden.
            Assert.Equal(storedBest == 1, Shown("RateOver"));
            rated = PlayerPrefs.GetInt("RatemeLevel1");
        }
    }

    [Fact]
    public void CrashAndWreckEndInOneFailScreen()
    {
        Begin();
        GameObject area = new GameObject("OutOfBounds");
        area.AddComponent<ParkPoint>().outSide = true;
        // Touching the out-of-bounds area twice must still give a single fail sequence; the one
        // TimeOut sound below checks that.
        LevelScene.Touch(area, rule);
        LevelScene.Touch(area, rule);
        Assert.Equal("Dead", rule.followCamera.current.name);
        Assert.False(rule.userCar.canControl);
        Host.Run(5.2f);
        Assert.Equal("Your vehicle crashed!", rule.uiCtrl.infoText.text);
        Assert.True(rule.uiCtrl.failPanel.activeSelf);
        Assert.Single(MasterAudio.sounds, "TimeOut");

        Host.Reset();
        Begin();
        // A wreck through CarDead switches to the CarBack camera, whose target is no longer the
        // car. The message shows after about a second and the fail panel two seconds later.
        rule.CarDead();
        Host.Run(1.1f);
        Assert.Equal("CarBack", rule.followCamera.current.name);
        Assert.NotEqual(rule.userCar.transform, rule.followCamera.target);
        Assert.Equal("Your vehicle crashed!", rule.uiCtrl.infoText.text);
        Host.Run(2.1f);
        Assert.True(rule.uiCtrl.failPanel.activeSelf);
    }

    [Fact]
    public void LosingAllGoodsFailsUnlessOneComesBackWithinASecond()
    {
        Begin();
        Collider box1 = Thing("Box1"), box2 = Thing("Box2");
        GoodTriger load = new GameObject("Load").AddComponent<GoodTriger>();
        load.goods = new[] { box1.gameObject, box2.gameObject };
        Host.Frame();
        // SendMessage calls the trigger callbacks directly, without physics.
        load.SendMessage("OnTriggerExit", box1);
        Assert.Equal("1/2", rule.uiCtrl.goodsText.text);
        load.SendMessage("OnTriggerExit", box2);
        // Box2 comes back 0.5 s after all goods left, inside the one-second grace, so a second
        // later no failure message is set.
        Host.Run(0.5f);
        load.SendMessage("OnTriggerEnter", box2);
        Host.Run(1);
        Assert.Null(rule.uiCtrl.infoText.text);
        // Leaving again starts a new grace period; with no return within 1.1 s the loss is final.
        load.SendMessage("OnTriggerExit", box2);
        Assert.Equal("0/2", rule.uiCtrl.goodsText.text);
        Host.Run(1.1f);
        Assert.Equal("All the goods lost!", rule.uiCtrl.infoText.text);
        Host.Run(2.1f);
        Assert.True(rule.uiCtrl.failPanel.activeSelf);
    }

    [Fact]
    public void PauseResumeAndMenusReachLoadingWithTheRightScene()
    {
        Begin();
        rule.ShowPause();
        Assert.True(rule.uiCtrl.pausePanel.activeSelf);
        Assert.Equal(0, TimeManager.scale);
        rule.HidePause();
        Assert.False(rule.uiCtrl.pausePanel.activeSelf);
        Assert.Equal(1, TimeManager.scale);
        rule.OnReset();
        // Both values are joined so that one assert checks that reset targets the CarPark scene by
        // way of the Loading scene.
        Assert.Equal("CarPark Loading", Loading.sceneName + " " + Application.loadedLevelName);
        rule.OnLevelSelect();
        Assert.Equal("Garage", Loading.sceneName);
        rule.OnMenu();
        Assert.Equal("Cover", Loading.sceneName);
        // Next level also raises the saved current level to 2 before returning to the garage.
        rule.OnNextLevel();
        Assert.Equal("Garage", Loading.sceneName);
        Assert.Equal(2, Main.Sington().GetUserData().nowlevel);
    }

    [Fact]
    public void FreeModeRewardsAndResultThenXModeRewardAndRestart()
    {
        ModeInfo.GetSington().freeMode = true;
        Begin();
        // A check point pays the default rate of 100; after freeModeRate is set to 150, the reward
        // node shows +150 about two seconds later.
        rule.OnFreeModeCheckPointEnter();
        Assert.Equal("+100", rule.uiCtrl.rewardText.text);
        rule.freeModeRate = 150;
        rule.FreeModeGetRewardNode();
        Host.Run(2.1f);
        Assert.Equal("+150", rule.uiCtrl.rewardText.text);
        rule.OnExit();
        Assert.True(rule.uiCtrl.resultText.gameObject.activeSelf);
        // The result line reports the check point count, the rate and their product, plus
        // trailers, which are 0 here.
        Assert.Equal("Check points 1 x150 = 150, trailers 0 = 0", rule.uiCtrl.resultText.text);
        Assert.Equal(new[] { "LevelComplete" }, MasterAudio.sounds);

        Host.Reset();
        ModeInfo.GetSington().xMode = true;
        Begin();
        rule.FreeModeGetRewardNode();
        Host.Run(2.1f);
        Assert.Equal("+100 gold", rule.uiCtrl.rewardText.text);
        // In x mode the node pays 100 gold and the x mode reward pays 200, which the trailer total
        // records.
        rule.GetXModeReward();
        Assert.Equal("+200 gold", rule.uiCtrl.rewardText.text);
        Assert.Equal(200, rule.trailerTotal);
        rule.xmode.enterPosition.position = new Vector3(5, 0, 5);
        rule.userCar.GetComponent<Rigidbody>().velocity = Vector3.one;
        // Restart puts the car at the x mode entry position and clears its velocity.
        rule.RestarButtonClicked();
        Assert.Equal(new Vector3(5, 0, 5), rule.userCar.transform.position);
        Assert.Equal(Vector3.zero, rule.userCar.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void MusicMovesThroughTracksAndTheEleventhPressStopsIt()
    {
        Begin();
        GameObject radio = rule.userCar.GetComponent<CarMachineCtrl>().radioui.gameObject;
        Assert.True(radio.activeSelf);
        // Starting the level counts as the first track, so nine presses reach track 10.
        for (int press = 2; press <= 10; press++)
        {
            rule.ChangeMusic();
        }
        Assert.Equal("MUSIC 10", rule.musicText.text);
        Assert.Equal(10, MasterAudio.clipsTriggered);
        // The eleventh press turns the music off, hides the radio and plays the music button
        // tween.
        rule.ChangeMusic();
        Assert.Null(MasterAudio.playlist);
        Assert.False(radio.activeSelf);
        Assert.True(Shown("MusicButon"));

        // Each later setting is left on, so these asserts also show precedence: weather night wins
        // over x mode, and the current car wins over both.
        ModeInfo.GetSington().xMode = true;
        rule.ChangeMusic();
        Assert.Equal("XMode", MasterAudio.playlist);
        Assert.True(radio.activeSelf);
        PlayerPrefs.SetInt("WeatherIndex", 1);
        rule.ChangeMusic();
        Assert.Equal("night", MasterAudio.playlist);
        Main.Sington().GetUserData().nowcar = "car9";
        rule.ChangeMusic();
        Assert.Equal("car9", MasterAudio.playlist);
    }

    [Fact]
    public void CamerasCycleAndTheInteriorCameraMovesTheMiniMapOntoTheVehicle()
    {
        Begin();
        BusObjects models = rule.userCar.GetComponent<BusObjects>();
        MiniMap vehicleMap = rule.userCar.GetComponent<CarMachineCtrl>().mini3Dmap;
        // From the default Camera1, the next camera is the interior one: the inside model shows
        // and the mini map moves onto the vehicle, taking its three points along.
        rule.CameraNextChange();
        Assert.Equal("FristCamera", rule.followCamera.current.name);
        Assert.True(models.insideBusObject.activeSelf && !models.outsideBusObject.activeSelf);
        Assert.False(rule.minimap.gameObject.activeSelf);
        Assert.Equal(vehicleMap, MiniMap.single);
        Assert.Equal(3, vehicleMap.points.Count);
        rule.CameraNextChange();
        Assert.Equal("Top", rule.followCamera.current.name);
        Assert.True(models.outsideBusObject.activeSelf && rule.minimap.gameObject.activeSelf);
        Assert.Equal(rule.minimap, MiniMap.single);
        // A third change wraps round and saves camera index 0.
        rule.CameraNextChange();
        Assert.Equal(0, PlayerPrefs.GetInt("NowCamera", -1));

        // Puts Camera3 at the front of the camera list.
        rule.ToggleCameraArray(false);
        Assert.Equal("Camera3", rule.cameraList[0]);
        int unloaded = 0;
        rule.unloadTraillerAction.AddListener(() => unloaded++);
        // Unloading the trailer invokes the listener once, puts Camera1 back at the front and
        // takes control from the car.
        rule.UnloadTraillerAction();
        Assert.Equal(1, unloaded);
        Assert.Equal("Camera1", rule.cameraList[0]);
        Assert.False(rule.userCar.canControl);
        rule.CarChangeToNormal();
        Assert.True(Shown("BusInfoShow"));
    }

    [Fact]
    public void NavigationIsDrawnRedrawnAndClearedAndTheCarGoesBackOnTheRoad()
    {
        Begin();
        GameObject target = GameObject.FindGameObjectsWithTag("MissionPoint")[1];
        // Routes to the second mission point; the dots first go under the screen mini map.
        rule.Addnavigation(target);
        Transform firstDot = rule.trafficNavitation.targetNavigationList.Single().mapNavigation.dotItems[0];
        Assert.Equal(rule.minimap.transform, firstDot.parent);
        // Hiding the screen mini map hides the old dots and redraws the route under the vehicle
        // map.
        rule.ToogleUIMiniMap(false);
        Assert.False(firstDot.gameObject.activeSelf);
        Transform redrawn = rule.trafficNavitation.targetNavigationList.Single().mapNavigation.dotItems[0];
        Assert.Equal(rule.userCar.GetComponent<CarMachineCtrl>().mini3Dmap.transform, redrawn.parent);
        // Clearing removes the route and hides its dots.
        rule.ClearExtraPoint();
        Assert.Empty(rule.trafficNavitation.targetNavigationList);
        Assert.False(redrawn.gameObject.activeSelf);

        GameObject trailer = new GameObject("Trailer");
        trailer.AddComponent<Rigidbody>();
        rule.connectBosy = trailer;
        rule.userCar.transform.position = new Vector3(150, 0, 5);
        // Worked case: from (150,0,5) the car is placed on the road at (150,0.5,2) facing 270
        // degrees, with the trailer 6 units behind at x 156. Both start kinematic; after 0.6 s
        // physics resumes and the trailer has no parent.
        rule.GetNearstPoint();
        // Unity prints vectors with one decimal, so these string compares round to 0.1.
        Assert.Equal("(150.0, 0.5, 2.0)", rule.userCar.transform.position.ToString());
        Assert.Equal(270, rule.userCar.transform.eulerAngles.y, 2);
        Assert.Equal("(156.0, 0.5, 2.0)", trailer.transform.position.ToString());
        Assert.True(trailer.GetComponent<Rigidbody>().isKinematic);
        Host.Run(0.6f);
        Assert.False(rule.userCar.GetComponent<Rigidbody>().isKinematic || trailer.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(trailer.transform.parent);
    }

    [Fact]
    public void ButtonEventsAndTheRatePromptTip()
    {
        Begin();
        int calls = 0;
        rule.changeAction.AddListener(() => calls++);
        rule.noWatchAction.AddListener(() => calls += 10);
        // The weights 1 and 10 make 11 the expected total when each of the two actions fires once.
        rule.WatchChangeVehicle();
        rule.OnCloseChange();
        Assert.Equal(11, calls);
        // Advancing the level id opens a message box, checked by its text and button label.
        rule.AddLevelId();
        MessageBox box = Object.FindObjectOfType<MessageBox>();
        Assert.Equal("Show Button OK", box.text + " " + box.buttonText);
    }
}
