/*
 * Chooses the full-screen background sprite: a generic one, or one for the profile's favourite
 * team, loaded by name from Resources. Initialise always loads the generic sprite and then either
 * shows it (favourite index -1) or loads and shows the team sprite. LoadNewTeamBackground
 * remembers the last index it loaded, so calling it again with the same favourite does no reload
 * and no sprite change. Enable and Disable only set the group's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenBackground : MonoBehaviour 
{
    public CanvasGroup CanvasGroup;
    public Image       BackgroundBlob;

    /// <summary>
    /// Looked up directly by FavouriteTeamIndex, so any index passed here must be 0 to 7.
    /// </summary>
    static readonly string[] BackgroundNames = new string[] {
        "ui-background-strikers",
        "ui-background-heat",
        "ui-background-hurricanes",
        "ui-background-renegades",
        "ui-background-stars",
        "ui-background-scorchers",
        "ui-background-sixers",
        "ui-background-thunder"
    };

    Sprite genericBackground;
    Sprite favoriteTeamBackground;
    /// <summary>
    /// -1 means no team sprite has been loaded yet, so the first non-negative favourite always
    /// triggers a load.
    /// </summary>
    int favoriteTeamIndex = -1;

    public void Initialise()
    {
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;

        LoadGenericBackground ();

        if (profile.FavouriteTeamIndex == -1)
        {
            SetGenericBackground ();
        }
        else
        {
            LoadNewTeamBackground ();
        }
    }

    public void Enable()
    {
        CanvasGroup.alpha = 1.0f;
    }

    public void Disable()
    {
        CanvasGroup.alpha = 0.0f;
    }

    public void LoadGenericBackground()
    {
        genericBackground = Resources.Load<Sprite> ("Backgrounds/ui-background-generic");
    }

    public void LoadNewTeamBackground()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile        profile        = profileManager.Profile;

        if (profile.FavouriteTeamIndex != favoriteTeamIndex)
        {
            favoriteTeamIndex = profile.FavouriteTeamIndex;
            favoriteTeamBackground = Resources.Load<Sprite> ("Backgrounds/" + BackgroundNames [profile.FavouriteTeamIndex]);
            SetTeamBackground ();
        }
    }

    public void SetTeamBackground()
    {
        BackgroundBlob.sprite = favoriteTeamBackground;
    }

    public void SetGenericBackground()
    {
        BackgroundBlob.sprite = genericBackground;
    }
}
