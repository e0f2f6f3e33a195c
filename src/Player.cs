/*
 * Switches a player model between outfits and tints its materials. Parts holds one set of
 * renderers per gender, picked by casting Gender to int. SetGender shows the chosen set in full
 * and hides the other. The role methods (SetKeeper, SetBowler, SetFielder, SetBatsman) then hide
 * the pieces that role does not wear. The role, uniform, skin and hair methods all read the Gender
 * property, so SetGender has to run before them, or they edit whichever set Gender already points
 * at. Team colours and uniform textures come from PlayerDatabase, looked up by team index.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
	/// <summary>
	/// Serializable so Unity can show and store an array of these in the Inspector; each entry is
	/// one complete outfit set for one gender.
	/// </summary>
	[System.Serializable]
	public struct PlayerParts
	{
		public MeshRenderer Hat;
		public MeshRenderer Helmet;
		public MeshRenderer Hair;
		public MeshRenderer HatHair;
		/// <summary>
		/// The skinned pieces follow the rig. SetKeeper and SetBatsman share BaseBatsmanKeeper and
		/// UniformBatsmanKeeper, and differ only in the bat and in PartsBatsman versus PartsKeeper.
		/// </summary>
		public SkinnedMeshRenderer BaseBatsmanKeeper;
		public SkinnedMeshRenderer UniformFielder;
		public SkinnedMeshRenderer UniformBatsmanKeeper;
		public SkinnedMeshRenderer PartsFielder;
		public SkinnedMeshRenderer PartsBatsman;
		public SkinnedMeshRenderer PartsKeeper;
	}

	/// <summary>
	/// The bat sits outside Parts, so both gender sets share it; only SetBatsman turns it on.
	/// </summary>
	public MeshRenderer Bat;
	/// <summary>
	/// Needs at least two entries, because SetGender indexes both Parts[index] and Parts[(index +
	/// 1) % 2].
	/// </summary>
	public PlayerParts[] Parts;

	public Transform ShoulderLeft;
	public Transform ShoulderRight;
	/// <summary>
	/// Added to the shoulder bones' local positions in LateUpdate for female players only; x is
	/// mirrored between the two sides and both lower y by 0.03.
	/// </summary>
	public Vector3 shoudlerLeftOffset  = new Vector3(0.03f,-0.03f,0.0f);
	public Vector3 shoudlerRightOffset = new Vector3(-0.03f,-0.03f,0.0f);

	// **************************************************

	public Gender Gender { get; set; }

	// **************************************************

	public void LateUpdate()
	{
		// LateUpdate runs after Update and after Unity applies animation for the frame, so the
		// shift lands on the animated pose. It is added every frame, so it stays a single 0.03
		// step only while the bones' local positions are rewritten each frame.
		if (Gender == Gender.Female)
		{
			ShoulderLeft.transform.localPosition  += shoudlerLeftOffset;
			ShoulderRight.transform.localPosition += shoudlerRightOffset;
		}
	}

	// **************************************************

	public void SetKeeper()
	{
		// Keeper kit: helmet with HatHair, the shared batsman-keeper base and uniform, and keeper
		// pads, with no bat.
		Bat.gameObject.SetActive(false);

		int genderIndex = (int)Gender;
		// parts is a copy of the struct, but its fields are renderer references, so SetActive
		// still acts on the real objects.
		var parts = Parts[genderIndex];
		parts.Hat.gameObject.SetActive(false);
		parts.Helmet.gameObject.SetActive(true);
		parts.Hair.gameObject.SetActive(false);
		parts.HatHair.gameObject.SetActive(true);
		parts.BaseBatsmanKeeper.gameObject.SetActive(true);
		parts.UniformFielder.gameObject.SetActive(false);
		parts.UniformBatsmanKeeper.gameObject.SetActive(true);
		parts.PartsFielder.gameObject.SetActive(false);
		parts.PartsBatsman.gameObject.SetActive(false);
		parts.PartsKeeper.gameObject.SetActive(true);
	}

	// **************************************************

	public void SetBowler()
	{
		// Differs from SetFielder only in headwear: bare Hair instead of Hat with HatHair.
		Bat.gameObject.SetActive(false);

		int genderIndex = (int)Gender;
		var parts = Parts[genderIndex];
		parts.Hat.gameObject.SetActive(false);
		parts.Helmet.gameObject.SetActive(false);
		parts.Hair.gameObject.SetActive(true);
		parts.HatHair.gameObject.SetActive(false);
		parts.BaseBatsmanKeeper.gameObject.SetActive(false);
		parts.UniformFielder.gameObject.SetActive(true);
		parts.UniformBatsmanKeeper.gameObject.SetActive(false);
		parts.PartsFielder.gameObject.SetActive(true);
		parts.PartsBatsman.gameObject.SetActive(false);
		parts.PartsKeeper.gameObject.SetActive(false);
	}

	// **************************************************

	public void SetFielder()
	{
		// Fielder kit: Hat with HatHair over the fielder uniform and fielder parts.
		Bat.gameObject.SetActive(false);

		int genderIndex = (int)Gender;
		var parts = Parts[genderIndex];
		parts.Hat.gameObject.SetActive(true);
		parts.Helmet.gameObject.SetActive(false);
		parts.Hair.gameObject.SetActive(false);
		parts.HatHair.gameObject.SetActive(true);
		parts.BaseBatsmanKeeper.gameObject.SetActive(false);
		parts.UniformFielder.gameObject.SetActive(true);
		parts.UniformBatsmanKeeper.gameObject.SetActive(false);
		parts.PartsFielder.gameObject.SetActive(true);
		parts.PartsBatsman.gameObject.SetActive(false);
		parts.PartsKeeper.gameObject.SetActive(false);
	}

	// **************************************************

	public void SetBatsman()
	{
		// Same as SetKeeper except that the bat is shown and PartsBatsman replaces PartsKeeper.
		Bat.gameObject.SetActive(true);

		int genderIndex = (int)Gender;
		var parts = Parts[genderIndex];
		parts.Hat.gameObject.SetActive(false);
		parts.Helmet.gameObject.SetActive(true);
		parts.Hair.gameObject.SetActive(false);
		parts.HatHair.gameObject.SetActive(true);
		parts.BaseBatsmanKeeper.gameObject.SetActive(true);
		parts.UniformFielder.gameObject.SetActive(false);
		parts.UniformBatsmanKeeper.gameObject.SetActive(true);
		parts.PartsFielder.gameObject.SetActive(false);
		parts.PartsBatsman.gameObject.SetActive(true);
		parts.PartsKeeper.gameObject.SetActive(false);
	}

	// **************************************************

	public void SetGender(Gender gender)
	{
		// Stored first so later role and colour calls pick this gender's Parts entry.
		Gender = gender;

		int genderIndex = (int)gender;
		// (index + 1) % 2 maps 0 to 1 and 1 to 0, giving the other gender's set.
		int genderIndexInverse = (genderIndex+1) % 2;

		var parts = Parts[genderIndex];
		// Every piece of the chosen set is turned on here. A role method is expected afterwards to
		// hide what that role does not wear; otherwise all ten pieces, hat and helmet included,
		// stay visible.
		parts.Hat.gameObject.SetActive(true);
		parts.Helmet.gameObject.SetActive(true);
		parts.Hair.gameObject.SetActive(true);
		parts.HatHair.gameObject.SetActive(true);
		parts.BaseBatsmanKeeper.gameObject.SetActive(true);
		parts.UniformFielder.gameObject.SetActive(true);
		parts.UniformBatsmanKeeper.gameObject.SetActive(true);
		parts.PartsFielder.gameObject.SetActive(true);
		parts.PartsBatsman.gameObject.SetActive(true);
		parts.PartsKeeper.gameObject.SetActive(true);

		var partsInverse = Parts[genderIndexInverse];
		// Hides the other set entirely so only one body is drawn.
		partsInverse.Hat.gameObject.SetActive(false);
		partsInverse.Helmet.gameObject.SetActive(false);
		partsInverse.Hair.gameObject.SetActive(false);
		partsInverse.HatHair.gameObject.SetActive(false);
		partsInverse.BaseBatsmanKeeper.gameObject.SetActive(false);
		partsInverse.UniformFielder.gameObject.SetActive(false);
		partsInverse.UniformBatsmanKeeper.gameObject.SetActive(false);
		partsInverse.PartsFielder.gameObject.SetActive(false);
		partsInverse.PartsBatsman.gameObject.SetActive(false);
		partsInverse.PartsKeeper.gameObject.SetActive(false);
	}

	// **************************************************

	public void SetUniformColour(int teamIndex, int playerIndex)
	{
		// Makes the value one-based for the shader's _Number property: a playerIndex of 0 is sent
		// as 1.
		playerIndex++;

		// Load team colors

		Color primaryColor   = PlayerDatabase.TeamPrimaryColors[teamIndex];
		// Both arrays are indexed in TeamName order. Every secondary colour is the same dark grey,
		// 25/255 on each channel.
		Color secondaryColor = PlayerDatabase.TeamSecondaryColors[teamIndex];

		// Set fielder & keeper uniforms

		int genderIndex = (int)Gender;

		// Both uniforms take the team's texture from PlayerDatabase.Instance.TeamUniforms, so
		// Instance must exist and that array needs an entry for this team index.
		Parts[genderIndex].UniformFielder.material.SetTexture("_MainTex", PlayerDatabase.Instance.TeamUniforms[teamIndex]);
		Parts[genderIndex].UniformFielder.material.SetInt("_Number", playerIndex);
		Parts[genderIndex].UniformBatsmanKeeper.material.SetTexture("_MainTex", PlayerDatabase.Instance.TeamUniforms[teamIndex]);
		Parts[genderIndex].UniformBatsmanKeeper.material.SetInt("_Number", playerIndex);

		// Set helmets

		Parts[genderIndex].Hat.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].Hat.material.SetColor("_ColorG", secondaryColor);

		Parts[genderIndex].Helmet.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].Helmet.material.SetColor("_ColorG", secondaryColor);

		// Set keeper white-outfit colors

		Parts[genderIndex].BaseBatsmanKeeper.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].BaseBatsmanKeeper.material.SetColor("_ColorG", secondaryColor);

		// Set pads

		Parts[genderIndex].PartsFielder.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].PartsFielder.material.SetColor("_ColorG", secondaryColor);

		Parts[genderIndex].PartsBatsman.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].PartsBatsman.material.SetColor("_ColorG", secondaryColor);

		Parts[genderIndex].PartsKeeper.material.SetColor("_ColorR", primaryColor);
		Parts[genderIndex].PartsKeeper.material.SetColor("_ColorG", secondaryColor);

		// Set black trim on pads

		if (teamIndex == (int)PlayerDatabase.TeamName.Strikers || teamIndex == (int)PlayerDatabase.TeamName.Scorchers || teamIndex == (int)PlayerDatabase.TeamName.Sixers || teamIndex == (int)PlayerDatabase.TeamName.Thunder)
		{
			// Four teams (Strikers, Scorchers, Sixers, Thunder) get the black-trim pad textures
			// and the rest get the plain ones. Resources.Load runs again on every call.
			var textureBatsmanPad = Resources.Load("Textures/PartsBatsmanBlackPads_col") as Texture2D;
			Parts[genderIndex].PartsBatsman.material.SetTexture("_MainTex", textureBatsmanPad);        
		}
		else
		{
			var textureBatsmanPad = Resources.Load("Textures/PartsBatsman_col") as Texture2D;
			Parts[genderIndex].PartsBatsman.material.SetTexture("_MainTex", textureBatsmanPad);       
		}

		// Same four-team test as above, applied to the keeper pads.
		if (teamIndex == (int)PlayerDatabase.TeamName.Strikers || teamIndex == (int)PlayerDatabase.TeamName.Scorchers || teamIndex == (int)PlayerDatabase.TeamName.Sixers || teamIndex == (int)PlayerDatabase.TeamName.Thunder)
		{
			var textureKeeperPad = Resources.Load("Textures/PartsKeeperBlackPads_col") as Texture2D;
			Parts[genderIndex].PartsKeeper.material.SetTexture("_MainTex", textureKeeperPad);         
		}
		else
		{
			var textureKeeperPad = Resources.Load("Textures/PartsKeeper_col") as Texture2D;
			Parts[genderIndex].PartsKeeper.material.SetTexture("_MainTex", textureKeeperPad);       
		}
	}

	// **************************************************

	public void SetSkinColour(Color colour)
	{
		// Darkens the tint before use, red by 0.8 and green and blue by 0.7, so white (1,1,1)
		// becomes (0.8,0.7,0.7). Color is a struct, so the caller's value is unchanged.
		colour.r *= 0.8f;
		colour.g *= 0.7f;
		colour.b *= 0.7f;

		int genderIndex = (int)Gender;

		// Goes into _ColorB on the six parts that also take team colours; the two uniform
		// renderers and the hair meshes are not touched here.
		Parts[genderIndex].Hat.material.SetColor("_ColorB", colour);
		Parts[genderIndex].Helmet.material.SetColor("_ColorB", colour);
		Parts[genderIndex].BaseBatsmanKeeper.material.SetColor("_ColorB", colour);
		Parts[genderIndex].PartsFielder.material.SetColor("_ColorB", colour);
		Parts[genderIndex].PartsBatsman.material.SetColor("_ColorB", colour);
		Parts[genderIndex].PartsKeeper.material.SetColor("_ColorB", colour);
	}

	// **************************************************

	public void SetHairColour(Color colour)
	{
		int genderIndex = (int)Gender;

		// Sets _Color on every material of each hair mesh, not only the first. Unity's
		// Renderer.materials hands back per-renderer copies, so other renderers that share the
		// original materials keep their colour.
		foreach (var material in Parts[genderIndex].Hair.materials)
		{
			material.SetColor("_Color", colour);
		}

		foreach (var material in Parts[genderIndex].HatHair.materials)
		{
			material.SetColor("_Color", colour);
		}
	}
}
