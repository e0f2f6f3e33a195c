/*
 * Holds one summary row's slots: a leading text, two team icons and two more texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoRow : MonoBehaviour {

    public Text TextColoum0;
    public Image TeamAIcon;
    public Text TextColoum1;
    public Image TeamBIcon;
    public Text TextColoum2;

}
