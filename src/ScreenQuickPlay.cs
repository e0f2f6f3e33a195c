/*
 * Drives a quick-play match setup screen as a chain of states: league, player team, AI team, bat
 * or bowl first, overs, then a start-match panel. Each state's enter handler sets the title and
 * fades its panel up. Clicking a choice runs a coroutine that animates the chosen item into a
 * summary slot, stores the choice in a private field and moves the state machine on. The back
 * button walks one state backwards, fading out the summary set by the step being undone. The
 * allowBack flag is cleared when any fade or selection animation starts and set again only when a
 * panel finishes fading up, so back and exit are ignored mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Load, Enable, Disable and OnDestroy extend the Screen base hooks; Load builds the states and
/// pages that Enable and the click handlers rely on.
/// </summary>
public class ScreenQuickPlay : Screen
{
    #region Fields

    /// <summary>
    /// Instantiated once per entry in PlayerDatabase.TeamLogoHashes by CreateTeamLogoPages, and the
    /// instance must carry a PageTeamLogo component.
    /// </summary>
    public GameObject PageTeamLogoPrefab = null;
    
    /// <summary>
    /// Instantiated once per entry in PlayerDatabase.Overs by CreateOversPages, and the instance
    /// must carry a PageOvers component.
    /// </summary>
    public GameObject PageOversPrefab = null;

    public GameObject PageStadiumPrefab = null;

    /// <summary>
    /// Title and Description are made fully transparent in Load and are then faded together with
    /// whichever panel is active.
    /// </summary>
    public Text Title = null;

    public Text Description = null;

    /// <summary>
    /// Summary slots for the two sides: index 0 is the human player's team and index 1 the AI team,
    /// matching the Teams indexes written in StartMatch_Click.
    /// </summary>
    public TeamInfo[] TeamInfo = null;

    /// <summary>
    /// Shows the chosen overs as text, for example "20 OVERS" for an Overs entry of 20; it is
    /// hidden by fading its alpha rather than by clearing the text.
    /// </summary>
    public Text Overs = null;

    public Text Stadium = null;

    public Image OversFlash = null;
    
    public Text Versus = null;

    public Text MatchInfoBarVersus = null;

    public Text MatchInfoBarAI = null;

    public GameObject MatchInfoBarTeamAI = null;

    public GameObject MatchInfoBarPlayerBatBowl = null;

    public Text StartMatch = null;

    public HorizontalScroll HorizontalScrollTeams = null;
    
    public HorizontalScroll HorizontalScrollOvers = null;   

    public HorizontalScroll HorizontalScrollStadiums = null;

    /// <summary>
    /// Each choice panel is hidden with alpha 0 and with interactable and blocksRaycasts off; the
    /// fade-up methods turn input on only after the fade completes.
    /// </summary>
    public CanvasGroup ChooseLeagueCanvasGroup = null;

    public CanvasGroup ChooseTeamCanvasGroup = null;

    public CanvasGroup ChooseBatBowlCanvasGroup = null;

    public CanvasGroup ChooseOversCanvasGroup = null;

    public CanvasGroup ChooseStadiumCanvasGroup = null;

    public CanvasGroup StartMatchCanvasGroup = null;

    /// <summary>
    /// Bat and Bowl are lifted out of their panel, flown to the summary slots and hidden during the
    /// selection animation, then put back and re-shown once the panel has faded down.
    /// </summary>
    public Button Bat = null;

    public Button Bowl = null;

    /// <summary>
    /// Chosen team pages indexed like TeamInfo; slot 0 is cleared when the player-team state is
    /// re-entered, and both slots are read in StartMatch_Click.
    /// </summary>
    private PageTeamLogo[] selectedTeamLogo = null;

    /// <summary>
    /// Cleared on entering the overs state and set by SelectOversCoroutine, so it holds a page
    /// whenever the start-match panel is showing.
    /// </summary>
    private PageOvers selectedOvers = null;

    private PageStadium selectedStadium = null;

    /// <summary>
    /// Drives the step order; each State is built with only an enter callback, so all per-state
    /// work happens on entry.
    /// </summary>
    private StateMachine stateMachine = null;

    private State stateChooseLeague = null;

    private State stateChoosePlayerTeam = null;

    private State stateChooseAITeam = null;

    private State stateChooseBatBowl = null;

    private State stateChooseOvers = null;

    private State stateStartMatch = null;

    /// <summary>
    /// True when the player bats first; decides which summary shows the bat and which team index
    /// bats first in the match data.
    /// </summary>
    private bool playerSelectedBat = false;

    /// <summary>
    /// True for the BBL button, which StartMatch_Click maps to Gender.Male; false, from WBBL, maps
    /// to Gender.Female.
    /// </summary>
    private bool playerSelectedBBL = false;

    /// <summary>
    /// Gate for the back and exit buttons; it is set true only in fade-up completion callbacks and
    /// set false at the start of every fade and selection coroutine.
    /// </summary>
    private bool allowBack = false;

    /// <summary>
    /// Raised by ExitButton_OnClick, and by the back button from the league state, only while
    /// allowBack is true.
    /// </summary>
    public event System.Action SelectExit = null;

    /// <summary>
    /// Resolved once in Load and used to turn each team page's logo hash into a sprite.
    /// </summary>
    private Atlas atlasTeamLogos = null;

    #endregion

    #region Methods

    /// <summary>
    /// Builds the six states and the state machine, resolves the logo atlas, then creates the team
    /// and overs pages. The atlas is fetched before CreateTeamLogoPages because that method reads
    /// sprites from it. The team highlight handler is subscribed so Description follows the team
    /// scroll, and page positions are reset after all pages are added.
    /// </summary>
    protected override void Load()
    {
        base.Load();
        
        // One slot per TeamInfo entry: the player at 0 and the AI at 1.
        selectedTeamLogo = new PageTeamLogo[2];

        Title.color = new Color(1f, 1f, 1f, 0f);
        Description.color = new Color(1f, 1f, 1f, 0f);

        stateChooseLeague = new State(StateChooseLeague_Enter, null, null);
        stateChoosePlayerTeam = new State(StateChoosePlayerTeam_Enter, null, null);
        stateChooseAITeam = new State(StateChooseAITeam_Enter, null, null);
        stateChooseBatBowl = new State(StateChooseBatBowl_Enter, null, null);
        stateChooseOvers = new State(StateChooseOvers_Enter, null, null);
        stateStartMatch = new State(StateStartMatch_Enter, null, null);
        stateMachine = new StateMachine();

        // The atlas key is the hash of its name as computed by StringExtensions.ToHash.
        atlasTeamLogos = AtlasManager.Instance.Atlases[StringExtensions.ToHash("AtlasTeamLogos", true)];

        CreateTeamLogoPages();
        HorizontalScrollTeams.OnHighlightPage += new System.Action<ScrollPage>(HorizontalScrollTeams_OnHighlightPage);
        HorizontalScrollTeams.ResetPagePositions();

        CreateOversPages();
        HorizontalScrollOvers.ResetPagePositions();
    }

    /// <summary>
    /// Every time the screen is enabled, the flow restarts at league selection.
    /// </summary>
    public override void Enable()
    {
        base.Enable();

        stateMachine.ChangeState(stateChooseLeague);
    }

    /// <summary>
    /// Resets every panel with zero-length transitions, so the next Enable starts from a blank
    /// screen.
    /// </summary>
    public override void Disable()
    {
        base.Disable();

        ResetScreen();
    }

    /// <summary>
    /// Hides the league panel at once; the instant flag changes nothing here because nothing is
    /// animated.
    /// </summary>
    private void ResetChooseLeague(bool instant = false)
    {
        ChooseLeagueCanvasGroup.alpha = 0f;
        ChooseLeagueCanvasGroup.interactable = false;
        ChooseLeagueCanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Hides the team chooser and fades the player's summary logo and name from alpha 1 to 0 over
    /// 0.25 s, or at once when instant is true. It is used when backing out of the AI choice and on
    /// Disable.
    /// </summary>
    private void ResetChoosePlayerTeam(bool instant = false)
    {
        ChooseTeamCanvasGroup.alpha = 0f;
        ChooseTeamCanvasGroup.interactable = false;
        ChooseTeamCanvasGroup.blocksRaycasts = false;
        HorizontalScrollTeams.ResetPagePositions();

        TeamInfo playerTeamInfo = TeamInfo[0];
        
        // The name color is captured once so only its alpha changes during the fade, and the team
        // color set at selection is kept.
        Color teamNameColor = playerTeamInfo.Name.color;

        float duration = instant ? 0f : 0.25f;
        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            playerTeamInfo.Logo.color = new Color(1f, 1f, 1f, a);
            
            teamNameColor.a = a;
            playerTeamInfo.Name.color = teamNameColor;
        }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
    }

    /// <summary>
    /// Same as ResetChoosePlayerTeam but for the AI summary in TeamInfo[1]; it is used when backing
    /// out of the bat-or-bowl step.
    /// </summary>
    private void ResetChooseAITeam(bool instant = false)
    {
        ChooseTeamCanvasGroup.alpha = 0f;
        ChooseTeamCanvasGroup.interactable = false;
        ChooseTeamCanvasGroup.blocksRaycasts = false;
        HorizontalScrollTeams.ResetPagePositions();

        TeamInfo aiTeamInfo = TeamInfo[1];

        Color teamNameColor = aiTeamInfo.Name.color;

        float duration = instant ? 0f : 0.25f;
        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            aiTeamInfo.Logo.color = new Color(1f, 1f, 1f, a);
            
            teamNameColor.a = a;
            aiTeamInfo.Name.color = teamNameColor;
        }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
    }

    /// <summary>
    /// Fades out the bat and bowl indicators shown in the two summaries, and playerSelectedBat
    /// picks which pair was lit. For example, true fades the player's bat group and the AI's bowl
    /// group from 1 to 0.
    /// </summary>
    private void ResetChooseBatBowl(bool instant = false)
    {
        ChooseBatBowlCanvasGroup.alpha = 0f;
        ChooseBatBowlCanvasGroup.interactable = false;
        ChooseBatBowlCanvasGroup.blocksRaycasts = false;
        
        TeamInfo playerTeamInfo = TeamInfo[0];
        TeamInfo aiTeamInfo = TeamInfo[1];

        float duration = instant ? 0f : 0.25f;

        if (playerSelectedBat == true)
        {
            TransitionManager.StartTransition((alpha) =>
            {
                playerTeamInfo.BatCanvasGroup.alpha = (float)alpha;
            }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);

            TransitionManager.StartTransition((alpha) =>
            {
                aiTeamInfo.BowlCanvasGroup.alpha = (float)alpha;
            }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
        }
        else
        {
            TransitionManager.StartTransition((alpha) =>
            {
                playerTeamInfo.BowlCanvasGroup.alpha = (float)alpha;
            }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);

            TransitionManager.StartTransition((alpha) =>
            {
                aiTeamInfo.BatCanvasGroup.alpha = (float)alpha;
            }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
        }
    }

    /// <summary>
    /// Hides the overs panel and fades the chosen overs text to transparent; the back button uses
    /// it when leaving the start-match state.
    /// </summary>
    private void ResetChooseOvers(bool instant = false)
    {
        ChooseOversCanvasGroup.alpha = 0f;
        ChooseOversCanvasGroup.interactable = false;
        ChooseOversCanvasGroup.blocksRaycasts = false;
        HorizontalScrollOvers.ResetPagePositions();

        Color oversColor = Overs.color;

        float duration = instant ? 0f : 0.25f;
        TransitionManager.StartTransition((alpha) =>
        {
            oversColor.a = (float)alpha;
            Overs.color = oversColor;
        }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
    }

    /// <summary>
    /// Hides the stadium panel and fades the stadium text, keeping its color and changing only
    /// alpha.
    /// </summary>
    private void ResetChooseStadium(bool instant = false)
    {
        ChooseStadiumCanvasGroup.alpha = 0f;
        ChooseStadiumCanvasGroup.interactable = false;
        ChooseStadiumCanvasGroup.blocksRaycasts = false;
        HorizontalScrollStadiums.ResetPagePositions();

        Color stadiumColor = Stadium.color;

        float duration = instant ? 0f : 0.25f;
        TransitionManager.StartTransition((alpha) =>
        {
            stadiumColor.a = (float)alpha;
            Stadium.color = stadiumColor;
        }, new object[] { 1f, 0f }, duration, TransitionManager.TransitionSmooth, 1, 0f, null);
    }

    private void ResetStartMatch()
    {
        StartMatchCanvasGroup.alpha = 0f;
        StartMatchCanvasGroup.interactable = false;
        StartMatchCanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Runs every reset with instant set, so all summaries vanish at once; ResetStartMatch has no
    /// animation to skip.
    /// </summary>
    private void ResetScreen()
    {
        ResetChooseLeague(true);
        ResetChoosePlayerTeam(true);
        ResetChooseAITeam(true);
        ResetChooseBatBowl(true);
        ResetChooseOvers(true);
        ResetChooseStadium(true);
        ResetStartMatch();
    }

    /// <summary>
    /// Unsubscribes the scroll highlight handlers before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        HorizontalScrollStadiums.OnHighlightPage -= new System.Action<ScrollPage>(HorizontalScrollStadiums_OnHighlightPage);
        HorizontalScrollTeams.OnHighlightPage -= new System.Action<ScrollPage>(HorizontalScrollTeams_OnHighlightPage);

        base.OnDestroy();
    }

    /// <summary>
    /// If the player had already picked a team, that page was hidden when the AI state was entered.
    /// Here it is re-shown and the choice cleared, so the full list is offered again.
    /// </summary>
    private void StateChoosePlayerTeam_Enter(StateMachine stateMachine)
    {
        PageTeamLogo lastSelectedTeamLogo = selectedTeamLogo[0];
        if (lastSelectedTeamLogo)
        {
            lastSelectedTeamLogo.gameObject.SetActive(true);
            HorizontalScrollTeams.ResetPagePositions();
            selectedTeamLogo[0] = null;
        }

        Title.text = "PLAYER TEAM";
        
        // Called directly to fill Description for the page already highlighted, without waiting
        // for the player to scroll.
        HorizontalScrollTeams_OnHighlightPage(HorizontalScrollTeams.HighlightedPage);

        FadeUpChooseTeam();
    }

    private void StateChooseLeague_Enter(StateMachine stateMachine)
    {
        Title.text = "LEAGUE";

        FadeUpChooseLeague();
    }

    /// <summary>
    /// Hides the player's chosen page so the AI cannot get the same team, then re-lays out the
    /// pages. Requires selectedTeamLogo[0], which SelectTeamCoroutine sets before moving here;
    /// backing up from the bat-or-bowl step leaves it set.
    /// </summary>
    private void StateChooseAITeam_Enter(StateMachine stateMachine)
    {
        PageTeamLogo playerSelectedTeamLogo = selectedTeamLogo[0];
        playerSelectedTeamLogo.gameObject.SetActive(false);
        HorizontalScrollTeams.ResetPagePositions();

        Title.text = "AI TEAM";

        HorizontalScrollTeams_OnHighlightPage(HorizontalScrollTeams.HighlightedPage);

        FadeUpChooseTeam();
    }

    private void StateChooseBatBowl_Enter(StateMachine stateMachine)
    {
        Title.text = "BAT OR BOWL FIRST";

        FadeUpChooseBatBowl();
    }

    /// <summary>
    /// Clears any earlier overs choice, so a fresh pick is needed each time this step is entered,
    /// including after backing out of the start panel.
    /// </summary>
    private void StateChooseOvers_Enter(StateMachine stateMachine)
    {
        selectedOvers = null;

        Title.text = "OVERS";

        FadeUpChooseOvers();
    }

    /// <summary>
    /// Leaves the title as it is and only fades the start panel in.
    /// </summary>
    private void StateStartMatch_Enter(StateMachine stateMachine)
    {
        FadeUpStartMatch();
    }

    /// <summary>
    /// Creates one logo page per entry in PlayerDatabase.TeamLogoHashes, in that order. Later code
    /// reads TeamNames, TeamNamesShort and TeamColors at each page's PageIndex.
    /// </summary>
    private void CreateTeamLogoPages()
    {
        int teams = PlayerDatabase.TeamLogoHashes.Length;
        for (int i = 0; i < teams; i++)
        {
            GameObject pageTeamLogoGameObject = Instantiate(PageTeamLogoPrefab);
            
            PageTeamLogo pageTeamLogo = pageTeamLogoGameObject.GetComponent<PageTeamLogo>();
            pageTeamLogo.HorizontalScroll = HorizontalScrollTeams;
            pageTeamLogo.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[i]);
            
            // Each page reports clicks to PageTeamLogo_Click, which starts the selection
            // animation.
            pageTeamLogo.ClickEvent += new System.Action<ScrollPage>(PageTeamLogo_Click);

            RectTransform pageTransform = pageTeamLogo.transform as RectTransform;
            pageTransform.SetParent(HorizontalScrollTeams.Content);
            // SetParent keeps world scale by default, so the local scale is set back to the
            // prefab's to undo any change caused by the content's own scale.
            pageTransform.localScale = PageTeamLogoPrefab.transform.localScale;
        }
    }

    /// <summary>
    /// Creates one page per PlayerDatabase.Overs value, labelled with that number;
    /// SelectOversCoroutine and StartMatch_Click map a page back to its value through PageIndex.
    /// </summary>
    private void CreateOversPages()
    {
        int oversLength = PlayerDatabase.Overs.Length;
        for (int i = 0; i < oversLength; i++)
        {
            GameObject pageOversGameObject = Instantiate(PageOversPrefab);
            
            PageOvers pageOvers = pageOversGameObject.GetComponent<PageOvers>();
            pageOvers.HorizontalScroll = HorizontalScrollOvers;
            pageOvers.Overs.text = PlayerDatabase.Overs[i].ToString();
            
            pageOvers.ClickEvent += new System.Action<ScrollPage>(PageOvers_Click);
            
            RectTransform pageTransform = pageOvers.transform as RectTransform;
            pageTransform.SetParent(HorizontalScrollOvers.Content);
            pageTransform.localScale = PageOversPrefab.transform.localScale;
        }
    }

    private void PageOvers_Click(ScrollPage scrollPage)
    {
        PageOvers pageOvers = scrollPage as PageOvers;

        StartCoroutine(SelectOversCoroutine(pageOvers));
    }

    /// <summary>
    /// Locks input, fades the overs panel, then pops the chosen page. Its scale grows by a factor
    /// of 1.1 over 0.2 s and shrinks to zero over 0.15 s, for example (1,1,1) to (1.1,1.1,1.1) to
    /// (0,0,0). Each yield waits for its transition before the next one starts.
    /// </summary>
    private IEnumerator SelectOversCoroutine(PageOvers page)
    {
        allowBack = false;
        
        selectedOvers = page;
        ChooseOversCanvasGroup.interactable = false;
        ChooseOversCanvasGroup.blocksRaycasts = false;
        HorizontalScrollOvers.Interactable = false;
        FadeDownChooseOvers();

        Transform pageTransform = page.transform;
        Vector3 initialLocalScale = pageTransform.localScale;

        yield return TransitionManager.StartTransition((scale) =>
        {
            pageTransform.localScale = (Vector3)scale;
        }, new object[] { initialLocalScale, initialLocalScale * 1.1f }, 0.2f, TransitionManager.TransitionSmooth, 1, 0f, null);

        yield return TransitionManager.StartTransition((scale) =>
        {
            pageTransform.localScale = (Vector3)scale;
        }, new object[] { initialLocalScale * 1.1f, Vector3.zero }, 0.15f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // The overs value is looked up through the page's index, and the text then fades in from
        // alpha 0 over 0.25 s.
        Overs.text = string.Format("{0} OVERS", PlayerDatabase.Overs[page.PageIndex]);

        Color oversColor = Overs.color;

        yield return TransitionManager.StartTransition((alpha) =>
        {
            oversColor.a = (float)alpha;
            Overs.color = oversColor;
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // Restores the page's scale, which the animation left at zero, so it shows normally if the
        // player backs out to this step.
        pageTransform.localScale = initialLocalScale;

        stateMachine.ChangeState(stateStartMatch);
    }

    private void PageTeamLogo_Click(ScrollPage scrollPage)
    {
        PageTeamLogo pageTeamLogo = scrollPage as PageTeamLogo;

        StartCoroutine(SelectTeamCoroutine(pageTeamLogo));
    }

    private IEnumerator SelectTeamCoroutine(PageTeamLogo teamLogo)
    {
        allowBack = false;

        // Index 0 while choosing the player's team and 1 otherwise, so the same coroutine fills
        // either summary slot.
        int teamInfoIndex = stateMachine.CurrentState == stateChoosePlayerTeam ? 0 : 1;
        TeamInfo teamInfo = TeamInfo[teamInfoIndex];
        
        selectedTeamLogo[teamInfoIndex] = teamLogo;

        // The logo's parent, position, size and sibling index are saved before it is moved under
        // the screen's own transform. That lets it travel to the summary slot while the chooser
        // fades out, and the saved values put it back in the scroll afterwards.
        Transform teamLogoParent = teamLogo.transform.parent;
        Vector3 teamLogoLocalPosition = teamLogo.transform.localPosition;
        Vector2 teamLogoSizeDelta = teamLogo.Logo.rectTransform.sizeDelta;
        int siblingIndex = teamLogo.transform.GetSiblingIndex();

        teamLogo.transform.SetParent(transform);

        FadeDownChooseTeam();

        // First pulse: the logo grows by 10% over 0.2 s, and the coroutine waits for it.
        yield return TransitionManager.StartTransition((size) =>
        {
            teamLogo.Logo.rectTransform.sizeDelta = (Vector2)size;
        }, new object[] { teamLogo.Logo.rectTransform.sizeDelta, teamLogo.Logo.rectTransform.sizeDelta * 1.1f }, 0.2f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // Not awaited, so this shrink to 225 by 150 runs alongside the move below. Its start size
        // is read now, after the pulse, so it starts from the enlarged size.
        TransitionManager.StartTransition((size) =>
        {
            teamLogo.Logo.rectTransform.sizeDelta = (Vector2)size;
        }, new object[] { teamLogo.Logo.rectTransform.sizeDelta, new Vector2(225f, 150f) }, 0.15f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // Moves the logo onto the summary logo's world position over 0.25 s with the squared
        // curve, then waits.
        yield return TransitionManager.StartTransition((position) =>
        {
            teamLogo.transform.position = (Vector3)position;
        }, new object[] { teamLogo.transform.position, teamInfo.Logo.transform.position }, 0.25f, TransitionManager.TransitionSquared, 1, 0f, null);

        // The summary takes the page's sprite, the short team name and the team color; the name
        // starts at alpha 0 and fades in.
        teamInfo.Logo.sprite = teamLogo.Logo.sprite;
        teamInfo.Logo.color = Color.white;
        teamInfo.Name.text = PlayerDatabase.TeamNamesShort[teamLogo.PageIndex];
        Color teamNameColor = PlayerDatabase.TeamColors[teamLogo.PageIndex];
        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;
            
            teamNameColor.a = a;
            teamInfo.Name.color = teamNameColor;
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // Returns the flying logo to its old parent, sibling order, position and size, so the
        // scroll list looks as before while the summary now shows the logo.
        teamLogo.transform.SetParent(teamLogoParent);
        teamLogo.transform.SetSiblingIndex(siblingIndex);
        teamLogo.transform.localPosition = teamLogoLocalPosition;
        teamLogo.Logo.rectTransform.sizeDelta = teamLogoSizeDelta;

        // The shimmer sweep from x -200 to 200 runs alongside the flash fade, and the coroutine
        // waits 0.5 s for the flash before moving on.
        TransitionManager.StartTransition((localPosition) =>
        {
            teamInfo.LogoShimmer.localPosition = (Vector2)localPosition;
        }, new object[] { new Vector2(-200f, 0f), new Vector2(200f, 0f) }, 0.5f, TransitionManager.TransitionSmooth, 1, 0f, null);

        yield return TransitionManager.StartTransition((alpha) =>
        {
            teamInfo.LogoFlash.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 1f, 0f }, 0.5f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // A player-team choice leads to the AI team, and an AI choice leads to bat or bowl.
        if (stateMachine.CurrentState == stateChoosePlayerTeam)
        {
            stateMachine.ChangeState(stateChooseAITeam);
        }
        else
        {
            stateMachine.ChangeState(stateChooseBatBowl);
        }
    }
    
    /// <summary>
    /// Sets Description to the highlighted team's full name in upper case and in the team's color.
    /// The current alpha is kept, so a highlight during a fade does not pop the text to full
    /// opacity.
    /// </summary>
    private void HorizontalScrollTeams_OnHighlightPage(ScrollPage page)
    {
        PageTeamLogo pageTeamLogo = page as PageTeamLogo;

        Description.text = PlayerDatabase.TeamNames[pageTeamLogo.PageIndex].ToUpper();
        Color color = Description.color;
        float alpha = color.a;
        color = PlayerDatabase.TeamColors[pageTeamLogo.PageIndex];
        color.a = alpha;
        Description.color = color;
    }

    /// <summary>
    /// Follows the same pattern as the team handler, with text from StadiumNames and color from
    /// TeamColors at the stadium page's index.
    /// </summary>
    private void HorizontalScrollStadiums_OnHighlightPage(ScrollPage page)
    {
        PageStadium pageStadium = page as PageStadium;

        Description.text = PlayerDatabase.StadiumNames[pageStadium.PageIndex].ToUpper();
        Color color = Description.color;
        float alpha = color.a;
        color = PlayerDatabase.TeamColors[pageStadium.PageIndex];
        color.a = alpha;
        Description.color = color;
    }

    /// <summary>
    /// Ignored unless allowBack is true; with no subscribers, nothing happens.
    /// </summary>
    public void ExitButton_OnClick()
    {
        if (allowBack == false)
        {
            return;
        }

        if (SelectExit != null)
        {
            SelectExit();
        }
    }

    /// <summary>
    /// Steps back one state. Each branch first resets the summary set on the way into the current
    /// state, then fades the current panel down. The state changes in the fade's completion
    /// callback, so the previous state's enter runs only once the panel is hidden.
    /// </summary>
    public void BackButton_OnClick()
    {
        if (allowBack == false)
        {
            return;
        }

        if (stateMachine.CurrentState == stateChooseLeague)
        {
            ExitButton_OnClick();
        }
        else if (stateMachine.CurrentState == stateChoosePlayerTeam)
        {
            ResetChooseLeague();
            
            FadeDownChooseTeam(delegate
            {
                stateMachine.ChangeState(stateChooseLeague);
            });
        }
        else if (stateMachine.CurrentState == stateChooseAITeam)
        {
            // Backing out of the AI choice also fades out the player's summary; the player-team
            // enter then re-shows the hidden page and clears the choice.
            ResetChoosePlayerTeam();

            FadeDownChooseTeam(delegate
            {
                stateMachine.ChangeState(stateChoosePlayerTeam);
            });
        }
        else if (stateMachine.CurrentState == stateChooseBatBowl)
        {
            // The AI summary is faded, but selectedTeamLogo[1] keeps its page until a new AI team
            // is chosen.
            ResetChooseAITeam();

            FadeDownChooseBatBowl(delegate
            {
                stateMachine.ChangeState(stateChooseAITeam);
            });
        }
        else if (stateMachine.CurrentState == stateChooseOvers)
        {
            // Fades out whichever bat or bowl indicators playerSelectedBat lit.
            ResetChooseBatBowl();

            FadeDownChooseOvers(delegate
            {
                stateMachine.ChangeState(stateChooseBatBowl);
            });
        }
        else if (stateMachine.CurrentState == stateStartMatch)
        {
            ResetChooseOvers();

            FadeDownStartMatch(delegate
            {
                stateMachine.ChangeState(stateChooseOvers);
            });
        }
    }

    /// <summary>
    /// Fade-up pattern shared by the step panels. Back is blocked while the panel and title fade
    /// from 0 to 1 over 0.25 s. Only in the completion callback are input and back enabled and the
    /// optional callback run.
    /// </summary>
    private void FadeUpChooseLeague(System.Action completeCallback = null)
    {
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            ChooseLeagueCanvasGroup.alpha = a;
            Title.color = new Color(1f, 1f, 1f, a);
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            ChooseLeagueCanvasGroup.interactable = true;
            ChooseLeagueCanvasGroup.blocksRaycasts = true;

            allowBack = true;
            
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Fade-down pattern: input is cut off before the 1-to-0 fade starts, so no click lands during
    /// it. The callback runs when the fade ends, and callers change state there.
    /// </summary>
    private void FadeDownChooseLeague(System.Action completeCallback = null)
    {
        allowBack = false;

        ChooseLeagueCanvasGroup.interactable = false;
        ChooseLeagueCanvasGroup.blocksRaycasts = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            ChooseLeagueCanvasGroup.alpha = a;
            Title.color = new Color(1f, 1f, 1f, a);
        }, new object[] { 1f, 0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Also fades Description, keeping its current color and changing only alpha; the team scroll
    /// is made interactive at the end.
    /// </summary>
    private void FadeUpChooseTeam(System.Action completeCallback = null)
    {
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            ChooseTeamCanvasGroup.alpha = a;
            Title.color = new Color(1f, 1f, 1f, a);

            Color descriptionColor = Description.color;
            descriptionColor.a = a;
            Description.color = descriptionColor;
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            ChooseTeamCanvasGroup.interactable = true;
            ChooseTeamCanvasGroup.blocksRaycasts = true;
            HorizontalScrollTeams.Interactable = true;
            
            allowBack = true;
            
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    private void FadeDownChooseTeam(System.Action completeCallback = null)
    {
        allowBack = false;

        ChooseTeamCanvasGroup.interactable = false;
        ChooseTeamCanvasGroup.blocksRaycasts = false;
        HorizontalScrollTeams.Interactable = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            ChooseTeamCanvasGroup.alpha = a;
            Title.color = new Color(1f, 1f, 1f, a);

            Color descriptionColor = Description.color;
            descriptionColor.a = a;
            Description.color = descriptionColor;
        }, new object[] { 1f, 0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Fades only the panel and title; Description keeps its alpha from the team fade-down.
    /// </summary>
    private void FadeUpChooseBatBowl(System.Action completeCallback = null)
    {
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            ChooseBatBowlCanvasGroup.alpha = (float)alpha;
            Title.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            ChooseBatBowlCanvasGroup.interactable = true;
            ChooseBatBowlCanvasGroup.blocksRaycasts = true;
            
            allowBack = true;
            
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    private void FadeDownChooseBatBowl(System.Action completeCallback = null)
    {
        allowBack = false;

        ChooseBatBowlCanvasGroup.interactable = false;
        ChooseBatBowlCanvasGroup.blocksRaycasts = false;

        TransitionManager.StartTransition((alpha) =>
        {
            ChooseBatBowlCanvasGroup.alpha = (float)alpha;
            Title.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 1f, 0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Makes the overs scroll interactive once the fade is done; SelectOversCoroutine and
    /// FadeDownChooseOvers turn it off again.
    /// </summary>
    private void FadeUpChooseOvers(System.Action completeCallback = null)
    {
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            ChooseOversCanvasGroup.alpha = (float)alpha;
            Title.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            ChooseOversCanvasGroup.interactable = true;
            ChooseOversCanvasGroup.blocksRaycasts = true;
            HorizontalScrollOvers.Interactable = true;
            
            allowBack = true;
            
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    private void FadeDownChooseOvers(System.Action completeCallback = null)
    {
        ChooseOversCanvasGroup.interactable = false;
        ChooseOversCanvasGroup.blocksRaycasts = false;
        HorizontalScrollOvers.Interactable = false;
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            ChooseOversCanvasGroup.alpha = (float)alpha;
            Title.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 1f, 0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Takes the Description color from TeamColors at the highlighted stadium page's index, then
    /// fades only its alpha together with the stadium panel and title.
    /// </summary>
    private void FadeUpChooseStadium(System.Action completeCallback = null)
    {
        allowBack = false;

        Color descriptionColor = PlayerDatabase.TeamColors[HorizontalScrollStadiums.HighlightedPage.PageIndex];

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            ChooseStadiumCanvasGroup.alpha = a;
            Title.color = new Color(1f, 1f, 1f, a);

            descriptionColor.a = a;
            Description.color = descriptionColor;
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            ChooseStadiumCanvasGroup.interactable = true;
            ChooseStadiumCanvasGroup.blocksRaycasts = true;
            HorizontalScrollStadiums.Interactable = true;

            allowBack = true;

            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// The start panel fades in alone; Title stays at the alpha 0 the overs fade-down left it at.
    /// </summary>
    private void FadeUpStartMatch(System.Action completeCallback = null)
    {
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            StartMatchCanvasGroup.alpha = a;
        }, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            StartMatchCanvasGroup.interactable = true;
            StartMatchCanvasGroup.blocksRaycasts = true;

            allowBack = true;

            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Called from the back button, whose callback then returns to the overs state.
    /// </summary>
    private void FadeDownStartMatch(System.Action completeCallback = null)
    {
        StartMatchCanvasGroup.interactable = false;
        StartMatchCanvasGroup.blocksRaycasts = false;
        
        allowBack = false;

        TransitionManager.StartTransition((alpha) =>
        {
            float a = (float)alpha;

            StartMatchCanvasGroup.alpha = a;
        }, new object[] { 1f, 0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, delegate
        {
            if (completeCallback != null)
            {
                completeCallback();
            }
        });
    }

    public void Bat_OnClick()
    {
        SelectBatBowl(true);
    }

    public void Bowl_OnClick()
    {
        SelectBatBowl(false);
    }

    private void SelectBatBowl(bool bat)
    {
        StartCoroutine(SelectBatBowlCoroutine(bat));
    }

    /// <summary>
    /// The player's choice goes to TeamInfo[0] and the opposite to TeamInfo[1]; for example, bat
    /// true sends Bat to the player and Bowl to the AI. Both buttons are lifted out to the screen's
    /// transform, and input is cut before the animations start.
    /// </summary>
    private IEnumerator SelectBatBowlCoroutine(bool bat)
    {
        allowBack = false;

        playerSelectedBat = bat;

        RectTransform batTransform = Bat.transform as RectTransform;
        RectTransform bowlTransform = Bowl.transform as RectTransform;

        Transform batParent = batTransform.parent;
        Transform bowlParent = bowlTransform.parent;
        Vector3 batLocalPosition = batTransform.localPosition;
        Vector3 bowlLocalPosition = bowlTransform.localPosition;
        Vector2 batSizeDelta = batTransform.sizeDelta;
        Vector2 bowlSizeDelta = bowlTransform.sizeDelta;
        batTransform.SetParent(transform);
        bowlTransform.SetParent(transform);

        Bat.interactable = false;
        Bowl.interactable = false;
        ChooseBatBowlCanvasGroup.interactable = false;
        ChooseBatBowlCanvasGroup.blocksRaycasts = false;

        // The player's animation starts without waiting; after 0.25 s the AI's starts and is
        // awaited. Each takes 0.2 + 0.25 + 0.75 = 1.2 s, so the player's ends at 1.2 s and the
        // AI's at 1.45 s, after the first.
        StartCoroutine(SelectBatBowlCoroutine(0, bat));

        yield return new WaitForSeconds(0.25f);

        yield return StartCoroutine(SelectBatBowlCoroutine(1, !bat));

        // Puts both buttons back in their panel at the saved position and size. They stay
        // inactive, since the per-team animation hid them, until the fade-down completion
        // re-activates them.
        batTransform.SetParent(batParent);
        bowlTransform.SetParent(bowlParent);
        batTransform.localPosition = batLocalPosition;
        bowlTransform.localPosition = bowlLocalPosition;
        batTransform.sizeDelta = batSizeDelta;
        bowlTransform.sizeDelta = bowlSizeDelta;
        Bat.interactable = true;
        Bowl.interactable = true;

        FadeDownChooseBatBowl(delegate
        {
            stateMachine.ChangeState(stateChooseOvers);
            Bat.gameObject.SetActive(true);
            Bowl.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Pulses the button by 10%, then resizes it to the summary's BatBowlParent while moving it
    /// there. It then hides the button, lights the bat or bowl group in that summary, and plays the
    /// shimmer sweep with a 0.75 s flash fade that the caller can wait on.
    /// </summary>
    private IEnumerator SelectBatBowlCoroutine(int index, bool bat)
    {
        TeamInfo teamInfo = TeamInfo[index];

        Button button = bat ? Bat : Bowl;

        RectTransform buttonTransform = button.transform as RectTransform;

        yield return TransitionManager.StartTransition((size) =>
        {
            buttonTransform.sizeDelta = (Vector2)size;
        }, new object[] { buttonTransform.sizeDelta, buttonTransform.sizeDelta * 1.1f }, 0.2f, TransitionManager.TransitionSmooth, 1, 0f, null);

        // Not awaited, so the resize runs alongside the move; its start size is the enlarged one.
        TransitionManager.StartTransition((size) =>
        {
            buttonTransform.sizeDelta = (Vector2)size;
        }, new object[] { buttonTransform.sizeDelta, teamInfo.BatBowlParent.sizeDelta }, 0.15f, TransitionManager.TransitionSmooth, 1, 0f, null);

        yield return TransitionManager.StartTransition((position) =>
        {
            buttonTransform.position = (Vector3)position;
        }, new object[] { buttonTransform.position, teamInfo.BatBowlParent.position }, 0.25f, TransitionManager.TransitionSquared, 1, 0f, null);

        button.gameObject.SetActive(false);

        if (bat == true)
        {
            teamInfo.BatCanvasGroup.alpha = 1f;
        }
        else
        {
            teamInfo.BowlCanvasGroup.alpha = 1f;
        }

        TransitionManager.StartTransition((localPosition) =>
        {
            teamInfo.BatBowlShimmer.localPosition = (Vector2)localPosition;
        }, new object[] { new Vector2(-200f, 0f), new Vector2(200f, 0f) }, 0.5f, TransitionManager.TransitionSmooth, 1, 0f, null);

        yield return TransitionManager.StartTransition((alpha) =>
        {
            teamInfo.BatBowlFlash.color = new Color(1f, 1f, 1f, (float)alpha);
        }, new object[] { 1f, 0f }, 0.75f, TransitionManager.TransitionSmooth, 1, 0f, null);
    }

    public void BBL_OnClick()
    {
        SelectLeague(true);
    }

    public void WBBL_OnClick()
    {
        SelectLeague(false);
    }

    private void SelectLeague(bool bbl)
    {
        StartCoroutine(SelectLeagueCoroutine(bbl));
    }

    /// <summary>
    /// Records the league, fades the league panel down, and enters the player-team state once it is
    /// hidden; the single yield only makes this a coroutine.
    /// </summary>
    private IEnumerator SelectLeagueCoroutine(bool bbl)
    {
        allowBack = false;

        playerSelectedBBL = bbl;

        FadeDownChooseLeague(delegate
        {
            stateMachine.ChangeState(stateChoosePlayerTeam);
        });

        yield return null;
    }

    /// <summary>
    /// Reads the stored choices; the flow sets both team pages and selectedOvers before the start
    /// panel can be reached. The human side is team 0. If the player bats, both batting indexes are
    /// 0; otherwise they are 1.
    /// </summary>
    public void StartMatch_Click()
    {
        Gender gender = playerSelectedBBL ? Gender.Male : Gender.Female;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData matchData = new MatchData();
        
        matchData.HumanTeamIndex = 0;
        matchData.Teams[0].TeamIndex = selectedTeamLogo[0].PageIndex;
        matchData.Teams[0].Gender = gender;
        matchData.Teams[1].TeamIndex = selectedTeamLogo[1].PageIndex;
        matchData.Teams[1].Gender = gender;
        matchData.MaxOversChosen = PlayerDatabase.Overs[selectedOvers.PageIndex];
        // The stadium index is set to 0 here.
        matchData.StadiumIndex = 0;
        int batterIndex = playerSelectedBat ? 0 : 1;
        matchData.TeamBattingFirstIndex = batterIndex;
        matchData.BattingTeamIndex = batterIndex;
        matchData.InProgress = true;
        
        PlayerDatabase playerDatabase = PlayerDatabase.Instance;
        // GenerateTeams receives the match data after the indexes, genders and overs are filled
        // in.
        playerDatabase.GenerateTeams(matchData);

        // The match is stored on the profile as a non-tournament match before the gameplay scene
        // loads.
        profile.PlayingTournamentMatch = false;
        profile.MatchData = matchData;

        SceneManager sceneManager = SceneManager.Instance;
        sceneManager.LoadScene("SceneGameplay", 0.25f, null, LoadingScreen.Type.BuyTickets);
    }

    #endregion
}
