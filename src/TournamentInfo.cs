/*
 * Holds references to a summary panel's header, option button, button label and three rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfo : MonoBehaviour 
{

    public Text HeaderText;
    public Button Option;
    public Text OptionText;
    public TournamentInfoRow rowA;
    public TournamentInfoRow rowB;
    public TournamentInfoRow rowC;

}
