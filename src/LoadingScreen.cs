/*
 * Controls the loading overlay, which can also show a panel advertising the favourite team's next
 * fixture. Show resets the screen, chooses between normal and ticket mode, and fills in the
 * fixture panel. When loading ends, LoadComplete either marks the screen finished or, in ticket
 * mode, swaps the icon group for a continue button with a pulsing colour. The caller polls CanHide
 * before calling Hide, and in ticket mode it stays false until continue is pressed. Show needs the
 * league logo atlas already loaded in AtlasManager and a current profile in ProfileManager.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public enum Type
	{
		Normal,
		BuyTickets
	}

	public CanvasGroup ThisCanvasGroup;
	public CanvasGroup NextMatchCanvasGroup;
	public CanvasGroup ContinueCanvasGroup;
	public CanvasGroup IconCanvasGroup;
	public CanvasGroup NextMatchDoubleHeaderCanvasGroup;
	public CanvasGroup NextMatchSingleHeaderCanvasGroup;
	public CanvasGroup NextMatchFinalCanvasGroup;
	public CanvasGroup NextMatchBuyTicketsCanvasGroup;
	public CanvasGroup NextMatchFreeEntryCanvasGroup;
	public Image NextMatchLeagueIcon;
	public Image ContinueButton;
	public Text MatchTitle;
	public Text[] NextMatchDate;
	public Text NextMatchLocation;
	public Text NextMatchFinal;

	/// <summary>
	/// This is true only after LoadComplete in normal mode, or after the continue button is pressed
	/// in ticket mode.
	/// </summary>
	public bool CanHide { get { return done; } }

	private bool done;
	private Type type;
	/// <summary>
	/// Holds the fixture found by the last ticket-mode Show; the buy tickets button reads its link.
	/// </summary>
	private TournamentDatabase.Match match;
	private Coroutine buttonColorTransition;

	private static readonly Color IXVITOYellow = new Color(230f / 255f, 240f / 255f, 30f / 255f);
	private static readonly Color PlayButtonColor = new Color(19f / 255f, 133f / 255f, 4f / 255f);
	private static readonly Color PlayButtonHighlightColor = new Color(34f / 255f, 169f / 255f, 16f / 255f);

	public void Show(Type type)
	{
		this.type = type;

		// Cleared on every Show so that a previous load's completion cannot let the caller hide
		// the screen early.
		done = false;

		ScreenManager.Instance.ScreenBackground.Enable();

		EnableGroup(ThisCanvasGroup);
		EnableGroup(IconCanvasGroup);
		DisableGroup(ContinueCanvasGroup);

		AtlasManager atlasManager = AtlasManager.Instance;
		// Read with the indexer by name hash, so the atlas must already be loaded under exactly
		// this name.
		Atlas atlasLeagueLogos = atlasManager.Atlases["AtlasLeagueLogos".ToHash()];

		ProfileManager profilemanager = ProfileManager.Instance;
		Profile profile = profilemanager.Profile;
		MatchData matchData = profile.GetCurrentMatchData();

		// Ticket mode also needs match data, because the fixture search takes its gender from the
		// first team.
		if (type == Type.BuyTickets && matchData != null)
		{
			DateTime now = System.DateTime.Now;
			bool doubleHeader;
			// The search also reports doubleHeader, which chooses between the double and single
			// header panels below.
			match = TournamentDatabase.Instance.GetNextMatch(now, profile.FavouriteTeamIndex, matchData.Teams[0].Gender, out doubleHeader);

			if (match != null)
			{
				EnableGroup(NextMatchCanvasGroup);

				// A negative home index marks a fixture without listed teams, so the fixture's own
				// name is shown instead.
				if (match.HomeTeamIndex >= 0)
					MatchTitle.text = PlayerDatabase.TeamNamesNoLocCaps[match.HomeTeamIndex] + " v " + PlayerDatabase.TeamNamesNoLocCaps[match.AwayTeamIndex];
				else
					MatchTitle.text = match.Name.ToUpper();

				string venue = match.Venue.ToUpper();

				if (venue == "TBD")
					venue = string.Empty;

				NextMatchLocation.text = venue;

				// Every date label gets the same text: the time, a space, then the date, all in
				// capitals.
				for (int i = 0; i < NextMatchDate.Length; i++)
				{
					NextMatchDate[i].text = match.Time.ToUpper() + " " + match.Date.ToUpper();
				}

				// Double headers always offer tickets. Single games show free entry for female
				// fixtures and buy tickets otherwise.
				if (doubleHeader)
				{
					DisableGroup(NextMatchSingleHeaderCanvasGroup);
					EnableGroup(NextMatchDoubleHeaderCanvasGroup);
					DisableGroup(NextMatchFreeEntryCanvasGroup);
					EnableGroup(NextMatchBuyTicketsCanvasGroup);
				}
				else
				{
					// A single game shows its league's logo and the single-header panel.
					NextMatchLeagueIcon.sprite = atlasLeagueLogos.GetSprite(PlayerDatabase.LeagueLogoHashes[(int)match.Gender]);
					DisableGroup(NextMatchDoubleHeaderCanvasGroup);
					EnableGroup(NextMatchSingleHeaderCanvasGroup);

					if (match.Gender == Gender.Female)
					{
						DisableGroup(NextMatchBuyTicketsCanvasGroup);
						EnableGroup(NextMatchFreeEntryCanvasGroup);
					}
					else
					{
						DisableGroup(NextMatchFreeEntryCanvasGroup);
						EnableGroup(NextMatchBuyTicketsCanvasGroup);
					}
				}
			}
			else
			{
				//there is no next match recorded so just show normal loading screen
				// LoadComplete relies on this reset: a BuyTickets request with no fixture
				// behaves like Normal.
				this.type = Type.Normal;
				DisableGroup(NextMatchCanvasGroup);
			}
		}
		else
		{
			DisableGroup(NextMatchCanvasGroup);
		}
	}

	public void Hide()
	{
		DisableGroup(ThisCanvasGroup);

		// Stops the endlessly repeating pulse so it does not keep running on a hidden button.
		if (buttonColorTransition != null)
		{
			TransitionManager.StopTransition(buttonColorTransition);
			buttonColorTransition = null;
		}
	}

	public void LoadComplete()
	{
		if (type == Type.BuyTickets)
		{
			//transition to loading complete state

			if (buttonColorTransition != null)
			{
				TransitionManager.StopTransition(buttonColorTransition);
				buttonColorTransition = null;
			}

			// Input flags change only in the completion callbacks. The icon group keeps taking
			// input until its fade ends, and the continue group becomes clickable only once fully
			// shown.
			TransitionManager.StartTransition((t) =>
			{
				IconCanvasGroup.alpha = (float)t;
			}, new object[] { 1.0f, 0.0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0.0f, () =>
			{
				IconCanvasGroup.interactable = false;
				IconCanvasGroup.blocksRaycasts = false;
			});

			TransitionManager.StartTransition((t) =>
			{
				ContinueCanvasGroup.alpha = (float)t;
			}, new object[] { 0.0f, 1.0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0.25f, () =>
			{
				ContinueCanvasGroup.interactable = true;
				ContinueCanvasGroup.blocksRaycasts = true;
			});

			// Pulses green to highlight and back every 2s; a play count of 0 repeats until Hide
			// stops it.
			buttonColorTransition = TransitionManager.StartTransition((color) =>
			{
				ContinueButton.color = (Color)color;

			}, new object[] { PlayButtonColor, PlayButtonHighlightColor, PlayButtonColor }, 2.0f, TransitionManager.TransitionSmoothWrap, 0, 0.25f, null);
		}
		else
		{
			//transition off
			done = true;
		}
	}

	public void ButtonSelectBuyTickets_OnClick()
	{
		// Only a non-empty link is opened, and it is handed to the platform's URL handler.
		if (match.BuyTicketsURL != string.Empty)
			Application.OpenURL(match.BuyTicketsURL);
	}

	public void ButtonSelectContinue_OnClick()
	{
		// Finishes ticket mode, so the caller's next CanHide check succeeds.
		done = true;
	}

	/// <summary>
	/// Alpha, interactable and raycast blocking are set together so that a hidden group can be
	/// neither seen nor clicked.
	/// </summary>
	protected void EnableGroup(CanvasGroup buttonGroup)
	{
		buttonGroup.interactable = true;
		buttonGroup.blocksRaycasts = true;
		buttonGroup.alpha = 1f;
	}

	protected void DisableGroup(CanvasGroup buttonGroup)
	{
		buttonGroup.interactable = false;
		buttonGroup.blocksRaycasts = false;
		buttonGroup.alpha = 0f;
	}
}
