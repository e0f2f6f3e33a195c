/*
 * Screen for entering unlock codes. Enable sets up the nav bar, copies the profile's codes-enabled
 * flag into the toggle and panel, and redraws the batting and bowling bonus bars. A confirmed code
 * goes to the profile's UnlockCode. On success the bonus is announced, a message is queued for
 * sending, the bars are redrawn and the profile is saved. Feedback text clears itself after five
 * seconds, and leaving the screen also saves the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenCodes : Screen
{
    public event System.Action SelectBack;
    public InputField InputCode;
    public Text Feedback;
    public Color BattlingColor;
    public Color BowlingColor;
    public Toggle EnableCodes;
    public CanvasGroup CodesParent;
    public Image BattingPower;
    public Image BowlingPower;

    Coroutine feedbackCoroutine;

    void Start()
    {
        InputCode.keyboardType = TouchScreenKeyboardType.NumberPad;
    }

    public override void Enable ()
    {
        base.Enable ();

        SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        sceneStructure.ScreenNavBar.Title.text = "ENTER CODES";
        sceneStructure.ScreenNavBar.HideHomeButton();
        sceneStructure.ScreenNavBar.ShowBackButton();
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;
        bool enabled = profile.Codes.Enabled;
        EnableCodes.isOn = enabled;
        UpdateCodesParent(enabled);

        Feedback.text = string.Empty;
        DrawProgressBlips ();
    }

    /// <summary>
    /// When off, the panel fades to a quarter alpha and stops taking input or raycasts, so no code
    /// can be entered while codes are disabled.
    /// </summary>
    void UpdateCodesParent(bool enabled)
    {
        if(enabled)
        {
            CodesParent.alpha = 1f;
            CodesParent.interactable = true;
            CodesParent.blocksRaycasts = true;
        }
        else
        {
            CodesParent.alpha = 0.25f;
            CodesParent.interactable = false;
            CodesParent.blocksRaycasts = false;
        }
    }

    public override void Disable()
    {
        base.Disable();

        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;
        profilemanager.Save(profile);
    }

    public void DrawProgressBlips()
    {
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;

        // Both totals go straight into Image.fillAmount, which Unity clamps to the range 0 to 1.
        float batting = profile.Codes.GetBonusTypeTotal(Codes.CodeType.Batting, true);
        float bowling = profile.Codes.GetBonusTypeTotal(Codes.CodeType.Bowling, true);

        BattingPower.fillAmount = batting;
        BowlingPower.fillAmount = bowling;
    }

    void SubmitCode(string code)
    {
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;

        int result = profile.UnlockCode(code);

        // Only one feedback message runs at a time. The old coroutine is stopped first so its
        // delayed clear cannot blank the new text early.
        if(feedbackCoroutine != null) 
        {
            StopCoroutine(feedbackCoroutine);
        }

        // UnlockCode's results 0 and -1 are the two failure cases. Any other value counts as
        // success and is also used as the key for the queued message.
        if(result == 0)//code was already unlocked
        {
            //show message in textbox
            feedbackCoroutine = StartCoroutine(ShowFeedback("Code Already Unlocked"));
        }
        else if(result == -1)//invalid code
        {
            feedbackCoroutine = StartCoroutine(ShowFeedback("Invalid Code"));
        }
        else//success
        {
            string bonus = profile.Codes.CodeBonus(code.ToHash(true));
            
            //show message in textbox
            feedbackCoroutine = StartCoroutine(ShowFeedback("Unlocked " + bonus));

            SendCodeMessage(result, code);

            DrawProgressBlips ();
            profilemanager.Save(profile);
        }
    }

    void SendCodeMessage(int hash, string code)
    {
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;

        CodeMessage codeMessage = new CodeMessage();
        codeMessage.userid = profile.UserID;
        codeMessage.code = code;

        // Keyed by the value UnlockCode returned, so a message under an existing key replaces the
        // earlier one before TrySendMessages runs.
        profile.UnsentCodeMessages[hash] = codeMessage;

        profile.TrySendMessages();
    }

    IEnumerator ShowFeedback(string text)
    {
        Feedback.text = text;

        yield return new WaitForSeconds(5);

        Feedback.text = string.Empty;
        // Nulled so that SubmitCode does not try to stop a coroutine that has already finished.
        feedbackCoroutine = null;
    }

    public void ButtonBack_OnClick()
    {
        if (SelectBack != null)
        {
            SelectBack();
        }
    }

    public void ButtonConfirm_OnClick()
    {
        SubmitCode(InputCode.text);

        // The field is cleared whatever the result was.
        InputCode.text = string.Empty;
    }

    public void EnableCodes_OnValueChanged(bool enabled)
    {
        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;

        profile.Codes.Enabled = enabled;
        UpdateCodesParent(enabled);

        AudioEvents.ButtonRelease();
    }
}
