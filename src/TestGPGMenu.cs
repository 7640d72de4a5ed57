/*
 * Connects the game to Google Play Games through Unity's Social API: it configures and activates
 * the platform once, signs the player in, posts leaderboard scores and unlocks level-milestone
 * achievements. A "GoogleLogin" preference records a successful manual sign-in, and Start uses it
 * to repeat authentication on later launches when the network is reachable. Login toggles between
 * signing in and a confirmed sign-out, and sign-out clears the preference. Achievements are
 * reported from two places: UnlockAchivementOnWin when a milestone level is won, and
 * UnlockOnStart, which after each successful sign-in re-reports every milestone already passed.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Play Games entry point. Only the first instance is kept; later copies destroy their own
/// GameObject. The kept one survives scene loads.
/// </summary>
public class TestGPGMenu : MonoBehaviour
{
    public static TestGPGMenu Instance;

    /// <summary>
    /// Achievement IDs in milestone order: 10, 50, 100, then every 50 up to 500, then 750 and 1000;
    /// thirteen entries are indexed.
    /// </summary>
    public string[] achiveKey;
    /// <summary>
    /// Leaderboard ID passed to every score report.
    /// </summary>
    private string leaderboard = "LEADERBOARD_ID_PLACEHOLDER";

    public Sprite colorImage;
    public Sprite grey;

    void Awake()
    {
        // The return keeps a duplicate from running platform initialization again.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(gameObject);

        // Default configuration; InitializeInstance must come before Activate, which makes Play
        // Games the backend behind the Social calls.
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration.Builder()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.Activate();
    }


    void Start()
    {

        // Silent sign-in runs only when GoogleLogin is nonzero (set by a successful Login); an
        // unset key reads as 0, so a fresh install does not sign in.
        if (PlayerPrefs.GetInt("GoogleLogin", 0) != 0)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Authentication is asynchronous; achievements sync only inside the callback,
                // after sign-in succeeds.
                Social.localUser.Authenticate((bool success) =>
                {

                    if (success)
                    {
                        UnlockOnStart();
                    }

                });
            }
        }
    }

    public void Login()
    {
        // Offline, it only shows an alert and attempts nothing.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MobileNativePopups.OpenAlertDialog("Network", "No Internet Access", "OK", () =>
            {
                Debug.Log("Accept was pressed");
            });
        }

        else if (Social.localUser.authenticated)
        {
            // Sign-out happens only on confirm; clearing GoogleLogin stops Start from signing in
            // again next launch. Cancel does nothing.
            MobileNativePopups.OpenAlertDialog("Google Play Games", "Are you sure!..Want to logout from google play games", "Sign Out", "Cancel", () =>
            {
                ((PlayGamesPlatform)Social.Active).SignOut();

                PlayerPrefs.SetInt("GoogleLogin", 0);
            }, () =>
                        {

                        });
        }
        else
        {
            // The flag is set only on success, so a failed or cancelled sign-in leaves auto-login
            // off.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    UnlockOnStart();

                    PlayerPrefs.SetInt("GoogleLogin", 1);
                }

            });


        }
    }

    public void ShowAchivements()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void SubmitHighScore(int count)
    {
        // Scores are silently dropped when not signed in; the result callback is ignored.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(count, leaderboard, (bool success) =>
            {
            });
        }
    }

    public void UnlockAchivementOnWin()
    {
        // Needs both sign-in and a LevelLoader; only an exact milestone level reports, e.g.
        // winning level 50 unlocks achiveKey[1] while level 51 reports nothing.
        if (Social.localUser.authenticated && LevelLoader.instance != null)
        {
            switch (LevelLoader.instance.level)
            {
                case 10:
                    Social.ReportProgress(achiveKey[0], 100, (bool success) =>
                    {
                    });
                    break;
                case 50:
                    Social.ReportProgress(achiveKey[1], 100, (bool success) =>
                    {
                    });
                    break;
                case 100:
                    Social.ReportProgress(achiveKey[2], 100, (bool success) =>
                    {
                    });
                    break;
                case 150:
                    Social.ReportProgress(achiveKey[3], 100, (bool success) =>
                    {
                    });
                    break;
                case 200:
                    Social.ReportProgress(achiveKey[4], 100, (bool success) =>
                    {
                    });
                    break;
                case 250:
                    Social.ReportProgress(achiveKey[5], 100, (bool success) =>
                    {
                    });
                    break;
                case 300:
                    Social.ReportProgress(achiveKey[6], 100, (bool success) =>
                    {
                    });
                    break;
                case 350:
                    Social.ReportProgress(achiveKey[7], 100, (bool success) =>
                    {
                    });
                    break;
                case 400:
                    Social.ReportProgress(achiveKey[8], 100, (bool success) =>
                    {
                    });
                    break;
                case 450:
                    Social.ReportProgress(achiveKey[9], 100, (bool success) =>
                    {
                    });
                    break;
                case 500:
                    Social.ReportProgress(achiveKey[10], 100, (bool success) =>
                    {
                    });
                    break;
                // After 500 the milestones widen to 750 and 1000.
                case 750:
                    Social.ReportProgress(achiveKey[11], 100, (bool success) =>
                    {
                    });
                    break;
                case 1000:
                    Social.ReportProgress(achiveKey[12], 100, (bool success) =>
                    {
                    });
                    break;
                default:
                    break;
            }
        }
    }
    public void UnlockOnStart()
    {
        // Turns the highest opened level into a count of milestones passed, then reports each of
        // them at 100 percent.
        if (Social.localUser.authenticated && GameData.instance != null)
        {
            int i = 0;
            // Lower bounds are strict: openedLevel 51 gives i = 2 (keys 0 and 1), while exactly 50
            // gives i = 1.
            if (GameData.instance.openedLevel > 1000)
            {
                // Above 1000, i = 13 reports all thirteen keys.
                i = 13;
            }
            else if (GameData.instance.openedLevel > 750 && GameData.instance.openedLevel <= 1000)
            {
                i = 12;
            }
            else if (GameData.instance.openedLevel > 500 && GameData.instance.openedLevel <= 750)
            {
                i = 11;
            }
            else if (GameData.instance.openedLevel > 450 && GameData.instance.openedLevel <= 500)
            {
                i = 10;
            }
            else if (GameData.instance.openedLevel > 400 && GameData.instance.openedLevel <= 450)
            {
                i = 9;
            }
            else if (GameData.instance.openedLevel > 350 && GameData.instance.openedLevel <= 400)
            {
                i = 8;
            }
            else if (GameData.instance.openedLevel > 300 && GameData.instance.openedLevel <= 350)
            {
                i = 7;
            }
            else if (GameData.instance.openedLevel > 250 && GameData.instance.openedLevel <= 300)
            {
                i = 6;
            }
            else if (GameData.instance.openedLevel > 200 && GameData.instance.openedLevel <= 250)
            {
                i = 5;
            }
            else if (GameData.instance.openedLevel > 150 && GameData.instance.openedLevel <= 200)
            {
                i = 4;
            }
            else if (GameData.instance.openedLevel > 100 && GameData.instance.openedLevel <= 150)
            {
                i = 3;
            }
            else if (GameData.instance.openedLevel > 50 && GameData.instance.openedLevel <= 100)
            {
                i = 2;
            }
            else if (GameData.instance.openedLevel > 10 && GameData.instance.openedLevel <= 50)
            {
                i = 1;
            }
            // At openedLevel 10 or less, i stays 0 and the loop reports nothing; otherwise keys 0
            // to i-1 are each sent, including ones already unlocked.
            for (int j = 0; j < i; j++)
            {
                Social.ReportProgress(achiveKey[j], 100, (bool success) =>
                {
                });
            }
        }
    }

}
