/*
 * Writes both teams' shirt numbers and surnames into pairs of UI Text elements and renders them
 * into a texture. RenderDecalSheet fills 22 slots, bowling side first, then starts a coroutine
 * that leaves the camera drawing for two frames before detaching it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DecalManager : MonoBehaviour
{
	public Camera RenderCamera;
	public RenderTexture RenderTexture;

	public void RenderDecalSheet(MatchData matchData)
	{       
        string[] player_name = new string[22];
		string[] player_number = new string[22];
		TeamData bowlingTeam = matchData.BowlingTeam;
		TeamData battingTeam = matchData.BattingTeam;
		for (int i = 0; i < 11; i++)
		{            
            // Slots 0–10 hold the bowling team and 11–21 the batting team. Element 1 of the
            // returned name pair is used, uppercased.
            player_name[i] = bowlingTeam.GetPlayerFirstAndLastName(i)[1].ToUpper();
			
			player_number[i] = bowlingTeam.GetPlayerNumber(i).ToString();

            player_name[i + 11] = battingTeam.GetPlayerFirstAndLastName(i)[1].ToUpper();

			player_number[i + 11] = battingTeam.GetPlayerNumber(i).ToString();
		}
        
		int playerIndex = 0;
		Text[] texts = GetComponentsInChildren<Text>(true);
		// Texts are taken in pairs, number then name, so there must be an even count of at most
		// 44.
		for (int j = 0; j < texts.Length; j = j + 2)
		{
			// A number of 0 is shown as blank.
			if (player_number[playerIndex] == "0")
			{
				player_number[playerIndex] = string.Empty;
			}
			texts[j].text = player_number[playerIndex];            
			texts[j + 1].text = player_name[playerIndex];
			playerIndex++;
		}
		StartCoroutine(RenderToTextureCoroutine());
	}

	private IEnumerator RenderToTextureCoroutine()
	{
		this.RenderCamera.targetTexture = this.RenderTexture;
		this.RenderCamera.enabled = true;
		yield return null;
		yield return null;
		this.RenderCamera.targetTexture = null;
		this.RenderCamera.enabled = false;
	}
}
