/*
 * Holds inspector references to a team's name, logo and bat/bowl indicator widgets, with no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamInfo : MonoBehaviour
{
    public Text Name;
    public Image Logo;
    public Image LogoFlash;
    public RectTransform LogoShimmer;

    public RectTransform BatBowlParent;
    public CanvasGroup BatCanvasGroup;
    public CanvasGroup BowlCanvasGroup;
    public RectTransform BatBowlShimmer;
    public Image BatBowlFlash;
}
