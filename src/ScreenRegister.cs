/*
 * Registration form screen that checks every field, tints the invalid ones, and on success stores
 * a register message in the profile and raises Register. Enable sets up the nav bar, rebinds the
 * dropdown listeners, preselects the profile's favourite team and hides the error panel.
 * ButtonConfirm_OnClick runs each input through ValidateField, and SendRegisterMessage runs only
 * when all of them pass and the terms toggle is on. The other handlers raise SelectBack, close the
 * error panel, play a sound on toggle changes, or open external pages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

public class ScreenRegister : Screen {
    public InputField FirstName;
    public InputField LastName;
    public InputField EmailAddress;
    public Dropdown FavouriteClub;
    public Dropdown GenderInfo;
    public InputField Age;
    public Toggle Terms;
    public Toggle Offers;
    public GameObject ErrorPanel;
    public Text ErrorPanelText;

    public event Action SelectBack;
    public event Action Register;

    public override void Enable() {
        base.Enable();

        var sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
		sceneStructure.ScreenNavBar.Title.text = "REGISTER A BIG BASH 2016 ACCOUNT";
		sceneStructure.ScreenNavBar.ShowBackButton();
        sceneStructure.ScreenNavBar.HideHomeButton();

        // The listeners added on an earlier Enable are removed first, so the handlers do not pile up
        // when the screen is shown again.
        FavouriteClub.onValueChanged.RemoveAllListeners();
        FavouriteClub.onValueChanged.AddListener(delegate {
            FavouriteClubValueChangedHandler(FavouriteClub);
        });

        GenderInfo.onValueChanged.RemoveAllListeners();
        GenderInfo.onValueChanged.AddListener(delegate {
            GenderInfoValueChangedHandler(GenderInfo);
        });

        var profileManager = ProfileManager.Instance;
		var profile = profileManager.Profile;

        // A value of -1 means no favourite is stored, and in that case the dropdown keeps its
        // current value.
        if (profile.FavouriteTeamIndex != -1) FavouriteClub.value = profile.FavouriteTeamIndex;

        ErrorPanel.SetActive(false);
    }

    public void FavouriteClubValueChangedHandler(Dropdown FavouriteClubTarget)
    {
    }

    public void GenderInfoValueChangedHandler(Dropdown GenderInfoTarget)
    {
    }

    public void SetFavouriteClubIndex(int FavouriteClubIndex)
    {
        FavouriteClub.value = FavouriteClubIndex;
    }

    public void SetGenderInfoIndex(int GenderInfoIndex)
    {
        GenderInfo.value = GenderInfoIndex;
    }

    public void ButtonBack_OnClick()
    {
        if (SelectBack != null) SelectBack();
    }

    public static bool emailIsValid(string email)
    {
        var r = new System.Text.RegularExpressions.Regex("\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*");
 
        if (r.IsMatch(email)) { 
            return r.Replace(email, string.Empty).Length == 0; 
        }
        return false;
    }

    public enum ValidationType {
        String,
        Age,
        Email,
        Team,
        Gender
    };

    /// <summary>
    /// Returns whether the field passes the rule for its type. img is tinted pale red on failure
    /// and white on success, so a corrected field loses its tint on the next check.
    /// </summary>
    public bool ValidateField(string field, ValidationType type, Image img) {
        var isValid = true;
        var invalidColor = new Color(1f, 0.5f, 0.5f);

        switch (type) {
            case ValidationType.String:
                if (field == string.Empty) isValid = false;
                break;
            case ValidationType.Age:
                // Any integer text up to 120 is accepted, and non-numeric text fails through
                // TryParse instead of throwing.
                if (field == string.Empty) isValid = false;
                else if (!int.TryParse(field, out int age) || age > 120) isValid = false;
                break;
            case ValidationType.Email:
                if (!emailIsValid(field)) isValid = false;
                break;
            case ValidationType.Team:
                // Team and gender fields are dropdown indexes passed as text and are checked only
                // against upper bounds: a team index must be below the TeamName count, and a
                // gender index must be below 3.
                if (System.Convert.ToInt32(field) >= (int)PlayerDatabase.TeamName.Count) isValid = false;
                break;
            case ValidationType.Gender:
                if (System.Convert.ToInt32(field) >= 3) isValid = false;
                break;
        }

        if (!isValid) {
            img.color = invalidColor;
        } else {
            img.color = Color.white;
        }

        return isValid;
    }

    public void ButtonConfirm_OnClick()
    {
        var error = false;

        // Validate fields
        var firstName = FirstName.text;
        var lastName = LastName.text;
        var emailAddress = EmailAddress.text;
        int age = 0;
        // The message carries the selected option labels, not their indexes.
        var favouriteClubText = FavouriteClub.options[FavouriteClub.value].text;
        var genderText = GenderInfo.options[GenderInfo.value].text;

        // Every field is checked without stopping at the first failure, so all invalid fields are
        // tinted in one pass.
        if (!ValidateField(firstName, ValidationType.String, FirstName.GetComponent<Image>())) {
            error = true;
        }
        if (!ValidateField(lastName, ValidationType.String, LastName.GetComponent<Image>())) {
            error = true;
        }
        if (!ValidateField(emailAddress, ValidationType.Email, EmailAddress.GetComponent<Image>())) {
            error = true;
        }

        if (ValidateField(Age.text, ValidationType.Age, Age.GetComponent<Image>())) {
            // This conversion runs only after ValidateField has accepted the text as an integer,
            // so it cannot fail here.
            age = System.Convert.ToInt32(Age.text);
        } else {
            error = true;
        }
        if (!ValidateField(FavouriteClub.value.ToString(), ValidationType.Team, FavouriteClub.GetComponent<Image>())) {
            error = true;
        }
        if (!ValidateField(GenderInfo.value.ToString(), ValidationType.Gender, GenderInfo.GetComponent<Image>())) {
            error = true;
        }

        var terms = Terms.isOn;
        var offers = Offers.isOn;

        // Send Register Message
        if (!error) {
            // The terms toggle is checked only once every field is valid, so its message never
            // hides field errors.
            if (!terms) {
                ErrorPanelText.text = "You must agree to the Terms and Conditions to Register Big Bash 2016.";
                ErrorPanel.SetActive(true);
            } else {
                SendRegisterMessage(firstName, lastName, emailAddress, favouriteClubText, genderText, age, offers);
            }
        } else {
            ErrorPanelText.text = "Please correct errors in the red fields of the form.";
            ErrorPanel.SetActive(true);
        }
    }

    private void SendRegisterMessage(string firstName, string lastName, string email, string club, string gender, int age, bool offers) {
        var profileManager = ProfileManager.Instance;
		var profile = profileManager.Profile;

		// The profile is marked registered and keeps the message as unsent before the send is
		// attempted. Register is raised afterwards without this method checking how the attempt
		// went.
		profile.Registered = true;
		var registerMessage = new RegisterMessage(){
			FirstName = firstName,
			LastName = lastName,
			Email = email,
			Club = club,
			Gender = gender,
			Age = age,
			Offers = offers
		};
		profile.UnsentRegisterMessage = registerMessage;
		profile.TrySendMessages();

        if (Register != null) Register();
    }

    public void ButtonErrorPanel_OnClick() {
        ErrorPanel.SetActive(false); 
    }

    public void Terms_OnValueChanged(bool enabled) {
        // Toggle changes only play a sound, and their values are read when Confirm is pressed.
        AudioEvents.ButtonRelease();
    }

    public void Offers_OnValueChanged(bool enabled) {
        AudioEvents.ButtonRelease();
    }

    public void TermsConditions_OnClick()
    {
        Application.OpenURL("http://www.league.example/competitions");
    }

    public void PrivacyPolicy_OnClick()
    {
        Application.OpenURL("http://www.league.example/privacy");
    }

    public void CollectionStatement_OnClick()
    {
        Application.OpenURL("http://www.league.example/collection-statement");
    }
}
