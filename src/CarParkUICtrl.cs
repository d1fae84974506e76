using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's screen: timer, best time, info line, goods and rewards, and the fail, win, pause and result
/// panels.
/// </summary>
public class CarParkUICtrl : MonoBehaviour
{
    public Text bestTime;

    public Text timeText;

    public Text infoText;

    public Text goodsText;

    public Text rewardText;

    public GameObject failPanel;

    public GameObject pausePanel;

    /// <summary>
    /// The win panel's figures; the panel is its object.
    /// </summary>
    public Text winText;

    /// <summary>
    /// The free mode result panel's figures; the panel is its object.
    /// </summary>
    public Text resultText;

    void Update()
    {
        timeText.text = GetTimeString(CarParkGameRule.single.time);
    }

    public string GetTimeString(float seconds)
    {
        int whole = (int)Mathf.Max(0, seconds);
        return (whole / 60).ToString("00") + ":" + (whole % 60).ToString("00");
    }

    public void ShowInfo(string info)
    {
        infoText.text = info;
    }

    public void OpenFail()
    {
        failPanel.SetActive(true);
    }

    public void OpenWin()
    {
        winText.gameObject.SetActive(true);
    }

    public void OpenPause()
    {
        pausePanel.SetActive(true);
    }

    public void ClosePause()
    {
        pausePanel.SetActive(false);
    }

    public void OpenResult()
    {
        resultText.gameObject.SetActive(true);
    }

    public void SetWinInfo(int starMoney, int timeMoney, string starInfo, string timeInfo)
    {
        winText.text = "Stars " + starInfo + " = " + starMoney + ", time " + timeInfo + " = " + timeMoney;
    }

    public void SetResultInfo(int checkPoints, int rate, int money, int trailers, int trailerMoney)
    {
        resultText.text = "Check points " + checkPoints + " x" + rate + " = " + money + ", trailers " + trailers + " = " + trailerMoney;
    }

    public void FreashGoodData(string goods)
    {
        goodsText.text = goods;
    }

    public void ShowReward(int money)
    {
        rewardText.text = "+" + money;
    }

    public void ShowGoldReward(int gold)
    {
        rewardText.text = "+" + gold + " gold";
    }
}
