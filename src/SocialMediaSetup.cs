/*
 * Unity component that starts an analytics session on Awake and, once Setup runs, keeps two
 * coroutines polling. One coroutine checks internet reachability every second. The other reads
 * PlayerPrefs request flags about thirty times a second and opens Facebook or Twitter dialogs. The
 * two share networkCondition: the share loop ends when that field reads NotReachable, and the
 * network loop restarts it when the connection returns. Share text comes from ComposePost, which
 * combines one pointStrings entry with the score from SetScore, the difficulty and the current
 * theme.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[Serializable]
public class SocialMediaSetup : MonoBehaviour
{
    public string TwitterKey;
    public string TwitterSecret;

    public bool twitter_enabled = true;
    public bool facebook_enabled = true;
    public bool openfeint_enabled = true;
    public bool wasSetup = false;

    public string FacebookID;
    public string FacebookItunesLink;
    public string FacebookAndroidLink;
    public string FacebookImageLink;
    public FacebookText[] FacebookMessage;
    public string FacebookURLs;

    public string OpenFeintName;
    public string OpenFeintKey;
    public string OpenFeintSecret;
    public string OpenFeintID;


    public string FlurryKeyApple;
    public string FlurryKeyAndroid;

    public bool didTweet = false;
    public bool didFacebook = false;
    public int testIndex = -1;

    public OpenFeintFacade OpenFeint;

    public PointString[] pointStrings;

    public string post;

    public bool fbAuth = false;
    /// <summary>
    /// Whole seconds taken from SetScore; ComposePost splits this value into minutes and seconds.
    /// </summary>
    int latestScore;

    /// <summary>
    /// Last reachability seen; Setup and CheckNetwork write it, and CheckSocialMedia and Reset read
    /// it.
    /// </summary>
    public NetworkReachability networkCondition;

    // Use this for initialization
    public virtual void Awake()
    {
        FlurryBinding.startSession(FlurryKeyAndroid);
        // Cleared here so that a later reconnection in CheckNetwork, or a Reset call, runs Setup.
        wasSetup = false;
    }
    
    public virtual void SetScore(float score)
    {
        // The checked cast throws OverflowException for NaN or for scores outside the int range
        // instead of wrapping; fractions are truncated, so 59.9 becomes 59.
        latestScore = checked((int)score);
    }

    public virtual void Setup()
    {   
        // Seeding networkCondition before CheckNetwork starts means that only later reachability
        // changes reach its branch.
        networkCondition = Application.internetReachability;
        wasSetup = true;
        StartCoroutine(CheckNetwork());
        StartCoroutine(CheckSocialMedia());

        if (openfeint_enabled)
        {
            PlayerPrefs.SetInt("OpenFeintEnabled", 1);
			this.StartCoroutine(LaunchOpenFeint());
        }
        else
        {
            PlayerPrefs.SetInt("OpenFeintEnabled", 0);
        }
    }

    public virtual IEnumerator LaunchOpenFeint()
    {
        // Polls every half second until the tutorial flag is no longer 1, so initialization waits
        // until the tutorial is over.
        while (PlayerPrefs.GetInt("TutorialOn") == 1)
        {
            yield return new WaitForSeconds(0.5f);
        }

        OpenFeintFacade.GetInstance().Init(OpenFeintName, OpenFeintKey, OpenFeintSecret, OpenFeintID, 0);
    }

    public virtual IEnumerator CheckNetwork()
    {
        while(true)
        {
            if(networkCondition != Application.internetReachability)
            {
                networkCondition = Application.internetReachability;

                if(networkCondition == NetworkReachability.NotReachable)
                {
                    // Going offline marks both shares as done; the share loop also exits on its
                    // next pass, because it reads networkCondition.
                    PlayerPrefs.SetInt("Tweeted", 1);
                    PlayerPrefs.SetInt("Facebooked", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("Tweeted", 0);
                    PlayerPrefs.SetInt("Facebooked", 0);
                    
                    // Coming back online runs Setup once if it has not run yet, else restarts the
                    // share check, which ended when the network dropped.
                    if(!wasSetup)
                        Setup();
                    else
                        StartCoroutine(CheckSocialMedia());
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    public virtual IEnumerator CheckSocialMedia()
    {
        while (true)
        {
            if (networkCondition != NetworkReachability.NotReachable)
            {
                // A flag value of 1 is a share request; the flag is cleared after handling even
                // when Facebook is disabled, so each request is handled once.
                if (PlayerPrefs.GetInt("Facebook") == 1)
                {
                    if (facebook_enabled)
                    {
                        if (FacebookAndroid.isSessionValid())
                        {
                            ComposePost();

                            // Random.value can be 1, giving 0 to 1000 before the modulo; for
                            // example, 0.4567 rounds to 457, and with five messages that picks
                            // index 2. FacebookMessage must not be empty.
                            int i = Mathf.RoundToInt(UnityEngine.Random.value * 1000) % FacebookMessage.Length;

                            Dictionary<string, string> args = new Dictionary<string, string>();
                            args.Add("message", "");
                            args.Add("link", FacebookAndroidLink);
                            args.Add("name", post);
                            args.Add("caption", FacebookMessage[i].caption);
                            args.Add("description", FacebookMessage[i].description);

                            FacebookAndroid.showDialog("feed", args);
                        }
                        else
                        {
                            // Without a valid session only the login dialog opens, and the request
                            // is still cleared, so the user must ask to share again.
                            FacebookAndroid.showLoginDialog();
                        }
                    }

                    PlayerPrefs.SetInt("Facebook", 0);
                }

                if (PlayerPrefs.GetInt("Twitter") == 1)
                {
                    if (twitter_enabled)
                    {
                        if (TwitterAndroid.isLoggedIn())
                        {
                            // didTweet limits posting to one tweet until Reset clears it; any
                            // later requests made while logged in are dropped.
                            if (!didTweet)
                            {
                                ComposePost();
                                TwitterAndroid.postUpdate(post + " by @RensaLio #agwb");
                                didTweet = true;
                                PlayerPrefs.SetInt("Tweeted", 1);
                            }
                        }
                        else
                        {
                            TwitterAndroid.showLoginDialog();
                        }
                    }

                    PlayerPrefs.SetInt("Twitter", 0);
                }
            }
            else
            {
                // Going offline ends this loop; CheckNetwork restarts it when the connection comes
                // back.
                yield break;
            }

            yield return new WaitForSeconds(.033f);
        }
    }

    public virtual void Reset()
    {
        // Calls made while offline change nothing, so the tweet guard and the PlayerPrefs flags
        // stay set.
        if (networkCondition == NetworkReachability.NotReachable)
            return;

        didTweet = false;
        didFacebook = false;
        PlayerPrefs.SetInt("Tweeted", 0);
        PlayerPrefs.SetInt("Facebooked", 0);
        if (!wasSetup)
            Setup();
    }

    public virtual void ComposePost()
    {
        // A non-negative testIndex forces a fixed entry; otherwise the same 0 to 1000 random value
        // modulo pointStrings.Length picks one, which requires a non-empty array.
        int index = testIndex >= 0 ? testIndex : Mathf.RoundToInt(UnityEngine.Random.value * 1000) % pointStrings.Length;
        Debug.Log("Index selected for post: " + index);

        // The post is built in this order: beforePoints, the optional time, beforeDifficulty, the
        // optional difficulty, beforeLevel, the optional theme, then end.
        post = pointStrings[index].beforePoints;

        if (pointStrings[index].showPoints)
        {
            // For a score of 135 this appends "2 min, 15 sec ".
            post += (latestScore / 60) + " min, " + latestScore % 60 + " sec ";
        }

        post += pointStrings[index].beforeDifficulty;

        if(pointStrings[index].showDifficulty)
        {
            int mode = PlayerPrefs.GetInt("DifficultyMode");
            // Modes other than 0, 1 and 2 append nothing.
            switch (mode)
            {
                case 0:
                    post += " ";
                    break;
                case 1:
                    post += "on hard ";
                    break;
                case 2:
                    post += "on insane ";
                    break;
            }
        }
        post += pointStrings[index].beforeLevel;

        if (pointStrings[index].showLevel)
        {
            post += PlayerPrefs.GetString("CurrentTheme") + " ";
        }

        post += pointStrings[index].end;
    }

    public virtual void Main()
    {
    }
}
