/*
 * Holds the team name label that both scorecard screens fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreTeamName : MonoBehaviour {

    public Text TeamName;
}
