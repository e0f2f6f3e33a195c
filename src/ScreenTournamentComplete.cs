/*
 * Shows the tournament champion. On Enable it reads the winning team from the current gameplay
 * scene's result, fills in the logo and caption, tints the trophy, its glow material and the first
 * two fireworks in that team's colour, and after that the trophy spins on every update. Disable
 * stops the fireworks and hides the trophy. Sharing hides the button panel, shows the share panel
 * and changes the glow's flash rate, and RevertPanels is handed to the share call to restore all
 * three.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTournamentComplete : Screen
{
	public Image ImageLogoWinner = null;
	public Text TextWinner = null;
	public GameObject Trophy = null;
	public GameObject TrophyLogoBBL = null;
	public GameObject TrophyLogoWBBL = null;
	public Cubemap TrophyCubeMap = null;
	public GameObject[] TrophyGlows = null;
	public ParticleSystem[] Fireworks = null;
	public CanvasGroup ButtonPanel = null;
	public CanvasGroup SharePanel = null;
	public event Action SelectedContinue = null;

	private Atlas atlasTeamLogos = null;
	private Coroutine TrophyCoroutine = null;
	/// <summary>
	/// Set in Enable and reused by PlayFireworks and ShareScreenshot, so those need Enable to have
	/// run first; until then it is the default, fully transparent black.
	/// </summary>
	private Color winningTeamColour = default(Color);

	protected override void Load()
	{
		base.Load();
		this.atlasTeamLogos = AtlasManager.Instance.Atlases["AtlasTeamLogos".ToHash(true)];
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void ScreenUpdate()
	{
		base.ScreenUpdate();
		// Adds 25 degrees of yaw per second, scaled by frame time, so one full turn takes 360 / 25
		// = 14.4 seconds.
		Vector3 euler = this.Trophy.transform.localRotation.eulerAngles;
		euler.y += 25f * Time.deltaTime;
		this.Trophy.transform.localEulerAngles = euler;
	}

	public override void Enable()
	{
		base.Enable();
		SceneGameplay scene = SceneManager.Instance.CurrentScene as SceneGameplay;
		TournamentMatchResult result = scene.tournamentResult;
		// The logo, caption, trophy and effects all follow whichever side the result marks as the
		// winner.
		int teamIndex = result.HomeTeamWon ? result.HomeTeamIndex : result.AwayTeamIndex;
		this.winningTeamColour = PlayerDatabase.TeamColors[teamIndex];
		this.ImageLogoWinner.sprite = this.atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFull[teamIndex]);
		ProfileManager pManager = ProfileManager.Instance;
		Profile profile = pManager.Profile;
		TournamentData tournamentData = profile.TournamentData;
		if (profile.TournamentData.Gender == Gender.Male)
		{
			this.TextWinner.text = PlayerDatabase.TeamNamesAllCaps[teamIndex] + "\nBBL|06 CHAMPIONS";
		}
		else
		{
			this.TextWinner.text = PlayerDatabase.TeamNamesAllCaps[teamIndex] + "\nWBBL|02 CHAMPIONS";
		}
		this.RenderCubemap();
		this.Trophy.GetComponent<Renderer>().materials[1].color = this.winningTeamColour;
		// The glow material is shared, so tinting it here changes every renderer that uses it, not
		// only the first glow object.
		Material glowGroupMaterial = this.TrophyGlows[0].GetComponent<Renderer>().sharedMaterial;
		glowGroupMaterial.SetColor("_TintColor", this.winningTeamColour);
		glowGroupMaterial.SetFloat("_FlashRate", 2.5f);
		if (tournamentData.Gender == Gender.Male)
		{
			this.TrophyLogoBBL.SetActive(true);
			this.TrophyLogoWBBL.SetActive(false);
		}
		else
		{
			this.TrophyLogoBBL.SetActive(false);
			this.TrophyLogoWBBL.SetActive(true);
		}
		this.PlayFireworks();
		this.TrophyGlows[0].GetComponent<Renderer>().sharedMaterial.SetFloat("_FlashRate", 2.5f);
		this.Trophy.SetActive(true);
	}

	public override void Disable()
	{
		base.Disable();
		for (int i = 0; i < this.Fireworks.Length; i++)
		{
			ParticleSystem system = this.Fireworks[i];
			if (system.isPlaying)
			{
				system.Stop();
			}
		}
		this.Trophy.SetActive(false);
	}

	public void ButtonContinue_OnClick()
	{
		if (this.SelectedContinue != null)
		{
			this.SelectedContinue();
		}
	}

	public void ShareScreenshot()
	{
		NativeShare share = base.GetComponent<NativeShare>();
		string message = this.TextWinner.text + " #BB16 #BBL06 #WBBL02 #ZALDEVEX";
		this.ButtonPanel.alpha = 0f;
		this.SharePanel.alpha = 1f;
		Material glowGroupMaterial = this.TrophyGlows[0].GetComponent<Renderer>().sharedMaterial;
		glowGroupMaterial.SetColor("_TintColor", this.winningTeamColour);
		// The flash rate is set to -1 while sharing; RevertPanels puts back the 2.5 used in
		// Enable.
		glowGroupMaterial.SetFloat("_FlashRate", -1f);
		share.ShareScreenshotWithText(message, this.RevertPanels);
		GameAnalytics.NewDesignEvent("Share:TournamentComplete");
	}

	public void RevertPanels()
	{
		this.ButtonPanel.alpha = 1f;
		this.SharePanel.alpha = 0f;
		this.TrophyGlows[0].GetComponent<Renderer>().sharedMaterial.SetFloat("_FlashRate", 2.5f);
	}

	public void RenderCubemap()
	{
		GameObject renderCameraObject = new GameObject("CubemapCamera");
		renderCameraObject.AddComponent<Camera>();
		renderCameraObject.transform.position = new Vector3(0f, 15f, 0f);
		renderCameraObject.transform.rotation = Quaternion.identity;
		// The temporary camera sits 15 units above the origin with no rotation, and it is
		// destroyed right after rendering so it does not stay in the scene.
		renderCameraObject.GetComponent<Camera>().RenderToCubemap(this.TrophyCubeMap);
		UnityEngine.Object.DestroyImmediate(renderCameraObject);
	}

	public void PlayFireworks()
	{
		for (int i = 0; i < this.Fireworks.Length; i++)
		{
			ParticleSystem system = this.Fireworks[i];
			// Only the first two systems are tinted: i = 0 gets the team colour scaled by 0.5 and
			// i = 1 gets it scaled by 1.5. Alpha is scaled too, because Color times float scales
			// all four channels.
			if (i < 2)
			{
				Renderer renderer = system.GetComponent<Renderer>();
				renderer.sharedMaterial.SetColor("_TintColor", this.winningTeamColour * (i + 0.5f));
			}
			if (!system.isPlaying)
			{
				system.Play();
			}
		}
	}
}
