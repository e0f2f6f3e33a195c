/*
 * A scroll page that adds a single icon image to ScrollPage.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageStadium : ScrollPage {
	public Image Icon;
}
