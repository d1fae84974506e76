/*
 * Runs one level session of the driving game. Start loads either the numbered level prefab or the
 * free-mode or X-mode setup, spawns the chosen vehicle from Resources, attaches it to the follow
 * camera and counts the mission points. Update then runs the clock, counting down against a limit
 * in normal levels and up in free and X mode. Other scripts report progress through
 * NotificationCenter messages, and the handlers here switch cameras, lock control and schedule the
 * win or fail screens with Invoke and DOVirtual delays. The shared isFail flag lets only the first
 * failure show a fail screen. TimeManager.scale is set to 0 while an end or pause screen is open
 * and back to 1 by the buttons that leave it.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using FluffyUnderware.Curvy;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores the scene's instance in the static single field so other scripts can reach it
/// without a lookup.
/// </summary>
public class CarParkGameRule : MonoBehaviour
{
    public SmoothFollow followCamera;

    public GameObject player;

    public RCCCarControllerV2 userCar;

    /// <summary>
    /// Holds names passed to followCamera.ChangeCameraByName. Slot 0 is rewritten by
    /// ToggleCameraArray and UnloadTraillerAction, and an entry named "FristCamera" gets special
    /// handling in CameraNextChange.
    /// </summary>
    public string[] cameraList;//顺序需要保持一致

    public CarParkUICtrl uiCtrl;

    /// <summary>
    /// Index into cameraList. CameraNextChange wraps it back to 0 and saves it to PlayerPrefs under
    /// "NowCamera".
    /// </summary>
    public int nowCameraIndex = 0;

    /// <summary>
    /// In normal levels this is the seconds left, loaded from level data in Start. In free and X
    /// mode it starts at 1 and counts up as elapsed seconds.
    /// </summary>
    public float time = 100;

    public float hp = 3;

    /// <summary>
    /// Set from the user's nowlevel in Start and used for the money lookups and the rating id in
    /// ShowWinUI.
    /// </summary>
    public int level = 1;

    public bool canChange = true;

    public bool loadExcelData = false;

    /// <summary>
    /// Set by the first failure path (timeout, lost goods, leaving the area or a wreck), so later
    /// paths skip their own fail sequence.
    /// </summary>
    public bool isFail = false;

    /// <summary>
    /// Counts the MissionPoint-tagged objects at Start. BusPeopleGoInOver decrements it, and
    /// finalPoint is enabled when it reaches exactly 0.
    /// </summary>
    public int missionCount = 0;

    public GameObject finalPoint;

    /// <summary>
    /// Last cargo count reported by GoodChange. ShowGoodLoseOver reads it after its delay.
    /// </summary>
    int nowGoods =0;

    /// <summary>
    /// Star thresholds in remaining seconds, read from level data in DetactTime.
    /// </summary>
    float s1Time;

    float s2Time;

    float s3Time;

    public BusObjects busObjects;

    /// <summary>
    /// True while music is off and the music button is highlighted. ChangeMusic flips it.
    /// </summary>
    public bool lightMusicButton = true;

    public static CarParkGameRule single;

    public Text musicText;

    /// <summary>
    /// Overwritten in Start from the game mode, so the inspector value does not last. It selects
    /// the clock direction in Update and whether a numbered level prefab is loaded.
    /// </summary>
    [Header("----EditorLevel----")]
    public bool EditorLevel = false;

    public GameObject mobileControl;

    public XModeManager xmode;

    public bool carhasTrailer = false;

    /// <summary>
    /// Current music slot from 0 to 10. Slot 0 means music is off.
    /// </summary>
    int musicNumber = 0;

    /// <summary>
    /// The free-mode money, checkpoint count and per-checkpoint rate below, plus the X-mode trailer
    /// counters, are what OnExit passes to the result screen.
    /// </summary>
    public int gotmoney = 0;

    public int freeModeNum = 0;

    public int freeModeRate = 100;

    public int trailerNum = 0;

    public int trailerTotal = 0;

    //test for buttons in event

    public UnityEngine.Events.UnityEvent changeAction;

    /// <summary>
    /// Raised by OnCloseChange when the player declines the vehicle change.
    /// </summary>
    public UnityEngine.Events.UnityEvent noWatchAction;

    /// <summary>
    /// Raised at the start of UnloadTraillerAction, before the car is stopped and the camera reset.
    /// </summary>
    public UnityEngine.Events.UnityEvent unloadTraillerAction;

    //inurange the trailer in X Mode

    public GameObject connectBosy;

    /// <summary>
    /// Provides the navigation path list that Addnavigation fills and ClearExtraPoint empties.
    /// </summary>
    public TrafficNavigation trafficNavitation;

    public MiniMap minimap;

    public GameObject nowtarget;//if target would change,please change it

    /// <summary>
    /// Every branch requests the same house interstitial when the scene loads.
    /// </summary>
    private void Awake()
    {
        single = this;
        if (ModeInfo.GetSington().IsInFreeMode() || ModeInfo.GetSington().IsInXMode())
        {
            SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        }
        else
        {
            if (Main.Sington().GetUserData().nowlevel == 1)
            {
                SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
            }
            else
            {
                SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
            }
        }
    }

    /// <summary>
    /// Called by ShowFail and ShowWinUI just before time is frozen for the end screen.
    /// </summary>
    public void ShowADs()
    {
        if (Main.Sington().GetUserData().nowlevel == 1 && !ModeInfo.GetSington().IsInFreeMode())
        {
            SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        }
        else
        {
            SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        }
    }

    private void OnDestroy()
    {
        MasterAudio.StopAllOfSound("Slime_Flow_Loop");
    }

    /// <summary>
    /// Registers the message handlers, picks the level content for the mode, spawns the vehicle and
    /// starts the star-time watcher.
    /// </summary>
    private void Start()
    {
        level = Main.Sington().GetUserData().nowlevel;

        // Each message name matches a handler method of the same name in this class.
        NotificationCenter.DefaultCenter.AddObserver(this, "ParkComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "BusPeopleGoInOver");
        NotificationCenter.DefaultCenter.AddObserver(this, "MissionComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "OutSide");
        NotificationCenter.DefaultCenter.AddObserver(this, "GoodChange");

        // Deferred because PlayMusic goes through ChangeMusic to the vehicle's CarMachineCtrl, and
        // userCar is only assigned further down in this method.
        Invoke("PlayMusic", 0.1f);

        if (ModeInfo.GetSington().IsInFreeMode()||ModeInfo.GetSington().IsInXMode())
        {
            EditorLevel = true;
        }
        else
        {
            EditorLevel = false ;
        }

        if (EditorLevel==false)
        {
            Instantiate(Resources.Load("Level/Level" + Main.Sington().GetUserData().nowlevel));
            time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).Time;
        }
        else
        {
            if (ModeInfo.GetSington().IsInFreeMode())
            {
                Instantiate(Resources.Load("Level/FreeMode"));
            }
            if (ModeInfo.GetSington().IsInXMode())
            {
                // X mode with neither flag set enables the X-mode manager. A value of 1 for
                // isaddxmode2 loads the XMode2 prefab. If only isaddxmode is 1, nothing is loaded
                // here.
                if (PlayerPrefs.GetInt("isaddxmode",0)==0&&PlayerPrefs.GetInt("isaddxmode2", 0) == 0)
                {
                    xmode.gameObject.SetActive(true);
                    
                }
                else if (PlayerPrefs.GetInt("isaddxmode2", 0) == 1)
                {
                    Instantiate(Resources.Load("Level/XMode2"));
                }
            }
            
            // Elapsed-time clock for free and X mode. Starting above 0 keeps the timeout check in
            // Update from firing.
            time = 1;

        }


        // The vehicle prefab path comes from the saved car name, for example "Bus/" followed by
        // the value of nowcar.
        GameObject car = (GameObject)Instantiate(Resources.Load("Bus/" + Main.Sington().GetUserData().nowcar));
        userCar = car.GetComponent<RCCCarControllerV2>();
        busObjects = car.GetComponent<BusObjects>();
        followCamera.target = car.transform;
        // Counted after the level prefab above is instantiated, so mission points inside that
        // prefab are included.
        missionCount = GameObject.FindGameObjectsWithTag("MissionPoint").Length;

        // Each override component on the vehicle is handed the follow camera so it can apply its
        // own camera data.
        OverrideLanvozaCamera[] cameraOverrides = car.GetComponents<OverrideLanvozaCamera>();
        for (int i = 0; i < cameraOverrides.Length; i++)
        {
            cameraOverrides[i].OverrideTargetData(followCamera);
        }

        StartCoroutine(DetactTime());

        if (ModeInfo.GetSington().IsInFreeMode())
        {
            AnalyticsEvent.LogEvent("enter free mode ");
        }
        if (ModeInfo.GetSington().IsInXMode())
        {
            AnalyticsEvent.LogEvent("enter x Mode");
        }
    }

    /// <summary>
    /// Keeps the best-time label pointed at the next threshold. It waits one frame at a time until
    /// the clock drops to each threshold, then shows the matching tween. With g3st 60, g2st 40 and
    /// g1st 20, the label reads 60, then 40 once 60 is passed, then 20, and BestStar1 to BestStar3
    /// show in that order.
    /// </summary>
    IEnumerator DetactTime()
    {
        s1Time =  Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g1st;
        s2Time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g2st;
        s3Time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g3st;

        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s3Time);

        while (time > s3Time)
        {
            yield return null;
        }

        UITween.ShowTween("BestStar1");
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s2Time);

        while (time > s2Time)
        {
            yield return null;
        }

        UITween.ShowTween("BestStar2");
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s1Time);

        while (time > s1Time)
        {
            yield return null;
            
        }
        UITween.ShowTween("BestStar3");
        // After the last threshold the label stays on the lowest time.
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s1Time);
    }

    void ShowTip1()
    {
        Instantiate(Resources.Load("Tip1"));
    }

    void ShowTip2()
    {
        Instantiate(Resources.Load("Tip2"));
    }

    /// <summary>
    /// Resets to the first camera, then starts the music for the first time.
    /// </summary>
    void PlayMusic()
    {
        nowCameraIndex = 0;
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex], true);

        ChangeMusic();
    }

    /// <summary>
    /// The countdown stops once it is no longer above 0. It can end slightly below 0 by one frame's
    /// delta, which still counts as a timeout.
    /// </summary>
    private void Update()
    {
        if (EditorLevel==false)
        {
            if (time > 0)
            {
                time -= Time.deltaTime;
            }
        }
        else
        {
            time += Time.deltaTime;
        }
        

        // isFail is set at once so the timeout message and sound run a single time, and the fail
        // screen follows after one second.
        if (time <= 0 && isFail == false)
        {
            isFail = true;
            uiCtrl.ShowInfo("Time Out!");
            DOVirtual.DelayedCall(1, ShowFail);
            MasterAudio.PlaySound("TimeOut");
        }
    }

    /// <summary>
    /// Requests an ad, freezes game time and opens the fail panel. Time stays at 0 until a menu,
    /// reset or level-select button sets it back.
    /// </summary>
    void ShowFail()
    {
       

        ShowADs();
        TimeManager.scale = 0;
        uiCtrl.OpenFail();

        
    }



    /// <summary>
    /// Switches to the parking camera and takes control away from the player.
    /// </summary>
    void ParkComplete(NotificationCenter.Notification note)
    {
        followCamera.ChangeCameraByName("Camera2", true);
        userCar.canControl = false;
    }

    /// <summary>
    /// Runs on every OutSide message. The crash message is scheduled only if nothing has failed
    /// yet, and isFail is set after that check so the check sees the earlier state.
    /// </summary>
    void OutSide(NotificationCenter.Notification note)
    {
        followCamera.ChangeCameraByName("Dead", true);
        userCar.canControl = false;
        if (isFail == false)
        {
            Invoke("ShowOutSideOver", 1.5f);
        }

        TimeManager.scale = 0.5f;

        // Raising the rigidbody's center of mass 5 units above its origin makes the vehicle roll
        // over easily during the slow-motion crash.
        userCar.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, 5, 0);
        isFail = true;
    }

    void GoodChange(NotificationCenter.Notification note)
    {
        // The sender must be a GoodTriger. The label shows loaded over total, for example "3/5".
        nowGoods = ((GoodTriger)note.sender).totleGoods;
        uiCtrl.FreashGoodData(((GoodTriger)note.sender).totleGoods + "/" + ((GoodTriger)note.sender).goods.Length);

        // A one-second grace lets cargo be counted again before failing; ShowGoodLoseOver rechecks
        // nowGoods and isFail and fails only if the cargo is still gone and nothing else failed.
        if (nowGoods == 0&&isFail==false)
        {
            Invoke("ShowGoodLoseOver", 1f);
        }
    }

    void ShowGoodLoseOver()
    {
        if (nowGoods == 0 && isFail == false)
        {
            isFail = true;
            uiCtrl.ShowInfo("All the goods lost!");
            // The fail screen opens two seconds after the message.
            DOVirtual.DelayedCall(2, ShowFail);
            MasterAudio.PlaySound("TimeOut");
        }
    }

    /// <summary>
    /// Shared by OutSide and DeadAndSetCameraFix. It does not set isFail itself, because both
    /// callers do so before calling it.
    /// </summary>
    void ShowOutSideOver()
    {
        TimeManager.scale = 0.5f;
        uiCtrl.ShowInfo("Your vehicle crashed!");
        DOVirtual.DelayedCall(2, ShowFail);
        MasterAudio.PlaySound("TimeOut");
    }

    /// <summary>
    /// Passengers finished boarding. This returns control, restores the current camera and counts
    /// off one mission point. On level 1 the second tip appears a second later.
    /// </summary>
    void BusPeopleGoInOver(NotificationCenter.Notification note)
    {
        userCar.canControl = true;
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex], true);

        missionCount--;

        if (missionCount == 0)
        {
            finalPoint.SetActive(true);
        }

        if (Main.Sington().GetUserData().nowlevel==1)
        {
            Invoke("ShowTip2", 1);
        }
    }

    /// <summary>
    /// Slows time, silences the car's audio sources and playlists, plays the win sound, then opens
    /// the win screen after two seconds. It does not check isFail.
    /// </summary>
    void MissionComplete(NotificationCenter.Notification note)
    {
        TimeManager.scale = 0.5f;
        userCar.gameObject.transform.FindChild("All Audio Sources").gameObject.SetActive(false);
        MasterAudio.StopAllPlaylists();
        MasterAudio.PlaySound("LevelComplete");
        DOVirtual.DelayedCall(2, ShowWinUI);
    }

    /// <summary>
    /// The star and winOver tweens are hidden first so the ShowTween calls below animate them in
    /// from a hidden state.
    /// </summary>
    void ShowWinUI()
    {
        ShowADs();
        TimeManager.scale = 0;
        uiCtrl.OpenWin();

        UITween.SetTweenHide("winOver");
        UITween.SetTweenHide("Star1");
        UITween.SetTweenHide("Star2");
        UITween.SetTweenHide("Star3");


        int getStarNumber = 0;
        // Start delay for the winOver tween. Each earned star adds 0.3 seconds so winOver appears
        // after the stars.
        float nextTime =1f;


        // A star is earned for each threshold the remaining time still exceeds. With g1st 20, g2st
        // 40, g3st 60 and 50 seconds left, Star1 and Star2 show, giving 2 stars and nextTime 1.6.
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g1st)
        {
            nextTime += 0.3f;
            UITween.ShowTween("Star1");
            getStarNumber++;
        }
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g2st)
        {
            UITween.ShowTween("Star2");
            nextTime += 0.3f;
            getStarNumber++;
        }
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g3st)
        {
            UITween.ShowTween("Star3");
            nextTime += 0.3f;
            getStarNumber++;
        }

        //已经有的星星数量
        {
            int totleMoney = 0;
            int extraMoney = 0;

            // Star money is paid only for stars above the stored best. With a best of 1, 3 stars
            // earned and money 50, extraMoney is 2 and totleMoney is 100, and the best becomes 3.
            // Matching or falling below the best pays no star money.
            if (getStarNumber > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars)
            {
                extraMoney = getStarNumber - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars;
                totleMoney = (getStarNumber - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars) * Main.Sington().GetNowLevelData(level).money;
                Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars = getStarNumber;
            }
            // The next level is unlocked on every win, whatever the star count.
            Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1).isunlcok = true;

            uiCtrl.SetWinInfo(totleMoney, (int)(time * Main.Sington().GetNowLevelData(level).exmoney), "x" + extraMoney + "    x" + Main.Sington().GetNowLevelData(level).money, "x" + (int)time + "    x" + Main.Sington().GetNowLevelData(level).exmoney);
            // The time bonus is always paid. With 50.7 seconds left and exmoney 2 it is
            // (int)101.4, which is 101.
            Main.Sington().GetUserData().money += totleMoney + (int)(time * Main.Sington().GetNowLevelData(level).exmoney);

            DOVirtual.DelayedCall(nextTime, () => {
                UITween.ShowTween("winOver");
            });

            UITween.HideTween("RateOver");

            // Half a second after winOver, the level is reported to the rate handler, and RateOver
            // is shown only when that handler calls back.
            DOVirtual.DelayedCall(nextTime + 0.5f, () => {
                RatemeLevelHandler.GetInstance().CompleteLevel(level.ToString(), () =>
                {
                    UITween.ShowTween("RateOver");
                });
            });
        }
    }

    /// <summary>
    /// Editor context-menu action that reports a random level id to the rate handler and shows a
    /// tip when its callback runs.
    /// </summary>
    [ContextMenu("AddLevelId")]
    public void AddLevelId()
    {
        RatemeLevelHandler.GetInstance().CompleteLevel(UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString(), () =>
        {
            MessageBox.ShowTip("Show Button", "OK", null);
        });
    }
    void HitSomeThing(NotificationCenter.Notification note)
    {

    }
    /// <summary>
    /// Only for vehicles that have an outside model. It shows the exterior, hides the interior,
    /// shows the bus info and moves navigation back to the screen minimap.
    /// </summary>
    public void CarChangeToNormal()
    {
        if (userCar.gameObject.GetComponent<BusObjects>().outsideBusObject!=null)
        {
            busObjects.outsideBusObject.SetActive(true);
            busObjects.insideBusObject.SetActive(false);
            UITween.ShowTween("BusInfoShow");

            ToogleUIMiniMap(true);
        }
    }

    /// <summary>
    /// Switches the navigation icons between the screen minimap (true) and the vehicle's mini3Dmap
    /// (false). If the requested map is already active, nothing happens. Otherwise it clears the
    /// icons of the map about to be shown, clears MiniMap.single, activates that map and posts
    /// AddToAnotherMap. It finally rebuilds the route to nowtarget, which Addnavigation places on
    /// whichever map is now active.
    /// </summary>
    public void ToogleUIMiniMap(bool uiMapShow)
    {
        MiniMap currentMap;
        if (uiMapShow)
        {
            //此时为in ui
            if (minimap.gameObject.activeSelf == true)
            {
                return;
            }

            //车辆头上的变换为假
            userCar.gameObject.GetComponent<CarMachineCtrl>().mini3Dmap.gameObject.SetActive(false);

            //清理gi的图标
            currentMap = minimap;
            for (int i = 0; i < currentMap.points.Count; i++)
            {
                if (currentMap.points[i].inMiniMapUI != null)
                {
                    Destroy(currentMap.points[i].inMiniMapUI);
                }
            }

            currentMap.points.Clear();

            //重置map
            if (MiniMap.single != null)
            {
                MiniMap.single = null;
            }
            //显示ui minimap
            minimap.gameObject.SetActive(true);

            NotificationCenter.DefaultCenter.PostNotification(this, "AddToAnotherMap");
        }
        else
        {
            //此时为车头
            if (userCar.gameObject.GetComponent<CarMachineCtrl>().mini3Dmap.gameObject.activeSelf == true)
            {
                return;
            }

            //minimap关闭
            minimap.gameObject.SetActive(false);

            //清理gi的图标
            currentMap = userCar.gameObject.GetComponent<CarMachineCtrl>().mini3Dmap;
            for (int i = 0; i < currentMap.points.Count; i++)
            {
                if (currentMap.points[i].inMiniMapUI != null)
                {
                    Destroy(currentMap.points[i].inMiniMapUI);
                }
            }

            currentMap.points.Clear();

            //重置map
            if (MiniMap.single != null)
            {
                MiniMap.single = null;
            }
            //显示车辆的GI
            userCar.gameObject.GetComponent<CarMachineCtrl>().mini3Dmap.gameObject.SetActive(true);

            NotificationCenter.DefaultCenter.PostNotification(this, "AddToAnotherMap");
        }


        // The route is rebuilt after the switch because Addnavigation picks its map from
        // minimap.activeSelf.
        if (nowtarget!=null)
        {
            Addnavigation(nowtarget);
        }
    }

    /// <summary>
    /// Does nothing while control is locked or camera changes are disabled.
    /// </summary>
    public void CameraNextChange()
    {
        if (userCar.canControl==false)
        {
            return;
        }
        if (!canChange)
        {
            return;
        }
        nowCameraIndex++;
        // Wraps around. With four cameras, index 3 advances to 0.
        if (nowCameraIndex == cameraList.Length)
        {
            nowCameraIndex = 0;
        }
        // Entering "FristCamera" shows the interior model and moves navigation onto the vehicle's
        // own map.
        if (cameraList[nowCameraIndex] == "FristCamera")
        {
            Debug.Log("FristCamera");
            if (userCar.gameObject.GetComponent<BusObjects>().outsideBusObject != null)
            {
                busObjects.outsideBusObject.SetActive(false);
                busObjects.insideBusObject.SetActive(true);
                UITween.SetTweenHide("BusInfoShow");

                ToogleUIMiniMap(false);
            }
        }
        else
        {
            if (userCar.gameObject.GetComponent<BusObjects>().outsideBusObject != null)
            {
                busObjects.outsideBusObject.SetActive(true);
                busObjects.insideBusObject.SetActive(false);
                UITween.SetTweenTarget("BusInfoShow");
                
            }
        }

        // Finds the previous slot with a wrap. With four cameras and index 0, that is (0 - 1 + 4)
        // % 4 = 3. Leaving "FristCamera" moves navigation back to the screen minimap.
        if (cameraList[(nowCameraIndex - 1 + cameraList.Length) % cameraList.Length] == "FristCamera")
        {
            ToogleUIMiniMap(true);
        }

        PlayerPrefs.SetInt("NowCamera", nowCameraIndex);
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex], true);
    }

    /// <summary>
    /// Sets the first camera slot to Camera1 when a trailer is attached, or Camera3 when it is not.
    /// The active camera is not changed.
    /// </summary>
    public void ToggleCameraArray(bool hasTrailer=true)
    {
        if (hasTrailer)
        {
            cameraList[0] = "Camera1";
        }
        else
        {
            cameraList[0] = "Camera3";
        }

    }

    public void ChangeBackCameraFar()
    {
    }

    public void ChangeBackCameraNear()
    {
    }

    public void ChangeBackCameraAngle45()
    {
    }

    public void ChangeBackCameraAngle0()
    {
    }

    /// <summary>
    /// Ignored while control is locked, so the pause screen cannot open over parking, end or crash
    /// sequences.
    /// </summary>
    public void ShowPause()
    {
        if (userCar.canControl==false)
        {
            return;
        }
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        TimeManager.scale = 0;
        uiCtrl.OpenPause();
    }

    /// <summary>
    /// Restores game time that ShowPause froze.
    /// </summary>
    public void HidePause()
    {
        TimeManager.scale = 1;
        uiCtrl.ClosePause();
    }

    /// <summary>
    /// Time scale is reset before loading because end and pause screens leave it at 0.
    /// </summary>
    public void OnMenu()
    {
        TimeManager.scale = 1;
        Loading.LoadScene("Cover", "Loading");
    }

    /// <summary>
    /// Ends a free-mode or X-mode run. It silences audio, freezes time and fills the result screen
    /// with the checkpoint, money and trailer counters collected during the run.
    /// </summary>
    public void OnExit()
    {
        if (userCar.canControl==false)
        {
            return;
        }
        userCar.gameObject.transform.FindChild("All Audio Sources").gameObject.SetActive(false);
        MasterAudio.StopMixer();
        MasterAudio.StopAllPlaylists();
        MasterAudio.PlaySound("LevelComplete");

        TimeManager.scale = 0;
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        uiCtrl.OpenResult();
        uiCtrl.SetResultInfo(freeModeNum, freeModeRate, gotmoney, trailerNum, trailerTotal);
    }

    public void OnLevelSelect()
    {
        TimeManager.scale = 1;
        Loading.LoadScene("Garage", "Loading");
    }

    /// <summary>
    /// Reloads the currently loaded scene through the loading scene.
    /// </summary>
    public void OnReset()
    {
        TimeManager.scale = 1;
        Loading.LoadScene(Application.loadedLevelName, "Loading");
    }

    /// <summary>
    /// Moves the saved level forward and returns to the garage.
    /// </summary>
    public void OnNextLevel()
    {
        Main.Sington().GetUserData().nowlevel++;
        Loading.LoadScene("Garage", "Loading");
    }

    public void ChangeMusic()
    {

        musicNumber++;
        // Eleven presses cycle through ten music slots and then turn music off, stopping playlists
        // and the car radio and lighting the music button again; the label then reads MUSIC 0.
        if (musicNumber == 11)
        {
            musicNumber = 0;
            MasterAudio.StopAllPlaylists();
            UITween.ShowTween("MusicButon");
            lightMusicButton = true;

            userCar.GetComponent<CarMachineCtrl>().radioui.StopPlay();
        }
        else
        {
             // Playlist choice: car9 has its own playlist. For other cars, WeatherIndex 1 selects
             // night, otherwise X mode selects XMode and everything else selects InGame. A random
             // clip is triggered after each change.
             if (Main.Sington().GetUserData().nowcar != "car9")
            {
                if (PlayerPrefs.GetInt("WeatherIndex") == 1)
                {
                    MasterAudio.ChangePlaylistByName("night", true);
                }
                else
                {
                    if (ModeInfo.GetSington().IsInXMode())
                    {
                        MasterAudio.ChangePlaylistByName("XMode", true);
                    }
                    else
                    {

                        MasterAudio.ChangePlaylistByName("InGame", true);
                    }
                    
                }
            }
            else
            {
                MasterAudio.ChangePlaylistByName("car9", true);
            }

            MasterAudio.TriggerRandomPlaylistClip();

            // Only on the first press after music was off: un-highlight the button and start the
            // radio UI, unless the music volume is 0.
            if (lightMusicButton == true)
            {
                UITween.HideTween("MusicButon");
                lightMusicButton = false;

                if (PersistentAudioSettings.MusicVolume != 0)
                {
                    userCar.GetComponent<CarMachineCtrl>().radioui.StartPlay();
                }


            }
        }

        musicText.text = "MUSIC " + musicNumber;
    }

    /// <summary>
    /// Shows a fixed reward of 100 in the UI. The counters are not changed.
    /// </summary>
    public void OnFreeModeCheckPointEnter()
    {
        uiCtrl.ShowReward(100);
    }

    /// <summary>
    /// After a two-second delay, both modes count the checkpoint and add freeModeRate to gotmoney.
    /// Free mode shows it with ShowReward, and other modes use ShowGoldReward.
    /// </summary>
    public void FreeModeGetRewardNode()
    {
        if (ModeInfo.GetSington().IsInFreeMode())
        {
            DOVirtual.DelayedCall(2, () =>
            {
                freeModeNum++;
                gotmoney += freeModeRate;
                uiCtrl.ShowReward(freeModeRate);
                MasterAudio.PlaySound("Buy");
            });
        }
        else
        {
            DOVirtual.DelayedCall(2, () =>
            {
                freeModeNum++;
                gotmoney += freeModeRate;
                uiCtrl.ShowGoldReward(freeModeRate);
                MasterAudio.PlaySound("Buy");
            });
        }

    }

    /// <summary>
    /// Leaves the camera on the vehicle for one second before fixing it at the wreck.
    /// </summary>
    public void CarDead()
    {
        Invoke("DeadAndSetCameraFix",1f);
    }

    private void DeadAndSetCameraFix()
    {
        // An empty object at the car's position and rotation at that moment becomes the camera
        // target, so the camera stays on the crash spot while the car keeps moving.
        GameObject wreckTarget = new GameObject();
        wreckTarget.transform.position = userCar.transform.position;
        wreckTarget.transform.eulerAngles = userCar.transform.eulerAngles;

        followCamera.target = wreckTarget.transform;
        followCamera.ChangeCameraByName("CarBack",true);

        if (isFail == false)
        {
            isFail = true;
            ShowOutSideOver();
        }
    }

    //in eventsystem button events
    public void WatchChangeVehicle()
    {
        changeAction.Invoke();
    }

    public void OnCloseChange()
    {
        Debug.Log("set text hide in game script");
        noWatchAction.Invoke();
    }

    /// <summary>
    /// Stops the vehicle, locks control and resets the first camera slot and index to Camera1.
    /// </summary>
    public void UnloadTraillerAction()
    {
        if (unloadTraillerAction != null)
        {
            unloadTraillerAction.Invoke();
        }
        single.userCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
        single.userCar.canControl = false;
        FindObjectOfType<CarParkGameRule>().cameraList[0] = "Camera1";
        FindObjectOfType<CarParkGameRule>().nowCameraIndex = 0;
        //做摄像机动画
        followCamera.ChangeCameraByName("Camera1", true);
    }

    /// <summary>
    /// Shows the X-mode loader reward and adds it to the trailer counters shown by OnExit.
    /// </summary>
    public void GetXModeReward()
    {
        uiCtrl.ShowGoldReward(XModeManager.instance.loaderReward);
        trailerNum += 1;
        trailerTotal += XModeManager.instance.loaderReward;
    }

    /// <summary>
    /// Puts the vehicle back at the X-mode entry position and clears its velocity.
    /// </summary>
    public void RestarButtonClicked()
    {
        XModeManager.instance.InitialEnterPosition();
        userCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    /// <summary>
    /// Snaps the vehicle onto the nearest road spline point, facing along the road's tangent there,
    /// and lifts it 0.5 above the road.
    /// </summary>
    [ContextMenu("getnearstpoint")]
    public void GetNearstPoint()
    {
        Vector3 pos = Vector3.zero;
        float normalIndex = 0;
        CurvySplineSegment nearestSegment = TrafficNavigation.GetNearstPoint(userCar.transform.position, out pos, out normalIndex);
        CurvySpline nearestRoad = nearestSegment.Spline;

        Quaternion roadRotation = Quaternion.LookRotation(nearestRoad.GetTangent(normalIndex));
        userCar.GetComponent<Rigidbody>().velocity = Vector3.zero;

        // Made kinematic so physics does not push against the teleport. Half a second later the
        // delayed call below turns physics back on.
        userCar.gameObject.GetComponent<Rigidbody>().isKinematic = true;

        if (connectBosy!=null)
        {
            // The attached body is parented to the car while kinematic, then after the delay it is
            // moved back under the car's parent.
            connectBosy.transform.parent = userCar.transform;
            connectBosy.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            connectBosy.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        userCar.transform.position = new Vector3(pos.x, pos.y+0.5f, pos.z);
        Debug.LogError("stop");

        userCar.transform.rotation =roadRotation;

        DOVirtual.DelayedCall(0.5f, () => {
            userCar.gameObject.GetComponent<Rigidbody>().isKinematic = false;
            if (connectBosy != null)
            {
                connectBosy.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                connectBosy.transform.parent = userCar.transform.parent;
            }
        });

        // The attached body is placed at the "Connect" child found under the vehicle's root
        // transform.
        Transform rootConnect = userCar.transform.root.FindChild("Connect");
        Debug.Log("root--->", userCar.transform.gameObject);

        if (connectBosy != null)
        {
            connectBosy.transform.position = rootConnect.position;
        }

        userCar.GetComponent<Rigidbody>().velocity = Vector3.zero;

    }

    /// <summary>
    /// Removes the previous route first, remembers the target so ToogleUIMiniMap can rebuild it,
    /// then draws the path from the car to the target on whichever map is active.
    /// </summary>
    [ContextMenu("getnavigation")]
    public void Addnavigation(GameObject target)
    {
        ClearExtraPoint();
        nowtarget = target;
        if (minimap.gameObject.activeSelf)
        {
            trafficNavitation.mapNavigationPathConfigure.map = minimap;
            trafficNavitation.AddNavigation(userCar.gameObject.transform, target.transform, NavigationOption.Map);
        }
        else
        {
            trafficNavitation.mapNavigationPathConfigure.map = userCar.gameObject.GetComponent<CarMachineCtrl>().mini3Dmap;
            trafficNavitation.AddNavigation(userCar.gameObject.transform, target.transform, NavigationOption.Map);
        }
    }

    /// <summary>
    /// Returns at once when there is no route. Otherwise it hides the straight and dot markers of
    /// the first route entry only, then empties the whole list.
    /// </summary>
    public void ClearExtraPoint()
    {
        if (trafficNavitation.targetNavigationList.Count==0)
        {
            return;
        }

        for (int i = 0; i < trafficNavitation.targetNavigationList[0].mapNavigation.straightItems.Count; i++)
        {
            if (trafficNavitation.targetNavigationList[0].mapNavigation.straightItems[i].gameObject !=null)
            {
                trafficNavitation.targetNavigationList[0].mapNavigation.straightItems[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < trafficNavitation.targetNavigationList[0].mapNavigation.dotItems.Count; i++)
        {
            if (trafficNavitation.targetNavigationList[0].mapNavigation.dotItems[i].gameObject != null)
            {
                trafficNavitation.targetNavigationList[0].mapNavigation.dotItems[i].gameObject.SetActive(false);
            }
        }

        trafficNavitation.targetNavigationList.Clear();

    }

}
