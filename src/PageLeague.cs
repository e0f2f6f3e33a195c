/*
 * A scroll page that adds a logo image and a flash image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageLeague : ScrollPage {
	public Image Logo;
	public Image Flash;
}
