/*
 * Text fields for the run rate, a required label and the required amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowGraphBattingRunRateRequired : MonoBehaviour
{
    public Text RunRateAmount;
    public Text Required;
    public Text RequiredAmount;
}
