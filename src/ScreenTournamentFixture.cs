/*
 * Lists a tournament's matches as scrolling rows, either as the remaining fixture or as the
 * results so far, for the gender named in the profile's tournament data. Load builds four row
 * pools, a fixture pool and a results pool for each gender, and each pool holds one row per
 * scheduled match, parked under RowParent. Enable(Display) sets the titles and scroll positions.
 * RefreshRows then fills the current gender's two pools from the match database and the profile's
 * results, moves the rows in use into the scroll content and returns the rest to RowParent.
 * Finally one of four canvas groups fades in while the other three are hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTournamentFixture : Screen
{
	public enum Display
	{
		Fixture,
		Results
	}

	/// <summary>
	/// Row height in pixels, used both for the content height and for stacking the rows.
	/// </summary>
	private const float ItemHeight = 160f;

	public GameObject TournamentFixtureRowPrefab = null;
	public ScrollRect ScrollRectFixtureBBL = null;
	public ScrollRect ScrollRectFixtureWBBL = null;
	public ScrollRect ScrollRectResultsBBL = null;
	public ScrollRect ScrollRectResultsWBBL = null;
	public CanvasGroup FixtureBBLCanvasGroup = null;
	public CanvasGroup FixtureWBBLCanvasGroup = null;
	public CanvasGroup ResultsBBLCanvasGroup = null;
	public CanvasGroup ResultsWBBLCanvasGroup = null;
	public RectTransform FixtureContentBBL = null;
	public RectTransform FixtureContentWBBL = null;
	public RectTransform ResultsContentBBL = null;
	public RectTransform ResultsContentWBBL = null;
	public RectTransform RowParent = null;
	public Text Title = null;
	public Text Subtitle = null;
	public Image BBLLogo = null;
	public Image WBBLLogo = null;

	private Atlas atlasTeamLogos = null;
	/// <summary>
	/// Set by Enable(Display) and read by FadeUpTournamentFixture to pick which canvas group fades
	/// in.
	/// </summary>
	private ScreenTournamentFixture.Display display = ScreenTournamentFixture.Display.Fixture;
	/// <summary>
	/// These pools are sized to the schedule length in CreateRows; the refresh methods index into
	/// them by match and never resize them.
	/// </summary>
	private TournamentFixtureRow[] rowsFixtureBBL = null;
	private TournamentFixtureRow[] rowsFixtureWBBL = null;
	private TournamentFixtureRow[] rowsResultsBBL = null;
	private TournamentFixtureRow[] rowsResultsWBBL = null;

	protected override void Load()
	{
		base.Load();
		this.Title.color = new Color(1f, 1f, 1f, 0f);
		this.atlasTeamLogos = AtlasManager.Instance.Atlases["AtlasTeamLogos".ToHash(true)];
		// Rows are built once here; later changes to the profile reach them only through
		// RefreshRows.
		this.CreateRows();
	}

	private TournamentFixtureRow[] CreateRowsResults(Gender gender, RectTransform content, ScrollRect scrollRect, TournamentData tournamentData)
	{
		int playedCount;
		// When the tournament is not in progress, no matches count as played, so the results
		// content gets zero height.
		if (!tournamentData.InProgress)
		{
			playedCount = 0;
		}
		else
		{
			playedCount = tournamentData.CurrentMatch;
		}
		// Content height is 160 per played match, so 3 played gives 480. RefreshRowsResults sets
		// it again, clamped to the schedule length.
		content.sizeDelta = Vector2.up * playedCount * ItemHeight;
		TournamentDatabase tb = TournamentDatabase.Instance;
		TournamentDatabase.Match[] matchBase = tb.TournamentBase[(int)gender];
		// One row is made for every scheduled match, whatever has been played, so the pool never
		// needs to grow as the tournament advances.
		int rowCount = matchBase.Length;
		TournamentFixtureRow[] rows = new TournamentFixtureRow[rowCount];
		for (int i = 0; i < rowCount; i++)
		{
			GameObject rowObject = UnityEngine.Object.Instantiate<GameObject>(this.TournamentFixtureRowPrefab);
			TournamentFixtureRow row = rowObject.GetComponent<TournamentFixtureRow>();
			rows[i] = row;
			RectTransform rowTransform = row.transform as RectTransform;
			// Reset clears the row and parents it to RowParent before the prefab's local transform
			// values are copied, so those values apply relative to RowParent.
			row.Reset(this.RowParent);
			rowTransform.localScale = this.TournamentFixtureRowPrefab.transform.localScale;
			rowTransform.localRotation = this.TournamentFixtureRowPrefab.transform.localRotation;
			rowTransform.localPosition = this.TournamentFixtureRowPrefab.transform.localPosition;
			// Zeroing the x offsets pins the row's left and right edges to its anchors, so a
			// stretched row spans its parent's full width.
			rowTransform.offsetMin = new Vector2(0f, rowTransform.offsetMin.y);
			rowTransform.offsetMax = new Vector2(0f, rowTransform.offsetMax.y);
		}
		return rows;
	}

	private TournamentFixtureRow[] CreateRowsFixture(Gender gender, RectTransform content, ScrollRect scrollRect, TournamentData tournamentData)
	{
		TournamentDatabase tb = TournamentDatabase.Instance;
		TournamentDatabase.Match[] matchBase = tb.TournamentBase[(int)gender];
		int playedCount;
		if (!tournamentData.InProgress)
		{
			playedCount = 0;
		}
		else
		{
			playedCount = tournamentData.CurrentMatch;
		}
		// Remaining matches, clamped at zero. For example, 10 scheduled with 3 played gives 7, and
		// a content height of 1120.
		int unplayedCount = matchBase.Length - playedCount;
		if (unplayedCount < 0)
		{
			unplayedCount = 0;
		}
		content.sizeDelta = Vector2.up * unplayedCount * ItemHeight;
		int rowCount = matchBase.Length;
		TournamentFixtureRow[] rows = new TournamentFixtureRow[rowCount];
		for (int i = 0; i < rowCount; i++)
		{
			GameObject rowObject = UnityEngine.Object.Instantiate<GameObject>(this.TournamentFixtureRowPrefab);
			TournamentFixtureRow row = rowObject.GetComponent<TournamentFixtureRow>();
			rows[i] = row;
			RectTransform rowTransform = row.transform as RectTransform;
			row.Reset(this.RowParent);
			rowTransform.localScale = this.TournamentFixtureRowPrefab.transform.localScale;
			rowTransform.localRotation = this.TournamentFixtureRowPrefab.transform.localRotation;
			rowTransform.localPosition = this.TournamentFixtureRowPrefab.transform.localPosition;
			rowTransform.offsetMin = new Vector2(0f, rowTransform.offsetMin.y);
			rowTransform.offsetMax = new Vector2(0f, rowTransform.offsetMax.y);
		}
		return rows;
	}

	public void CreateRows()
	{
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		// Pools for both genders are built, although only the profile's current gender is
		// refreshed and shown.
		this.rowsResultsBBL = this.CreateRowsResults(Gender.Male, this.ResultsContentBBL, this.ScrollRectResultsBBL, tournamentData);
		this.rowsFixtureBBL = this.CreateRowsFixture(Gender.Male, this.FixtureContentBBL, this.ScrollRectFixtureBBL, tournamentData);
		this.rowsResultsWBBL = this.CreateRowsResults(Gender.Female, this.ResultsContentWBBL, this.ScrollRectResultsWBBL, tournamentData);
		this.rowsFixtureWBBL = this.CreateRowsFixture(Gender.Female, this.FixtureContentWBBL, this.ScrollRectFixtureWBBL, tournamentData);
	}

	private void RefreshRowsResults(Gender gender, RectTransform content, ScrollRect scrollRect, TournamentData tournamentData, TournamentFixtureRow[] rows)
	{
		int shownCount;
		TournamentDatabase tb = TournamentDatabase.Instance;
		TournamentDatabase.Match[] matchBase = tb.TournamentBase[(int)gender];
		// rowY walks down from 0 by ItemHeight per row, so rows sit at 0, -160, -320 and so on.
		float rowY = 0f;
		if (!tournamentData.InProgress)
		{
			shownCount = 0;
		}
		else
		{
			shownCount = tournamentData.CurrentMatch;
		}
		// There is one row per scheduled match, so no more results than that are shown.
		if (shownCount > matchBase.Length)
		{
			shownCount = matchBase.Length;
		}
		content.sizeDelta = Vector2.up * shownCount * ItemHeight;
		int rowIndex = 0;
		// Rows are filled in match order and stacked downwards ItemHeight apart from the top of
		// the scroll content.
		for (int i = 0; i < shownCount; i++)
		{
			// rowIndex equals i in this loop and carries on into the parking loop below, so every
			// pool row is visited exactly once.
			TournamentFixtureRow row = rows[rowIndex++];
			TournamentDatabase.Match tournamentMatch = TournamentDatabase.GetCurrentMatch(gender, i);
			// Results needs at least as many entries as the clamped shownCount, because entry i is
			// read for match i.
			TournamentMatchResult tournamentResult = tournamentData.Results[i];
			// Logos are set only when both team indices are non-negative; otherwise the row keeps
			// whatever sprites it already had.
			if (tournamentMatch.HomeTeamIndex >= 0 && tournamentMatch.AwayTeamIndex >= 0)
			{
				int index = tournamentMatch.HomeTeamIndex;
				row.LogoA.sprite = this.atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[index]);
				index = tournamentMatch.AwayTeamIndex;
				row.LogoB.sprite = this.atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[index]);
			}
			// The winner's name goes into the info text with the margin.
			int winnerIndex = tournamentResult.HomeTeamWon ? tournamentMatch.HomeTeamIndex : tournamentMatch.AwayTeamIndex;
			row.InfoText.text = PlayerDatabase.TeamNamesNoLoc[winnerIndex].ToUpper() + " " + tournamentResult.WonBy;
			row.TextV.text = "V";
			RectTransform rowTransform = row.transform as RectTransform;
			// Passing false to SetParent keeps local values, so the prefab scale and the computed
			// y are applied in the scroll content's space.
			rowTransform.SetParent(scrollRect.content, false);
			rowTransform.localScale = this.TournamentFixtureRowPrefab.transform.localScale;
			rowTransform.localPosition = new Vector3(0f, rowY, 0f);
			rowY -= ItemHeight;
		}
		// Rows for matches not yet played go back to RowParent, cleared, so they do not appear in
		// the results list.
		for (int i = shownCount; i < matchBase.Length; i++)
		{
			TournamentFixtureRow row = rows[rowIndex++];
			row.Reset(this.RowParent);
		}
	}

	private void RefreshRowsFixture(Gender gender, RectTransform content, ScrollRect scrollRect, TournamentData tournamentData, TournamentFixtureRow[] rows)
	{
		int playedCount;
		int shownCount;
		TournamentDatabase tb = TournamentDatabase.Instance;
		TournamentDatabase.Match[] matchBase = tb.TournamentBase[(int)gender];
		// Used below as the base for labelling matches that GetCurrentMatch returns null for.
		int maxMatches = TournamentDatabase.GetMaxMatches(gender);
		float rowY = 0f;
		if (!tournamentData.InProgress)
		{
			playedCount = 0;
		}
		else
		{
			playedCount = tournamentData.CurrentMatch;
		}
		shownCount = matchBase.Length - playedCount;
		// Clamped at zero, as in CreateRowsFixture, in case the current match is past the end of
		// the schedule.
		if (shownCount < 0)
		{
			shownCount = 0;
		}
		content.sizeDelta = Vector2.up * shownCount * ItemHeight;
		// Row i shows match playedCount + i, so with 3 played the top row is match 3, the first
		// unplayed one.
		for (int i = 0; i < shownCount; i++)
		{
			TournamentFixtureRow row = rows[i];
			int matchIndex = i + playedCount;
			TournamentDatabase.Match tournamentMatch = TournamentDatabase.GetCurrentMatch(gender, matchIndex);
			if (tournamentMatch != null)
			{
				if (tournamentMatch.HomeTeamIndex >= 0 && tournamentMatch.AwayTeamIndex >= 0)
				{
					int index = tournamentMatch.HomeTeamIndex;
					row.LogoA.sprite = this.atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[index]);
					index = tournamentMatch.AwayTeamIndex;
					row.LogoB.sprite = this.atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[index]);
					row.LogoA.enabled = true;
					row.LogoB.enabled = true;
				}
				else
				{
					row.LogoA.enabled = false;
					row.LogoB.enabled = false;
				}
				row.TextV.text = "V";
				// A venue of exactly "TBD" is replaced by the match's Name on the second line; any
				// other venue is shown in capitals under the date.
				if (tournamentMatch.Venue != "TBD")
				{
					row.InfoText.text = tournamentMatch.Date + "\n" + tournamentMatch.Venue.ToUpper();
				}
				else
				{
					row.InfoText.text = tournamentMatch.Date + "\n" + tournamentMatch.Name;
				}
			}
			else
			{
				// The offset from maxMatches picks the label: 0 is semi final 1, 1 is semi final 2
				// and 2 is the final, each with the schedule's date. For example, with maxMatches
				// 30, match 31 is semi final 2. Any other offset leaves the row's text and logos
				// as they were.
				switch (matchIndex - maxMatches)
				{
				case 0:
					row.LogoA.enabled = false;
					row.LogoB.enabled = false;
					row.TextV.text = ((gender != Gender.Male) ? "WBBL Semi Final 1" : "BBL Semi Final 1");
					row.InfoText.text = matchBase[matchIndex].Date;
					break;
				case 1:
					row.LogoA.enabled = false;
					row.LogoB.enabled = false;
					row.TextV.text = ((gender != Gender.Male) ? "WBBL Semi Final 2" : "BBL Semi Final 2");
					row.InfoText.text = matchBase[matchIndex].Date;
					break;
				case 2:
					row.LogoA.enabled = false;
					row.LogoB.enabled = false;
					row.TextV.text = ((gender != Gender.Male) ? "WBBL Final" : "BBL Final");
					row.InfoText.text = matchBase[matchIndex].Date;
					break;
				}
			}
			RectTransform rowTransform = row.transform as RectTransform;
			rowTransform.SetParent(scrollRect.content, false);
			rowTransform.localScale = this.TournamentFixtureRowPrefab.transform.localScale;
			rowTransform.localPosition = new Vector3(0f, rowY, 0f);
			rowY -= ItemHeight;
		}
		for (int i = shownCount; i < matchBase.Length; i++)
		{
			// shownCount is used as a running index here, so it walks the same indices as i and
			// parks every unused row.
			TournamentFixtureRow row = rows[shownCount++];
			row.Reset(this.RowParent);
		}
	}

	private void RefreshRows()
	{
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		// Only the current gender's pools are refreshed; the other gender's rows keep their state
		// under canvas groups that FadeUpTournamentFixture hides.
		if (tournamentData.Gender == Gender.Male)
		{
			this.RefreshRowsResults(Gender.Male, this.ResultsContentBBL, this.ScrollRectResultsBBL, tournamentData, this.rowsResultsBBL);
			this.RefreshRowsFixture(Gender.Male, this.FixtureContentBBL, this.ScrollRectFixtureBBL, tournamentData, this.rowsFixtureBBL);
		}
		else
		{
			this.RefreshRowsResults(Gender.Female, this.ResultsContentWBBL, this.ScrollRectResultsWBBL, tournamentData, this.rowsResultsWBBL);
			this.RefreshRowsFixture(Gender.Female, this.FixtureContentWBBL, this.ScrollRectFixtureWBBL, tournamentData, this.rowsFixtureWBBL);
		}
	}

	public void Enable(Display display)
	{
		base.Enable();
		this.display = display;
		// Fixture lists open at the top, where the next match is. Results lists open at the
		// bottom, where the latest result sits, because results are stacked in match order.
		this.ScrollRectFixtureBBL.verticalNormalizedPosition = 1f;
		this.ScrollRectFixtureWBBL.verticalNormalizedPosition = 1f;
		this.ScrollRectResultsBBL.verticalNormalizedPosition = 0f;
		this.ScrollRectResultsWBBL.verticalNormalizedPosition = 0f;
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		Gender gender = tournamentData.Gender;
		if (gender == Gender.Male)
		{
			// The two logos are switched by alpha alone.
			this.BBLLogo.color = new Color(1f, 1f, 1f, 1f);
			this.WBBLLogo.color = new Color(1f, 1f, 1f, 0f);
		}
		else
		{
			this.WBBLLogo.color = new Color(1f, 1f, 1f, 1f);
			this.BBLLogo.color = new Color(1f, 1f, 1f, 0f);
		}
		SceneStructure scene = SceneManager.Instance.CurrentScene as SceneStructure;
		scene.ScreenNavBar.ShowBackButton();
		scene.ScreenNavBar.ShowHomeButton();
		if (display == ScreenTournamentFixture.Display.Fixture)
		{
			scene.ScreenNavBar.Title.text = ((gender != Gender.Male) ? "WBBL FIXTURE" : "BBL FIXTURE");
			this.Title.text = "FIXTURE";
			this.Subtitle.text = string.Empty;
		}
		else
		{
			scene.ScreenNavBar.Title.text = ((gender != Gender.Male) ? "WBBL RESULTS" : "BBL RESULTS");
			this.Title.text = "RESULTS";
			this.Subtitle.text = string.Empty;
		}
		// Rows are refreshed before the fade starts, so the group fades in with its rows already
		// placed.
		this.RefreshRows();
		this.FadeUpTournamentFixture(null);
	}

	public override void Disable()
	{
		base.Disable();
		this.ResetScreen();
	}

	private void ResetScreen()
	{
		this.ResetTournamentFixture(true);
	}

	private void FadeUpTournamentFixture(Action completeCallback = null)
	{
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		Gender gender = tournamentData.Gender;
		// The group to show is picked from gender and display. The other three are hidden at once,
		// made non-interactive and stop blocking raycasts, so only one list can take input.
		CanvasGroup fixtureEnableGroup;
		if (gender == Gender.Male)
		{
			if (this.display == ScreenTournamentFixture.Display.Fixture)
			{
				fixtureEnableGroup = this.FixtureBBLCanvasGroup;
				this.FixtureWBBLCanvasGroup.alpha = 0f;
				this.FixtureWBBLCanvasGroup.interactable = false;
				this.FixtureWBBLCanvasGroup.blocksRaycasts = false;
				this.ResultsBBLCanvasGroup.alpha = 0f;
				this.ResultsBBLCanvasGroup.interactable = false;
				this.ResultsBBLCanvasGroup.blocksRaycasts = false;
				this.ResultsWBBLCanvasGroup.alpha = 0f;
				this.ResultsWBBLCanvasGroup.interactable = false;
				this.ResultsWBBLCanvasGroup.blocksRaycasts = false;
			}
			else
			{
				fixtureEnableGroup = this.ResultsBBLCanvasGroup;
				this.ResultsWBBLCanvasGroup.alpha = 0f;
				this.ResultsWBBLCanvasGroup.interactable = false;
				this.ResultsWBBLCanvasGroup.blocksRaycasts = false;
				this.FixtureBBLCanvasGroup.alpha = 0f;
				this.FixtureBBLCanvasGroup.interactable = false;
				this.FixtureBBLCanvasGroup.blocksRaycasts = false;
				this.FixtureWBBLCanvasGroup.alpha = 0f;
				this.FixtureWBBLCanvasGroup.interactable = false;
				this.FixtureWBBLCanvasGroup.blocksRaycasts = false;
			}
		}
		else if (this.display == ScreenTournamentFixture.Display.Fixture)
		{
			fixtureEnableGroup = this.FixtureWBBLCanvasGroup;
			this.FixtureBBLCanvasGroup.alpha = 0f;
			this.FixtureBBLCanvasGroup.interactable = false;
			this.FixtureBBLCanvasGroup.blocksRaycasts = false;
			this.ResultsBBLCanvasGroup.alpha = 0f;
			this.ResultsBBLCanvasGroup.interactable = false;
			this.ResultsBBLCanvasGroup.blocksRaycasts = false;
			this.ResultsWBBLCanvasGroup.alpha = 0f;
			this.ResultsWBBLCanvasGroup.interactable = false;
			this.ResultsWBBLCanvasGroup.blocksRaycasts = false;
		}
		else
		{
			fixtureEnableGroup = this.ResultsWBBLCanvasGroup;
			this.ResultsBBLCanvasGroup.alpha = 0f;
			this.ResultsBBLCanvasGroup.interactable = false;
			this.ResultsBBLCanvasGroup.blocksRaycasts = false;
			this.FixtureBBLCanvasGroup.alpha = 0f;
			this.FixtureBBLCanvasGroup.interactable = false;
			this.FixtureBBLCanvasGroup.blocksRaycasts = false;
			this.FixtureWBBLCanvasGroup.alpha = 0f;
			this.FixtureWBBLCanvasGroup.interactable = false;
			this.FixtureWBBLCanvasGroup.blocksRaycasts = false;
		}
		// Fades the chosen group's alpha from 0 to 1 over 0.25 with smoothing. The group becomes
		// interactive and blocks raycasts only when the transition completes, and then the
		// optional callback runs.
		TransitionManager.StartTransition(delegate(object alpha)
		{
			fixtureEnableGroup.alpha = (float)alpha;
		}, new object[]
		{
			0f,
			1f
		}, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
		{
			fixtureEnableGroup.interactable = true;
			fixtureEnableGroup.blocksRaycasts = true;
			if (completeCallback != null)
			{
				completeCallback();
			}
		});
	}

	private void ResetTournamentFixture(bool instant = false)
	{
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		CanvasGroup fixtureEnableGroup;
		if (tournamentData.Gender == Gender.Male)
		{
			fixtureEnableGroup = this.FixtureBBLCanvasGroup;
		}
		else
		{
			fixtureEnableGroup = this.FixtureWBBLCanvasGroup;
		}
		// Only the fixture group of the current gender is hidden here; the results groups keep
		// their state until the next FadeUpTournamentFixture hides or shows them.
		fixtureEnableGroup.alpha = 0f;
		fixtureEnableGroup.interactable = false;
		fixtureEnableGroup.blocksRaycasts = false;
	}
}
