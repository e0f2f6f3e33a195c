/*
 * Holds one fixture or result row's widgets; Reset blanks its texts and sprites, re-enables both
 * logos and reparents it, keeping its local transform values.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentFixtureRow : MonoBehaviour
{
	public Text InfoText = null;
	public Image LogoA = null;
	public Image LogoB = null;
	public Text TextV = null;

	public void Reset(Transform rowParent)
	{
		this.LogoA.sprite = null;
		this.LogoB.sprite = null;
		this.LogoA.enabled = true;
		this.LogoB.enabled = true;
		this.TextV.text = string.Empty;
		this.InfoText.text = string.Empty;
		base.transform.SetParent(rowParent, false);
	}
}
