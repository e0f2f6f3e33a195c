/*
 * Holds one full ladder row's background, highlight icon, logo, team name and statistic texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentLadderRow : MonoBehaviour {
    
    public Image Background;
    public Image HumanIcon;
    public Image Logo;
    public Text Name;
    public Text Played;
    public Text Won;
    public Text Lost;
    public Text Points;
    public Text NetRunRate;

}
