/*
 * An options screen that toggles music and sound effects, shows the favourite team, and raises
 * events for back, favourite team selection and credits. Start and Enable each load both audio
 * flags from the profile and redraw every group. Each audio redraw applies the volume through
 * AudioManager and writes the flag back to the profile and saves it. Because of that, each redraw
 * persists the setting, and not only a click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenOptions : Screen {
	
	public event Action SelectBack = null;
	public event Action SelectFavouriteTeam = null;
	public event Action ViewCredits = null;
	
	public Image ImageSoundFXOn;
	public Text TextSoundFXOn;
	public Image ImageSoundFXOff;
	public Text TextSoundFXOff;
	public Image ImageMusicOn;
	public Text TextMusicOn;
	public Image ImageMusicOff;
	public Text TextMusicOff;
	public Image ImageFavouriteTeam;
	public Text TextFavouriteTeam;
	public Image ImageSelectTeam;
	public Text TextSelectTeam;
	public Image ImageCredits;
	public Text TextCredits;
	public Sprite ButtonBackgroundIn;
	public Sprite ButtonBackgroundOut;
	public CanvasGroup FavouriteTeamCanvasGroup;

	/// <summary>
	/// Local copies of the profile's audio flags; the Refresh methods push them back into the
	/// profile.
	/// </summary>
	private bool musicEnabled = false;
	private bool soundFXEnabled = false;
	
	public void Start() {

		musicEnabled = ProfileManager.Instance.Profile.MusicEnabled;
		soundFXEnabled = ProfileManager.Instance.Profile.SFXEnabled;

		RefreshSFX();
		RefreshMusic();
		RefreshTeamSelect();
	}

	public void Enable(bool showFavouriteTeam) {
		base.Enable();

		ScreenNavBar screenNavBar = null;

		// The nav bar is taken from whichever scene type the current scene is; if it is neither
		// type, the title and buttons are left unchanged.
		SceneStructure structureScene = SceneManager.Instance.CurrentScene as SceneStructure;

		if (structureScene) {
			screenNavBar = structureScene.ScreenNavBar;
		}

		SceneGameplay gameplayScene = SceneManager.Instance.CurrentScene as SceneGameplay;
		
		if (gameplayScene) {
			screenNavBar = gameplayScene.ScreenNavBar;
		}

		if (screenNavBar != null) {			
			screenNavBar.Title.text = "OPTIONS";
			screenNavBar.HideHomeButton();
			screenNavBar.ShowBackButton();
		}

		// The favourite team group is shown or hidden on each Enable, as asked.
		if (showFavouriteTeam == false) {
			DisableGroup(FavouriteTeamCanvasGroup);
		} else {
			EnableGroup(FavouriteTeamCanvasGroup);
		}

		// The flags are read again on every Enable, so changes made elsewhere since Start are
		// picked up.
		musicEnabled = ProfileManager.Instance.Profile.MusicEnabled;
		soundFXEnabled = ProfileManager.Instance.Profile.SFXEnabled;
		
		RefreshSFX();
		RefreshMusic();
		RefreshTeamSelect();

		ImageCredits.color = new Color(64f/255f, 64f/255f, 64f/255f);
		TextCredits.color = SceneStructure.WhiteColor;

		Profile profile = ProfileManager.Instance.Profile;

	}

	public void ButtonBack_OnClick() {
		if (SelectBack != null) {
			SelectBack();
		}
	}
	
	/// <summary>
	/// The event is raised before the label is redrawn, so a handler that changes
	/// FavouriteTeamIndex synchronously is reflected at once.
	/// </summary>
	public void ButtonFavouriteTeamSelect_OnClick() {
		if (SelectFavouriteTeam != null) {
			SelectFavouriteTeam();
		}

		RefreshTeamSelect();
	}
	
	public void ButtonMusicOn_OnClick() {
		musicEnabled = true;
		RefreshMusic();
	}
	
	public void ButtonMusicOff_OnClick() {
		musicEnabled = false;
		RefreshMusic();
	}
	
	public void ButtonSoundFXOn_OnClick() {
		soundFXEnabled = true;
		RefreshSFX();
	}
	
	public void ButtonSoundFXOff_OnClick() {
		soundFXEnabled = false;
		RefreshSFX();
	}

	public void ButtonCredits_OnClick() {
		if (ViewCredits != null) {
			ViewCredits();
		}
	}

	/// <summary>
	/// Lights the On or Off button to match musicEnabled, applies the volume, then saves the
	/// profile. This means every call saves, including the calls from Start and Enable.
	/// </summary>
	private void RefreshMusic() {
		if (musicEnabled == true) {
			ImageMusicOn.color = SceneStructure.ButtonLightColor;
			TextMusicOn.color = SceneStructure.BlackColor;
			ImageMusicOn.sprite = ButtonBackgroundIn;
			ImageMusicOff.color = SceneStructure.ButtonDarkColor;
			TextMusicOff.color = SceneStructure.WhiteColor;
			ImageMusicOff.sprite = ButtonBackgroundOut;
			AudioManager.Instance.MusicVolume(-15f);
		} else {
			ImageMusicOff.color = SceneStructure.ButtonLightColor;
			TextMusicOff.color = SceneStructure.BlackColor;
			ImageMusicOff.sprite = ButtonBackgroundIn;
			ImageMusicOn.color = SceneStructure.ButtonDarkColor;
			TextMusicOn.color = SceneStructure.WhiteColor;
			ImageMusicOn.sprite = ButtonBackgroundOut;
			AudioManager.Instance.MusicVolume(-80f);
		}
		ProfileManager.Instance.Profile.MusicEnabled = musicEnabled;
		ProfileManager.Instance.Save(ProfileManager.Instance.Profile);
	}

	private void RefreshSFX() {
		if (soundFXEnabled == true) {
			ImageSoundFXOn.color = SceneStructure.ButtonLightColor;
			TextSoundFXOn.color = SceneStructure.BlackColor;
			ImageSoundFXOn.sprite = ButtonBackgroundIn;
			ImageSoundFXOff.color = SceneStructure.ButtonDarkColor;
			TextSoundFXOff.color = SceneStructure.WhiteColor;
			ImageSoundFXOff.sprite = ButtonBackgroundOut;
			AudioManager.Instance.SFXVolume(0f);
		} else {
			ImageSoundFXOff.color = SceneStructure.ButtonLightColor;
			TextSoundFXOff.color = SceneStructure.BlackColor;
			ImageSoundFXOff.sprite = ButtonBackgroundIn;
			ImageSoundFXOn.color = SceneStructure.ButtonDarkColor;
			TextSoundFXOn.color = SceneStructure.WhiteColor;
			ImageSoundFXOn.sprite = ButtonBackgroundOut;
			AudioManager.Instance.SFXVolume(-80f);
		}
		ProfileManager.Instance.Profile.SFXEnabled = soundFXEnabled;
		ProfileManager.Instance.Save(ProfileManager.Instance.Profile);
	}
	
	/// <summary>
	/// A negative FavouriteTeamIndex means no team is set and leaves the label empty. Any other
	/// index must be valid for TeamNamesNoLocCaps.
	/// </summary>
	private void RefreshTeamSelect() {
		Profile profile = ProfileManager.Instance.Profile;

		ImageFavouriteTeam.color = SceneStructure.ButtonLightColor;
		TextFavouriteTeam.color = SceneStructure.BlackColor;
		
		if (profile.FavouriteTeamIndex >= 0) {
			TextFavouriteTeam.text = PlayerDatabase.TeamNamesNoLocCaps[profile.FavouriteTeamIndex];
		} else {
			TextFavouriteTeam.text = string.Empty;
		}
		
		ImageSelectTeam.color = SceneStructure.ButtonDarkColor;
		TextSelectTeam.color = SceneStructure.WhiteColor;
	}
}
