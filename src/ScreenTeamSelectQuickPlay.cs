/*
 * Lets the player choose an opponent from eight team tiles, with the profile's favourite team
 * fixed as both home and human side. Enable stores the given MatchOptions, fills the parallel
 * background, button and colour arrays, darkens the home tile and moves the human marker onto it.
 * Each team button calls SelectTeam, which records the away team, restores the previous pick's
 * tile, darkens the new one and moves the AI marker there. The button then raises SelectionMade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTeamSelectQuickPlay : Screen
{
    public event Action SelectionMade;

    public GameObject PageTeamLogoPrefab;
    public GameObject PageLeaguePrefab;
    
    public TeamInfo[] TeamInfo;

    public Image ImageBackgroundScorchers;
    public Image ImageBackgroundThunder;
    public Image ImageBackgroundHurricanes;
    public Image ImageBackgroundHeat;
    public Image ImageBackgroundStrikers;
    public Image ImageBackgroundRenegades;
    public Image ImageBackgroundSixers;
    public Image ImageBackgroundStars;

    public Button ButtonScorchers;
    public Button ButtonThunder;
    public Button ButtonHurricanes;
    public Button ButtonRenegades;
    public Button ButtonHeat;
    public Button ButtonStrikers;
    public Button ButtonSixers;
    public Button ButtonStars;

    public GameObject ButtonHuman;
    public Image HighlightHuman;

    public GameObject ButtonAI;
    public Image HighlightAI;

    public Image[] TeamBackgrounds = new Image[8];
    public Color[] TeamColours = new Color[8];
    public Button[] TeamSelectButtons = new Button[8];

    MatchOptions matchOptions;

    protected override void Load()
    {
        base.Load();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Enable(MatchOptions matchOptions)
    {
        base.Enable();

        SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        sceneStructure.ScreenNavBar.Title.text = "CHOOSE YOUR OPPONENT";
        sceneStructure.ScreenNavBar.ShowBackButton();
        sceneStructure.ScreenNavBar.HideHomeButton();

        this.matchOptions = matchOptions;

        // These arrays are indexed below by HomeTeamIndex and AwayTeamIndex, so slot i must hold
        // the tile, button and colour of the team whose index is i.
        TeamBackgrounds[0] = ImageBackgroundStrikers;
        TeamBackgrounds[1] = ImageBackgroundHeat;
        TeamBackgrounds[2] = ImageBackgroundHurricanes;
        TeamBackgrounds[3] = ImageBackgroundRenegades;
        TeamBackgrounds[4] = ImageBackgroundStars;
        TeamBackgrounds[5] = ImageBackgroundScorchers;
        TeamBackgrounds[6] = ImageBackgroundSixers;
        TeamBackgrounds[7] = ImageBackgroundThunder;

        TeamSelectButtons[0] = ButtonStrikers;
        TeamSelectButtons[1] = ButtonHeat;
        TeamSelectButtons[2] = ButtonHurricanes;
        TeamSelectButtons[3] = ButtonRenegades;
        TeamSelectButtons[4] = ButtonStars;
        TeamSelectButtons[5] = ButtonScorchers;
        TeamSelectButtons[6] = ButtonSixers;
        TeamSelectButtons[7] = ButtonThunder;

        TeamColours[0] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Strikers];
        TeamColours[1] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Heat];
        TeamColours[2] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Hurricanes];
        TeamColours[3] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Renegades];
        TeamColours[4] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Stars];
        TeamColours[5] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Scorchers];
        TeamColours[6] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Sixers];
        TeamColours[7] = PlayerDatabase.TeamColors[(int)PlayerDatabase.TeamName.Thunder];

        // Re-enables every button so a home tile disabled by an earlier Enable does not stay
        // disabled.
        for (int i = 0; i < TeamSelectButtons.Length; ++i)
        {
            TeamSelectButtons[i].interactable = true;
        }

        // Each tile gets its plain team colour again, which undoes any darkening left from an
        // earlier visit.
        ImageBackgroundScorchers.color = PlayerDatabase.TeamColors[5];
        ImageBackgroundThunder.color = PlayerDatabase.TeamColors[7];
        ImageBackgroundHurricanes.color = PlayerDatabase.TeamColors[2];
        ImageBackgroundHeat.color = PlayerDatabase.TeamColors[1];
        ImageBackgroundStrikers.color = PlayerDatabase.TeamColors[0];
        ImageBackgroundRenegades.color = PlayerDatabase.TeamColors[3];
        ImageBackgroundSixers.color = PlayerDatabase.TeamColors[6];
        ImageBackgroundStars.color = PlayerDatabase.TeamColors[4];

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        // The favourite team becomes both home and human side, and its index must be between 0 and
        // 7 for the array lookups.
        matchOptions.HomeTeamIndex = profile.FavouriteTeamIndex;
        matchOptions.HumanTeamIndex = matchOptions.HomeTeamIndex;
        HighlightHuman.color = TeamColours[matchOptions.HomeTeamIndex];
        Color teamColour = TeamBackgrounds[matchOptions.HomeTeamIndex].color;
        // Unity's Color times float scales all four channels, alpha included, so (1, 0.5, 0, 1)
        // becomes (0.87, 0.435, 0, 0.87).
        TeamBackgrounds[matchOptions.HomeTeamIndex].color = teamColour * 0.87f;

        // Passing false keeps the markers' local position, so they sit at the same offset under
        // the home tile's parent.
        HighlightHuman.transform.SetParent(TeamBackgrounds[matchOptions.HomeTeamIndex].transform.parent, false);
        ButtonHuman.transform.SetParent(TeamBackgrounds[matchOptions.HomeTeamIndex].transform.parent, false);

        // The home tile cannot be chosen as the opponent.
        TeamSelectButtons[matchOptions.HomeTeamIndex].interactable = false;

        // The AI marker stays hidden until an opponent is picked, and SelectTeam uses its active
        // flag to tell that an earlier pick exists.
        HighlightAI.gameObject.SetActive(false);
        ButtonAI.gameObject.SetActive(false);
    }

    public void SelectTeam(int selectedTeamIndex)
    {
        // Picking the home team is ignored. An earlier pick's tile gets its own colour back before
        // the new pick's tile is darkened.
        if(selectedTeamIndex != matchOptions.HomeTeamIndex)
        {
            // Because the tile is restored from TeamColours before being darkened, picking the
            // same team twice darkens it by 0.87 only once.
            if (HighlightAI.gameObject.activeSelf)
            {
                TeamBackgrounds[matchOptions.AwayTeamIndex].color = TeamColours[matchOptions.AwayTeamIndex];
            }
            matchOptions.AwayTeamIndex = selectedTeamIndex;
            
            HighlightAI.color = TeamColours[matchOptions.AwayTeamIndex];
            Color teamColour = TeamBackgrounds[matchOptions.AwayTeamIndex].color;
            TeamBackgrounds[matchOptions.AwayTeamIndex].color = teamColour * 0.87f;

            HighlightAI.transform.SetParent(TeamBackgrounds[matchOptions.AwayTeamIndex].transform.parent, false);
            ButtonAI.transform.SetParent(TeamBackgrounds[matchOptions.AwayTeamIndex].transform.parent, false);

            HighlightAI.gameObject.SetActive(true);
            ButtonAI.gameObject.SetActive(true);
        }
    }

    public void ButtonScorchers_OnClick()
    {
        // SelectionMade is raised even when SelectTeam ignored the pick because it was the home
        // team.
        SelectTeam((int)PlayerDatabase.TeamName.Scorchers);

        if(SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonThunder_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Thunder);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonHurricanes_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Hurricanes);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonHeat_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Heat);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonStrikers_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Strikers);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonRenegades_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Renegades);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonSixers_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Sixers);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }

    public void ButtonStars_OnClick()
    {
        SelectTeam((int)PlayerDatabase.TeamName.Stars);

        if (SelectionMade != null)
        {
            SelectionMade();
        }
    }
}
