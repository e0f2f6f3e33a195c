/*
 * Drives the stadium crowd: two groups of animated figures, one per team, are tinted in their
 * team's colours and react to match events through Animator triggers. Init must run before the
 * event methods, because it reads the current match and fills the animator lists those methods
 * loop over. Each frame the skinned figures are baked into plain meshes and copied to six static
 * renderers each. Every fifth frame, or on request, a separate camera is switched on to render
 * once into a texture. Every reaction first clears old triggers and positions through
 * ResetTriggers.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowdManager : MonoBehaviour
{
    public Camera RenderCamera;
    public RenderTexture RenderTexture;

    public GameObject[] CrowdHomeTeam;
    public GameObject[] CrowdAwayTeam;

    /// <summary>
    /// Source figures. Figure i is baked into skinMesh[i], so there can be at most four of them,
    /// the size of skinMesh.
    /// </summary>
    public SkinnedMeshRenderer[] skinMeshRenderers;

	/// <summary>
	/// Copies laid out six per source figure at slot i*6+j, so both arrays need at least six times
	/// as many entries as skinMeshRenderers.
	/// </summary>
	public MeshRenderer[] meshRenderers;
	public MeshFilter[] meshFilters;

    /// <summary>
    /// Set by EnableRender and cleared in OnPostRender once the render camera has drawn.
    /// </summary>
    private bool renderPending = false;

    private MatchData matchData;

    private List<Animator> AnimatorHomeTeam = new List<Animator>();
    private List<Animator> AnimatorAwayTeam = new List<Animator>();

    /// <summary>
    /// Bake targets created once in Start and overwritten by each InstanceMeshes call.
    /// </summary>
    private Mesh[] skinMesh;

    void Start()
    {
        // The render camera starts off and runs only for the frames EnableRender asks for.
        RenderCamera.enabled = false;        
        skinMesh = new Mesh[4];
        for (int a = 0; a < 4; a++)
        {
            skinMesh[a] = new Mesh();
        }
    }
        
    public void Init()
    {
        AnimatorHomeTeam.Clear();
        AnimatorAwayTeam.Clear();

        // The crowd follows whichever match is current, tournament or single. Team 0's colours go
        // to the home group and team 1's to the away group.
        matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
        int homeTeamIndex = matchData.Teams[0].TeamIndex;
        int awayTeamIndex = matchData.Teams[1].TeamIndex;
        for (int a = 0; a < CrowdHomeTeam.Length; a++)
        {
            AnimatorHomeTeam.AddRange(CrowdHomeTeam[a].GetComponentsInChildren<Animator>());
            // The combined list is indexed by a, so the entry at position a gets a random speed
            // between 0.9 and 1.1.
            AnimatorHomeTeam[a].speed = Random.Range(0.9f, 1.1f);

            // Group 1 gets a speed but no colours, so its material keeps the colours it already
            // had.
            if(a == 1)
            {
                continue;
            }
            float c = Random.Range(0.5f, 1f);
            SkinnedMeshRenderer skinnedMeshRenderer = CrowdHomeTeam[a].GetComponentInChildren<SkinnedMeshRenderer>();
            // SetColor on sharedMaterial changes the shared material itself. Every renderer using
            // it, including the copies made in InstanceMeshes, shows the team colours.
            skinnedMeshRenderer.sharedMaterial.SetColor("_ColorR", PlayerDatabase.TeamPrimaryColors[homeTeamIndex]);
            skinnedMeshRenderer.sharedMaterial.SetColor("_ColorG", PlayerDatabase.TeamSecondaryColors[homeTeamIndex]);
        }
        for (int d = 0; d < CrowdAwayTeam.Length; d++)
        {
            AnimatorAwayTeam.AddRange(CrowdAwayTeam[d].GetComponentsInChildren<Animator>());
            AnimatorAwayTeam[d].speed = Random.Range(0.9f, 1.1f);

            float e = Random.Range(0.5f, 1f);
            SkinnedMeshRenderer skinnedMeshRenderer = CrowdAwayTeam[d].GetComponentInChildren<SkinnedMeshRenderer>();
            skinnedMeshRenderer.sharedMaterial.SetColor("_ColorR", PlayerDatabase.TeamPrimaryColors[awayTeamIndex]);
            skinnedMeshRenderer.sharedMaterial.SetColor("_ColorG", PlayerDatabase.TeamSecondaryColors[awayTeamIndex]);
        }
        // Rendering straight away puts the tinted crowd into the texture without waiting for the
        // next fifth frame.
        EnableRender();
    }

    void Update()
    {
        // Keyboard shortcuts fire crowd reactions by hand. At most one of C, I, P and N acts per
        // frame, taken in that order.
        if(Input.GetKeyDown(KeyCode.R))
        {
            EnableRender();
        }

        if(Input.GetKeyDown(KeyCode.C))
        {
            SetTrigger("cheer");
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {
            SetTrigger("idle");
        }
        else if (Input.GetKeyDown(KeyCode.P))
        {
            SetTrigger("positive");
        }
        else if (Input.GetKeyDown(KeyCode.N))
        {
            SetTrigger("negative");
        }

        // Frames 1, 6, 11 and so on refresh the texture: one render in every five frames.
        if (Time.frameCount % 5 == 1)
        {
            EnableRender();
        }
        
    }

    public void LateUpdate()
    {
                
        // Baking every frame keeps the static copies posed like their animated sources, even
        // between texture renders.
        InstanceMeshes();
    }

    public void EnableRender()
    {
        // Baking first means the camera enabled next draws the current poses.
        InstanceMeshes();

        RenderCamera.targetTexture = RenderTexture;
        RenderCamera.enabled = true;
        renderPending = true;
    }

    void OnPostRender()
    {
        // Unity calls this after a camera on the same object renders. Turning the camera off here
        // limits each EnableRender to one frame of drawing.
        if(renderPending == true)
        {
            RenderCamera.enabled = false;
            renderPending = !renderPending;
        }
        
    }

	private void InstanceMeshes()
	{
		int slot = 0;
		for (int i = 0; i < skinMeshRenderers.Length; i++)
		{			
			// Example: source 2 fills slots 12 to 17 with the mesh baked from it and with its
			// material.
			skinMeshRenderers[i].BakeMesh(skinMesh[i]);
			for (int j = 0; j < 6; j++)
			{
				slot = i * 6 + j;
				meshFilters[slot].sharedMesh = skinMesh[i];
				meshRenderers[slot].sharedMaterial = skinMeshRenderers[i].sharedMaterial;
			}
		}
	}



    /// <summary>
    /// Unlike SetTrigger("idle"), this leaves each animator's idleIndex unchanged.
    /// </summary>
    public void Idle()
    {
        ResetTriggers();
        foreach (Animator anim in AnimatorAwayTeam)
        {
            anim.SetTrigger("idle");
        }
        foreach (Animator anim in AnimatorHomeTeam)
        {
            anim.SetTrigger("idle");
        }
    }

    public void Wicket()
    {
        TeamData team = matchData.BattingTeam;
        DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
        // Does nothing unless the current delivery is a wicket; in that case old triggers are not
        // cleared either.
        if (!deliveryData.IsWicket())
        {
            return;
        }
        ResetTriggers();

        // Cheering animators get staggered speeds of 0.8, 1.0, 1.2 and so on, each 0.2 faster than
        // the one before it in list order.
        float speed = 0.8f;

        // Random.Range with int bounds excludes the top value, so the variant is 1 to 4. The same
        // variant is shared by every animator in the group.
        int indexNeg = UnityEngine.Random.Range(1, 5);
        
        // When the human side is batting, a wicket makes the away group cheer and the home group
        // react negatively. The roles swap otherwise.
        if (matchData.HumanBatting)
        {
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetTrigger("cheer");
                anim.speed = speed;
                speed = speed + 0.2f;
            }
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("negIndex", indexNeg);
                anim.SetTrigger("negative");
            }
        }
        else
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetTrigger("cheer");
                anim.speed = speed;
                speed = speed + 0.2f;
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("negIndex", indexNeg);
                anim.SetTrigger("negative");
            }
        }
    }

    /// <summary>
    /// Mirror of Wicket: when the human side bats, the home group cheers. In the other branch the
    /// cheering away animators keep their previous speeds, because no speed is set there.
    /// </summary>
    public void Boundary()
    {
        ResetTriggers();
        int indexNeg = UnityEngine.Random.Range(1, 5);
        float speed = 0.8f;
        
        if (matchData.HumanBatting)
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetTrigger("cheer");
                anim.speed = speed;
                speed = speed + 0.2f;
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("negIndex", indexNeg);
                anim.SetTrigger("negative");
            }
        }
        else
        {
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetTrigger("cheer");
            }
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("negIndex", indexNeg);
                anim.SetTrigger("negative");
            }
        }
    }

    public void Runs()
    {
        ResetTriggers();
        // One random value from 1 to 4 feeds both the pleased group's posIndex and the other
        // group's negIndex.
        int indexRun = UnityEngine.Random.Range(1, 5);
        if (matchData.HumanBatting)
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("posIndex", indexRun);
                anim.SetTrigger("positive");
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("negIndex", indexRun);
                anim.SetTrigger("negative");
            }
        }
        else
        {
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("posIndex", indexRun);
                anim.SetTrigger("positive");
            }
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("negIndex", indexRun);
                anim.SetTrigger("negative");
            }
        }
    }

    /// <summary>
    /// Opposite of Runs: when the human side bats, the home group is unhappy and the away group
    /// pleased.
    /// </summary>
    public void Dot()
    {
        ResetTriggers();
        int indexRun = UnityEngine.Random.Range(1, 5);
        if (matchData.HumanBatting)
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("negIndex", indexRun);
                anim.SetTrigger("negative");
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("posIndex", indexRun);
                anim.SetTrigger("positive");
            }
        }
        else
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                anim.SetInteger("posIndex", indexRun);
                anim.SetTrigger("positive");
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                anim.SetInteger("negIndex", indexRun);
                anim.SetTrigger("negative");
            }
        }
    }

    private void ResetTriggers()
    {
        foreach (Animator anim in AnimatorHomeTeam)
        {
            anim.ResetTrigger("cheer");
            anim.ResetTrigger("idle");
            anim.ResetTrigger("positive");
            anim.ResetTrigger("negative");
            // Each animator is put back at its parent's origin and orientation, so every reaction
            // starts from the same spot.
            anim.transform.localPosition = Vector3.zero;
            anim.transform.localRotation = Quaternion.identity;
        }
        foreach (Animator anim in AnimatorAwayTeam)
        {
            anim.ResetTrigger("cheer");
            anim.ResetTrigger("idle");
            anim.ResetTrigger("positive");
            anim.ResetTrigger("negative");
            anim.transform.localPosition = Vector3.zero;
            anim.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Unlike the event methods, each animator here draws its own variant from 1 to 4. Any trigger
    /// other than the four handled names only clears the crowd's triggers.
    /// </summary>
    public void SetTrigger(string trigger)
    {
        ResetTriggers();
        int indexAnim = 0;
        float speed = 0.8f;

        if (trigger == "cheer")
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetTrigger("cheer");
                anim.speed = speed;
                speed = speed + 0.2f;
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("negIndex", indexAnim);
                anim.SetTrigger("negative");
            }
        }
        if (trigger == "idle")
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("idleIndex", indexAnim);
                anim.SetTrigger("idle");
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("idleIndex", indexAnim);
                anim.SetTrigger("idle");
            }
        }
        // Only the home group reacts to positive; the away group is left with its triggers
        // cleared.
        if (trigger == "positive")
        {            
            foreach (Animator anim in AnimatorHomeTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("posIndex", indexAnim);
                anim.SetTrigger("positive");
            }
        }
        // Negative is mirrored: the home group is unhappy and the away group positive.
        if (trigger == "negative")
        {
            foreach (Animator anim in AnimatorHomeTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("negIndex", indexAnim);
                anim.SetTrigger("negative");
            }
            foreach (Animator anim in AnimatorAwayTeam)
            {
                indexAnim = UnityEngine.Random.Range(1, 5);
                anim.SetInteger("posIndex", indexAnim);
                anim.SetTrigger("positive");
            }
        }
    }

}
