/*
 * Checks ProfileManager's save file and Profile's best-figure tracking. Each test gets its own
 * save folder through TestGame.Setup before a manager is created, so a second manager on the same
 * folder acts like the next start loading the earlier save.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    private static ProfileManager StartProfileManager(string save)
    {
        // Setup must run before AddComponent so that the new manager loads from, and saves to,
        // this folder.
        TestGame.Setup(save);
        return new GameObject("ProfileManager").AddComponent<ProfileManager>();
    }

    [Fact]
    public void TheProfileIsSavedScrambledAndLoadedAtTheNextStart()
    {
        string save = TestGame.NewSaveFolder();
        ProfileManager manager = StartProfileManager(save);
        manager.Profile.FavouriteTeamIndex = 5;
        manager.Profile.MusicEnabled = false;
        manager.Save(manager.Profile);

        string file = File.ReadAllText(Path.Combine(save, "Profile0.save"));
        // The field name must not appear in the file's text, so the profile is not stored as
        // readable JSON.
        Assert.DoesNotContain("FavouriteTeamIndex", file);

        Profile loaded = StartProfileManager(save).Profile;
        Assert.Equal(5, loaded.FavouriteTeamIndex);
        Assert.False(loaded.MusicEnabled);
    }

    [Theory]
    [InlineData("not a save file")]
    [InlineData("{\"FavouriteTeamIndex\":3,\"BestFigures\":null}")]
    public void ABadOrOldSaveGivesAFreshProfile(string json)
    {
        string save = TestGame.NewSaveFolder();
        Directory.CreateDirectory(save);
        // The text goes through Crypt's XOR routine with this key before it is written. The first
        // case is not JSON at all, and the second is JSON whose BestFigures is null.
        File.WriteAllText(Path.Combine(save, "Profile0.save"), Crypt.SimpleXOREncryptionDecryption(json, 130));

        Profile profile = StartProfileManager(save).Profile;

        // Either bad file gives a fresh profile with no favourite (-1) that still passes IsValid.
        Assert.Equal(-1, profile.FavouriteTeamIndex);
        Assert.True(profile.IsValid());
    }

    [Fact]
    public void BestFiguresAreKeptPerDifficultyAndOvers()
    {
        var profile = new Profile();
        // The human is team 1 and bats second, so batting figures come from team 1 (41 for 2) and
        // bowling figures from team 0's 40.
        var match = new MatchData { MaxOversChosen = 5, HumanTeamIndex = 1, TeamBattingFirstIndex = 0 };
        match.Teams[0].Score = 40;
        match.Teams[0].ValidBallsFaced = 30;
        match.Teams[1].Score = 41;
        match.Teams[1].Wickets = 2;
        match.Teams[1].ValidBallsFaced = 20;

        profile.MatchOptions.Difficulty = Difficulty.Legend;
        profile.UpdateBest(match);
        profile.MatchOptions.Difficulty = Difficulty.Easy;
        match.Teams[1].Score = 10;
        // The Easy run's 10 is read back from the Normal slot below. The Legend slot keeps 41, and
        // Pro is never written, so its InningsCompleted stays 0.
        profile.UpdateBest(match);

        Assert.Equal(41, profile.BestFigures[(int)Difficulty.Legend, 1].BattingScore);
        Assert.Equal(2, profile.BestFigures[(int)Difficulty.Legend, 1].BattingWickets);
        Assert.Equal(40, profile.BestFigures[(int)Difficulty.Legend, 1].BowlingScore);
        Assert.Equal(10, profile.BestFigures[(int)Difficulty.Normal, 1].BattingScore);
        Assert.Equal(0, profile.BestFigures[(int)Difficulty.Pro, 1].InningsCompleted);
    }
}
