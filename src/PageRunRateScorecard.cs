/*
 * Scroll page subclass whose constructor, Awake and Refresh all have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageRunRateScorecard : ScrollPage {
    public PageRunRateScorecard() {
    }

    protected void Awake() {
    }
    
    public void Refresh()
    {
    }
}
