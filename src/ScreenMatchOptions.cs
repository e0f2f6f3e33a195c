/*
 * Shows and edits the options for one match: overs, difficulty, gender, and whether the player
 * bats or bowls first. Enable takes a MatchOptions object, fills in the two team panels, and
 * redraws every button group from that object's values. Each button handler writes its choice
 * straight into that same object, redraws its group, and then raises a matching event so the owner
 * can react. The best batting and bowling figures come from the profile and are read again
 * whenever overs or difficulty are redrawn, because they are stored per difficulty and overs
 * pairing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenMatchOptions : Screen {

	public event Action SelectedBowlFirst = null;
	public event Action SelectedBatFirst = null;
	public event Action SelectedOvers2 = null;
	public event Action SelectedOvers5 = null;
	public event Action SelectedOvers10 = null;
	public event Action SelectedOvers15 = null;
	public event Action SelectedOvers20 = null;
	public event Action SelectedDifficultyEasy = null;
	public event Action SelectedDifficultyMedium = null;
	public event Action SelectedDifficultyHard = null;
	public event Action SelectedGenderMale = null;
	public event Action SelectedGenderFemale = null;
	public event Action PlayMatch = null;
	
	public Image ImageBackgroundTeamA;
	public Image ImageBackgroundTeamB;
	public Image ImageLogoTeamA;
	public Image ImageLogoTeamB;
	public Image ImageOvers2;
	public Text TextOvers2;
	public Image ImageOvers5;
	public Text TextOvers5;
	public Image ImageOvers10;
	public Text TextOvers10;
	public Image ImageOvers15;
	public Text TextOvers15;
	public Image ImageOvers20;
	public Text TextOvers20;
	public Image ImageDifficultyEasy;
	public Text TextDifficultyEasy;
	public Image ImageDifficultyMedium;
	public Text TextDifficultyMedium;
	public Image ImageDifficultyHard;
	public Text TextDifficultyHard;
	public Image ImageGenderMale;
	public Text TextGenderMale;
	public Image ImageGenderFemale;
	public Text TextGenderFemale;
	public Image ButtonBatFirst;
	public Text TextBatFirst;
	public Image ButtonBowlFirst;
	public Text TextBowlFirst;
	public Image ButtonPlayMatch;
	public Text TextPlayMatch;
	public Sprite ButtonBackgroundIn;
	public Sprite ButtonBackgroundOut;
	public CanvasGroup BestFigures;
	public Text TextBestBattingFigures;
	public Text TextBestBowlingFigures;
	
	/// <summary>
	/// Filled in Load and read by Enable, so Load has to run before Enable or the logo lookups
	/// fail.
	/// </summary>
	private Atlas atlasTeamLogos = null;
	
	protected override void Load() {
		base.Load();
		
		// Looks up the team logo atlas by the hash of its name; Enable takes both team logo
		// sprites from it.
		atlasTeamLogos = AtlasManager.Instance.Atlases[StringExtensions.ToHash("AtlasTeamLogos", true)];
	}
	
	
	protected override void OnDestroy() {
		base.OnDestroy();

	}

	/// <summary>
	/// Hidden and made non-interactive for league fixtures, and shown and made interactive
	/// otherwise.
	/// </summary>
	public CanvasGroup LeagueSelect;
	
	/// <summary>
	/// The caller's MatchOptions object, held by reference, so every click handler below changes
	/// the caller's settings directly.
	/// </summary>
	private MatchOptions matchOptions = null;
	
	/// <summary>
	/// Needs a non-null matchOptions and a current scene that is a SceneStructure; the home and
	/// away team indexes must be valid for PlayerDatabase.TeamColors and TeamLogoHashes.
	/// </summary>
	public void Enable(MatchOptions matchOptions, bool isLeagueFixture = false) {
		base.Enable();

		this.matchOptions = matchOptions;
		
		SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
		
		sceneStructure.ScreenNavBar.Title.text = "MATCH OPTIONS";
		sceneStructure.ScreenNavBar.ShowBackButton();
		sceneStructure.ScreenNavBar.ShowHomeButton();

		// Setting alpha, interactable and blocksRaycasts together both hides the group and stops
		// it from taking clicks.
		if (isLeagueFixture) {
			LeagueSelect.alpha = 0f;
			LeagueSelect.interactable = false;
			LeagueSelect.blocksRaycasts = false;
		} else {
			LeagueSelect.alpha = 1f;
			LeagueSelect.interactable = true;
			LeagueSelect.blocksRaycasts = true;
		}
		
		Gender selectedGender = sceneStructure.GenderSelected;

		ImageBackgroundTeamA.color = PlayerDatabase.TeamColors[matchOptions.HomeTeamIndex];
		ImageBackgroundTeamB.color = PlayerDatabase.TeamColors[matchOptions.AwayTeamIndex];
		ImageLogoTeamA.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[matchOptions.HomeTeamIndex]);
		ImageLogoTeamB.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[matchOptions.AwayTeamIndex]);

		
		// RefreshOvers and RefreshDifficulty each call RefreshBest as well, so the best figures
		// are rebuilt more than once in a single Enable.
		RefreshOvers();
		RefreshDifficulty();
		RefreshGender();
		RefreshBowl();
		
		RefreshBest();
	}
	
	/// <summary>
	/// Lights the button that matches MaxOvers and darkens the other four; the lit one gets the
	/// long label. For example, MaxOvers 10 shows "10 OVERS" on a light background while the others
	/// read "2", "5", "15" and "20". If MaxOvers is none of these five values, all five buttons
	/// appear unselected.
	/// </summary>
	private void RefreshOvers() {
		if (matchOptions.MaxOvers == 2) {
			ImageOvers2.color = SceneStructure.ButtonLightColor;
			TextOvers2.color = SceneStructure.BlackColor;
			ImageOvers2.sprite = ButtonBackgroundIn;
			TextOvers2.text = "2 OVERS";
		} else {
			ImageOvers2.color = SceneStructure.ButtonDarkColor;
			TextOvers2.color = SceneStructure.WhiteColor;
			TextOvers2.text = "2";
			ImageOvers2.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.MaxOvers == 5) {
			ImageOvers5.color = SceneStructure.ButtonLightColor;
			TextOvers5.color = SceneStructure.BlackColor;
			ImageOvers5.sprite = ButtonBackgroundIn;
			TextOvers5.text = "5 OVERS";
		} else {
			ImageOvers5.color = SceneStructure.ButtonDarkColor;
			TextOvers5.color = SceneStructure.WhiteColor;
			TextOvers5.text = "5";
			ImageOvers5.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.MaxOvers == 10) {
			ImageOvers10.color = SceneStructure.ButtonLightColor;
			TextOvers10.color = SceneStructure.BlackColor;
			ImageOvers10.sprite = ButtonBackgroundIn;
			TextOvers10.text = "10 OVERS";
		} else {
			ImageOvers10.color = SceneStructure.ButtonDarkColor;
			TextOvers10.color = SceneStructure.WhiteColor;
			TextOvers10.text = "10";
			ImageOvers10.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.MaxOvers == 15) {
			ImageOvers15.color = SceneStructure.ButtonLightColor;
			TextOvers15.color = SceneStructure.BlackColor;
			ImageOvers15.sprite = ButtonBackgroundIn;
			TextOvers15.text = "15 OVERS";
		} else {
			ImageOvers15.color = SceneStructure.ButtonDarkColor;
			TextOvers15.color = SceneStructure.WhiteColor;
			TextOvers15.text = "15";
			ImageOvers15.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.MaxOvers == 20) {
			ImageOvers20.color = SceneStructure.ButtonLightColor;
			TextOvers20.color = SceneStructure.BlackColor;
			ImageOvers20.sprite = ButtonBackgroundIn;
			TextOvers20.text = "20 OVERS";
		} else {
			ImageOvers20.color = SceneStructure.ButtonDarkColor;
			TextOvers20.color = SceneStructure.WhiteColor;
			TextOvers20.text = "20";
			ImageOvers20.sprite = ButtonBackgroundOut;
		}

		// Best figures depend on the overs value, so they are reloaded after every overs change.
		RefreshBest();
	}
	
	/// <summary>
	/// The Easy, Medium and Hard buttons stand for Difficulty.Normal, Pro and Legend. The figures
	/// are refreshed first; this order is safe because the new difficulty has already been stored
	/// before this runs.
	/// </summary>
	private void RefreshDifficulty() {

		RefreshBest();

		if (matchOptions.Difficulty == Difficulty.Normal) {
			ImageDifficultyEasy.color = SceneStructure.ButtonLightColor;
			TextDifficultyEasy.color = SceneStructure.BlackColor;
			ImageDifficultyEasy.sprite = ButtonBackgroundIn;
		} else {
			ImageDifficultyEasy.color = SceneStructure.ButtonDarkColor;
			TextDifficultyEasy.color = SceneStructure.WhiteColor;
			ImageDifficultyEasy.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.Difficulty == Difficulty.Pro) {
			ImageDifficultyMedium.color = SceneStructure.ButtonLightColor;
			TextDifficultyMedium.color = SceneStructure.BlackColor;
			ImageDifficultyMedium.sprite = ButtonBackgroundIn;
		} else {
			ImageDifficultyMedium.color = SceneStructure.ButtonDarkColor;
			TextDifficultyMedium.color = SceneStructure.WhiteColor;
			ImageDifficultyMedium.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.Difficulty == Difficulty.Legend) {
			ImageDifficultyHard.color = SceneStructure.ButtonLightColor;
			TextDifficultyHard.color = SceneStructure.BlackColor;
			ImageDifficultyHard.sprite = ButtonBackgroundIn;
		} else {
			ImageDifficultyHard.color = SceneStructure.ButtonDarkColor;
			TextDifficultyHard.color = SceneStructure.WhiteColor;
			ImageDifficultyHard.sprite = ButtonBackgroundOut;
		}
	}
	
	/// <summary>
	/// A gender value other than Male or Female leaves both buttons dark.
	/// </summary>
	private void RefreshGender() {
		if (matchOptions.Gender == Gender.Male) {
			ImageGenderMale.color = SceneStructure.ButtonLightColor;
			TextGenderMale.color = SceneStructure.BlackColor;
			ImageGenderMale.sprite = ButtonBackgroundIn;
		} else {
			ImageGenderMale.color = SceneStructure.ButtonDarkColor;
			TextGenderMale.color = SceneStructure.WhiteColor;
			ImageGenderMale.sprite = ButtonBackgroundOut;
		}
		
		if (matchOptions.Gender == Gender.Female) {
			ImageGenderFemale.color = SceneStructure.ButtonLightColor;
			TextGenderFemale.color = SceneStructure.BlackColor;
			ImageGenderFemale.sprite = ButtonBackgroundIn;
		} else {
			ImageGenderFemale.color = SceneStructure.ButtonDarkColor;
			TextGenderFemale.color = SceneStructure.WhiteColor;
			ImageGenderFemale.sprite = ButtonBackgroundOut;
		}
	}
	
	/// <summary>
	/// BatFirst is a bool, so one of the two buttons is always lit and the other is always dark.
	/// </summary>
	private void RefreshBowl() {
		if (matchOptions.BatFirst) {
			ButtonBatFirst.color = SceneStructure.ButtonLightColor;
			TextBatFirst.color = SceneStructure.BlackColor;
			ButtonBatFirst.sprite = ButtonBackgroundIn;
			ButtonBowlFirst.color = SceneStructure.ButtonDarkColor;
			TextBowlFirst.color = SceneStructure.WhiteColor;
			ButtonBowlFirst.sprite = ButtonBackgroundOut;
		} else {
			ButtonBatFirst.color = SceneStructure.ButtonDarkColor;
			TextBatFirst.color = SceneStructure.WhiteColor;
			ButtonBatFirst.sprite = ButtonBackgroundOut;
			ButtonBowlFirst.color = SceneStructure.ButtonLightColor;
			TextBowlFirst.color = SceneStructure.BlackColor;
			ButtonBowlFirst.sprite = ButtonBackgroundIn;
		}
	}
	
	/// <summary>
	/// Every handler below follows the same order: store the value, redraw its button group, then
	/// raise its event. Listeners therefore always see the updated matchOptions.
	/// </summary>
	public void ButtonBBL_OnClick() {
		matchOptions.Gender = Gender.Male;
		RefreshGender();
		if (SelectedGenderMale != null) {
			SelectedGenderMale();
		}
	}
	
	public void ButtonWBBL_OnClick() {
		matchOptions.Gender = Gender.Female;
		RefreshGender();
		if (SelectedGenderFemale != null) {
			SelectedGenderFemale();
		}
	}
	
	public void ButtonBowlFirst_OnClick() {
		matchOptions.BatFirst = false;
		RefreshBowl();
		if (SelectedBowlFirst != null) {
			SelectedBowlFirst();
		}
	}
	
	public void ButtonBatFirst_OnClick() {
		matchOptions.BatFirst = true;
		RefreshBowl();
		if (SelectedBatFirst != null) {
			SelectedBatFirst();
		}
	}
	
	public void ButtonOvers2_OnClick() {
		matchOptions.MaxOvers = 2;
		RefreshOvers();
		if (SelectedOvers2 != null) {
			SelectedOvers2();
		}
	}
	
	public void ButtonOvers5_OnClick() {
		matchOptions.MaxOvers = 5;
		RefreshOvers();
		if (SelectedOvers5 != null) {
			SelectedOvers5();
		}
	}
	
	public void ButtonOvers10_OnClick() {
		matchOptions.MaxOvers = 10;
		RefreshOvers();
		if (SelectedOvers10 != null) {
			SelectedOvers10();
		}
	}
	
	public void ButtonOvers15_OnClick() {
		matchOptions.MaxOvers = 15;
		RefreshOvers();
		if (SelectedOvers15 != null) {
			SelectedOvers15();
		}
	}
	
	public void ButtonOvers20_OnClick() {
		matchOptions.MaxOvers = 20;
		RefreshOvers();
		if (SelectedOvers20 != null) {
			SelectedOvers20();
		}
	}
	
	public void ButtonDifficultyEasy_OnClick() {
		matchOptions.Difficulty = Difficulty.Normal;
		RefreshDifficulty();
		if (SelectedDifficultyEasy != null) {
			SelectedDifficultyEasy();
		}
	}
	
	public void ButtonDifficultyMedium_OnClick() {
		matchOptions.Difficulty = Difficulty.Pro;
		RefreshDifficulty();
		if (SelectedDifficultyMedium != null) {
			SelectedDifficultyMedium();
		}
	}
	
	public void ButtonDifficultyHard_OnClick() {
		matchOptions.Difficulty = Difficulty.Legend;
		RefreshDifficulty();
		if (SelectedDifficultyHard != null) {
			SelectedDifficultyHard();
		}
	}
	
	/// <summary>
	/// Unlike the option handlers, this one changes no settings. It plays a start sound through
	/// AudioManager and raises PlayMatch.
	/// </summary>
	public void ButtonPlayMatch_OnClick() {
		AudioManager.Instance.PlaySoundRandom("sfx_frontend_startgame_0", 4);
		
		if (PlayMatch != null) {
			PlayMatch();
		}
	}
	
	/// <summary>
	/// Shows the profile's best figures for the current difficulty and overs. The overs value
	/// becomes a column index from 0 to 4 (2→0, 5→1, 10→2, 15→3, 20→4), and the difficulty, cast to
	/// int, becomes the row. Both texts default to "--/--" and are overwritten only when the stored
	/// figures count as set.
	/// </summary>
	private void RefreshBest() {

		Profile profile = ProfileManager.Instance.Profile;

		TextBestBattingFigures.text = "--/--";
		TextBestBowlingFigures.text = "--/--";

		int oversIndex = 0;
		
		switch (matchOptions.MaxOvers) {
		case 2:
			oversIndex = 0;
			break;
		case 5:
			oversIndex = 1;
			break;
		case 10:
			oversIndex = 2;
			break;
		case 15:
			oversIndex = 3;
			break;
		case 20:
			oversIndex = 4;
			break;
		// An overs value outside the five options falls back to column 0, the 2-over figures.
		default:
			break;
		}

		// The (int) cast of Difficulty has to fall within the first dimension of
		// profile.BestFigures, or the lookup throws.
		BestFigures figures = profile.BestFigures[(int)matchOptions.Difficulty, oversIndex];

		if (figures != null) {
			// A batting wicket count of 11 or more, or a bowling score of 1000 or more, marks that
			// half as not yet recorded. For example, batting wickets 3 with score 45 shows "3/45",
			// while a bowling score of 1000 keeps "--/--".
			bool battingSet = figures.BattingWickets < 11;
			bool bowlingSet = figures.BowlingScore < 1000;

			if (battingSet) {
				TextBestBattingFigures.text = string.Format("{0}/{1}", figures.BattingWickets, figures.BattingScore);
			}

			if (bowlingSet) {
				TextBestBowlingFigures.text = string.Format("{0}/{1}", figures.BowlingWickets, figures.BowlingScore);
			}
		}

	}
}
