/*
 * Prepares saved settings in the PreviewLabs PlayerPrefs store at startup. On a true first launch
 * it wipes the store and writes defaults. Then on every launch it writes mode and menu flags,
 * grants a one-time bonus, opens world progress and bumps the launch count. Start resets
 * ThemeSystem when reset is set.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[Serializable]
public class Launch : MonoBehaviour
{
    public bool reset;
    public float FirstLaunchVolume = 0.5f;
    public float ratingThreshold = 3;

    public bool trialVersion;
    public bool LevelMode;
    public bool ProgressionMode;
    public bool InfiniteMode;
    public bool Tutorial;
    public int pointsBoost;

    public float minimumSensitivity = 0.1f;
    public float maximumSensitivity = 5;

    public int AmazonBonus = 1500;

    public virtual void Awake ()
    {
        if(PlayerPrefs.GetInt("Launches") == 0 || reset)
        {
            // If the built-in Unity store already counted launches, that count is copied over and
            // nothing is wiped, even with reset set.
            if(UnityEngine.PlayerPrefs.GetInt("Launches") != 0)
                PlayerPrefs.SetInt("Launches", UnityEngine.PlayerPrefs.GetInt("Launches"));
            else
            {
                Reset();
                PlayerPrefs.SetFloat("Volume", FirstLaunchVolume);
                PlayerPrefs.SetInt("ForceTutorial", 1);
                PlayerPrefs.SetFloat("SensitivityMin", minimumSensitivity);
                PlayerPrefs.SetFloat("SensitivityMax", maximumSensitivity);
                PlayerPrefs.SetFloat("TiltSensitivity", 0.2f);
                PlayerPrefs.SetInt("Inverted", 2);
            }
        }

        ClearFlags();

        // Bonus balls are written only while the AmazonBonus flag is 0, then the flag is set, so
        // they are granted once.
        if(AmazonBonus > 0)
        {
            if(PlayerPrefs.GetInt("AmazonBonus")  == 0)
                PlayerPrefs.SetInt("AmazonBonusBalls", AmazonBonus);
            PlayerPrefs.SetInt("AmazonBonus",1);
        }

        if(trialVersion)
            PlayerPrefs.SetInt("TrialVersion",1);
        else
            PlayerPrefs.SetInt("TrialVersion",0);

        // World.Draw dims buttons whose index exceeds this value, so with 100 up to 101 levels
        // stay open in every world.
        for(int i = 0; i < 10; i++)
            PlayerPrefs.SetInt("World" + i + "Level",100);
        // Counting after the first-launch check means the next Awake sees a nonzero count;
        // pointsBoost is added every launch.
        PlayerPrefs.SetInt("Launches",PlayerPrefs.GetInt("Launches") + 1);
        PlayerPrefs.SetInt("Points",PlayerPrefs.GetInt("Points") + pointsBoost);
    }

    public virtual void Start ()
    {
        if(reset)
            (GetComponent("ThemeSystem") as ThemeSystem).Reset();
    }

    public virtual void ClearFlags ()
    {
        PlayerPrefs.SetInt("Progression",ProgressionMode ? 1 : 0);
        PlayerPrefs.SetInt("Infinite",InfiniteMode ? 1 : 0);
        PlayerPrefs.SetInt("Level",LevelMode ? 1 : 0);

        PlayerPrefs.SetInt("ShopMenu",0);
        PlayerPrefs.SetInt("ThemeMenu",0);
        PlayerPrefs.SetInt("Options",0);
        PlayerPrefs.SetInt("KilledThisFrame",0);
    }

    public virtual void Reset ()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("Clearing preferences");
    }
}
