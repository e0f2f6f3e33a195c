/*
 * Boots the game in a fresh save folder with the shipped resources, then checks the opening scene,
 * the team-select screen and the loaded table sizes.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameManagerOpensTheMenuSceneWithTheShippedTables()
    {
        TestGame.Start();

        Assert.IsType<SceneStructure>(SceneManager.Instance.CurrentScene);
        Assert.True(TestGame.Find<ScreenTeamSelectTournament>().Enabled);
        Assert.Equal(8, PlayerDatabase.Instance.Teams.Length);
        Assert.All(PlayerDatabase.Instance.Teams, team => Assert.All(team.Players, side => Assert.Equal(11, side.Count)));
        // Only fixtures that are present and have a name are counted.
        Assert.Equal(35, TournamentDatabase.Instance.TournamentBase[(int)Gender.Male].Count(m => m != null && m.Name != null));
        Assert.Equal(59, TournamentDatabase.Instance.TournamentBase[(int)Gender.Female].Count(m => m != null && m.Name != null));
    }
}
