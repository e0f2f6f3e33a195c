/*
 * Base class whose Refresh redraws a page from the match, one team, and innings-complete state.
 */
using UnityEngine;

public abstract class PageScorecard : MonoBehaviour {
    public abstract void Refresh(MatchData matchData, TeamData teamData, bool inningsComplete);
}
