/*
 * Holds the team labels, date text and logos of one schedule page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTournamentSchedule : ScrollPage
{
	public Text TeamA;
	public Text TeamB;
	public Text Date;
	public Image LogoA;
	public Image LogoB;
}
