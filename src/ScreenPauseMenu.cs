/*
 * A pause menu that raises one event per button for resume, options, stats, tutorial and quit.
 * Escape acts as resume. Enabling it also disables the shared screen background.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenPauseMenu : Screen {


	public event Action SelectResume = null;
	public event Action SelectOptions = null;
	public event Action SelectStats = null;
	public event Action SelectQuit = null;
	public event Action SelectTutorial = null;

	public override void Enable() {
		base.Enable();

		// Turns off the shared background screen while this menu is shown.
		ScreenManager.Instance.ScreenBackground.Disable();
	}

	public override void ScreenUpdate() {
		base.ScreenUpdate();

		// Escape goes through the same handler as the Resume button, so both raise SelectResume.
		if (Input.GetKeyDown(KeyCode.Escape) == true) {
			ButtonResume_OnClick();
		}
	}

	public void ButtonResume_OnClick() {
		if (SelectResume != null) {
			SelectResume();
		}
	}
	
	public void ButtonOptions_OnClick() {
		if (SelectOptions != null) {
			SelectOptions();
		}
	}

	public void ButtonStats_OnClick() {
		if (SelectStats != null) {
			SelectStats();
		}
	}

	public void ButtonTutorial_OnClick() {
		if (SelectTutorial != null) {
			SelectTutorial();
		}
	}

	public void ButtonQuit_OnClick() {
		if (SelectQuit != null) {
			SelectQuit();
		}
	}
}
