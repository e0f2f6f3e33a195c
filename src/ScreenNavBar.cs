/*
 * A navigation bar with a title, back, title and home buttons, and separate canvas groups for the
 * back and home controls. Escape acts as a back press while the back group is interactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenNavBar : Screen {

	public Button ButtonBack;
	public Button ButtonTitle;
	
	public Text Title;
	
	public Button ButtonHome;
	
	public CanvasGroup HomeCanvasGroup;
	public CanvasGroup BackCanvasGroup;
	
	public override void ScreenUpdate() {
		base.ScreenUpdate();

		// The interactable check keeps Escape from firing back after HideBackButton has disabled
		// the group.
		if (Input.GetKeyDown(KeyCode.Escape) == true && BackCanvasGroup.interactable == true) {
			ButtonBack.onClick.Invoke();
		}
	}
	
	public void HideBackButton() {
		DisableGroup(BackCanvasGroup);
	}
	
	public void ShowBackButton() {
		EnableGroup(BackCanvasGroup);
	}
	
	public void HideHomeButton() {
		DisableGroup(HomeCanvasGroup);
	}
	
	public void ShowHomeButton() {
		EnableGroup(HomeCanvasGroup);
	}
}
