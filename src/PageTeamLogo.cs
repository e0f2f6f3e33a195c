/*
 * A scroll page carrying a team logo image and a flash image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTeamLogo : ScrollPage {
	public Image Logo;
	public Image Flash;
}
