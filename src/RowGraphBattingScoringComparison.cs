/*
 * Text fields for the batting side's score line and its target or result.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowGraphBattingScoringComparison : MonoBehaviour
{
    public Text Score;
    public Text Difference;
}
