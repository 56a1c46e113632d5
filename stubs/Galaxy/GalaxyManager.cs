// Stand-in for the GOG Galaxy integration (the GalaxyManager MonoBehaviour of GOG's Unity sample and its
// StatsAndAchievements): the sign-in and store service is not rebuilt. Galaxy never initialises, the player is never
// signed in and no DLC is installed, so the DLC checks of GamebookManager stay in force and no achievement is sent.
using UnityEngine;

public class GalaxyManager : MonoBehaviour
{
    public static GalaxyManager Instance;

    public bool GalaxyFullyInitialized
    {
        get { return false; }
    }

    public StatsAndAchievements StatsAndAchievements { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        StatsAndAchievements = new StatsAndAchievements();
    }

    public bool IsSignedIn()
    {
        return false;
    }

    public bool IsDlcInstalled(ulong productID)
    {
        return false;
    }
}

/// <summary>Achievements on GOG: reached only when signed in, which never happens here.</summary>
public class StatsAndAchievements
{
    public void SetAchievement(string apiKey)
    {
        Debug.LogWarning("GOG Galaxy is not available: achievement " + apiKey + " not sent.");
    }

    public bool GetAchievement(string apiKey)
    {
        return false;
    }
}
