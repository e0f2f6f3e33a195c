/*
 * A scroll page whose only added member is one overs text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageOvers : ScrollPage {
	public Text Overs;
}
