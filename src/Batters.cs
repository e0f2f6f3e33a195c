/*
 * Creates the two batsmen and fans control calls out to both of them. Load must run first because
 * it sets the Ball and fills the Batsmen array, which every other method indexes. Before each
 * innings and each delivery, the striker is looked up again from the current match data in the
 * profile. The striker flag on the two batsmen and the Striker field are kept in step from that
 * lookup.
 */
using UnityEngine;

public class Batters : MonoBehaviour {
    public GameObject PrefabBatsman;
    public SceneGameplay SceneGameplay;
    public Batsman Striker;
    public int RunsRemaining;


    public Batsman[] Batsmen { get; set; }
    Ball Ball { get; set; }

    // --------------------------------------------

    public void PreDeliveryReset()
    {
        // The striker flags are refreshed before each batsman resets, so each reset sees the
        // up-to-date role.
        UpdateStrikerFromMatchData();

        for (int i = 0; i < Batsmen.Length; i++)
        {
            Batsman batsman = Batsmen[i];
            batsman.PreDeliveryReset();
        }
    }

    public void StartBatting()
    {
        for (int i = 0; i < Batsmen.Length; i++)
        {
            Batsman batsman = Batsmen[i];
            batsman.StartBatting();
        }
    }

    void UpdateStrikerFromMatchData()
    {
        var pm = ProfileManager.Instance;
        var profile = pm.Profile;
        var matchData = profile.GetCurrentMatchData();
        var battingTeam = matchData.BattingTeam;
        int strikerIndex = battingTeam.BatsmanAtCreaseIndex;
        // The non-striker is the other of the two slots: index 0 gives 1, and 1 gives 0. This
        // assumes BatsmanAtCreaseIndex is 0 or 1, because Batsmen only has two entries.
        int nonStrikerIndex = (strikerIndex + 1) % 2;

        Batsmen[strikerIndex].Striker = true;
        Batsmen[nonStrikerIndex].Striker = false;
        Striker = Batsmen[strikerIndex];
    }

    void CreateBatter(int index)
    {
        GameObject go = GameObject.Instantiate(PrefabBatsman);
        Batsman batsman = go.GetComponent<Batsman>();
        // Ball is copied into each batsman here, so Load has to assign Ball before it calls
        // CreateBatter.
        batsman.Ball = Ball;
        Batsmen[index] = batsman;
    }

    #region AppControl
    public void Load()
    {
        Ball = SceneGameplay.Ball;

        Batsmen = new Batsman[2];
        for (int i = 0; i < 2; i++)
        {
            CreateBatter(i);
        }
    }

    public void InitialiseInnings(bool ai)
    {
        UpdateStrikerFromMatchData();

        Batsmen[0].InitialiseInnings(ai);
        Batsmen[1].InitialiseInnings(ai);
    }

    public void CustomUpdate()
    {
        Batsmen[0].CustomUpdate();
        Batsmen[1].CustomUpdate();
    }

    #endregion

    public void Run(int runs)
    {
        Batsmen[0].Run(runs);
        Batsmen[1].Run(runs);
    }

    public void StopRunning()
    {
        Batsmen[0].StopRunning();
        Batsmen[1].StopRunning();
    }

    public bool Running()
    {
        // This is true while at least one of the two batsmen is still running.
        return Batsmen[0].Running() || Batsmen[1].Running();
    }

    public void WalkOff()
    {
        Batsmen[0].BatsmanOut();
        Batsmen[1].BatsmanOut();
    }

    public void ResetDeliveryMemory()
    {
        Batsmen[0].ResetDeliveryMemory();
        Batsmen[1].ResetDeliveryMemory();
    }
}
