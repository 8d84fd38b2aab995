/*
 * Checks the rules behind the jobs with the same Scene helpers. These cover level-start choices,
 * unlock limits, ad gating, one-time offers, vehicle death, multi-target objectives, the level 10
 * cut scene, the buy offer's rearm delay, enemies stopping after defeat and the enter button's
 * facing test.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : Scene {
    [Fact]
    public void LevelStartBranches() {
        // With healthLevel 3 the player starts at 100; level 1 has no bullet mode but shows the
        // story, and SuperCar stays Untagged until level 10 tags it Player.
        Start(1, ("healthLevel", 3));
        Assert.False(On("BulletMode"));
        Assert.False(Game.activeWeapon);
        Assert.True(On("StoryDialog"));
        Assert.Equal(100, Game.playerHealth);
        Assert.Equal("Untagged", O("SuperCar").tag);
        Start(10);
        Assert.Equal("Player", O("SuperCar").tag);
    }

    [Fact]
    public void LevelUnlocksOnlyFromTheHighestAndNotPastTen() {
        Play(2, ("UnlockLevels", 5));
        // A win on level 2 with 5 unlocked leaves 5, since only the highest unlocked level unlocks
        // more; level 10 neither goes past 10 nor shows Next.
        Game.GameOver(true);
        Assert.Equal(5, PlayerPrefs.GetInt("UnlockLevels"));
        Play(10, ("UnlockLevels", 10));
        Game.GameOver(true);
        Assert.Equal(10, PlayerPrefs.GetInt("UnlockLevels"));
        Assert.False(On("Next"));
    }

    [Fact]
    public void RemovedAdsShowNoInterstitial() {
        // With RemoveAds set, pause and win still log the ad screen but no interstitial.
        Play(3, ("RemoveAds", 1));
        UI.PauseGame();
        UI.ResumeGame();
        Game.GameOver(true);
        Wait(1.02f);
        Assert.Equal(1, Logged("ConsoliAds screen: Level Win: 3"));
        Assert.DoesNotContain(Debug.lines, l => l.StartsWith("ConsoliAds interstitial"));
    }

    [Fact]
    public void OffersComeOnceAndOnlyWithAnAdReady() {
        Play(5);
        // With no ad ready the health offer is skipped; once ready it appears on the next hit, and
        // after a refusal it is not made again; the time offer likewise comes once.
        Advertisement.ready = false;
        Game.ReducePlayerHealth(95);
        Assert.False(On("MoreHealthDialog"));
        Advertisement.ready = true;
        Game.ReducePlayerHealth(1);
        Assert.True(On("MoreHealthDialog"));
        UI.RewardedVideoNo();
        Assert.False(On("MoreHealthDialog"));
        Assert.Equal(1, Time.timeScale);
        Game.ReducePlayerHealth(1);
        Assert.False(On("MoreHealthDialog"));
        Game.TimerRef.StartTimer(10.1f);
        Wait(0.2f);
        Assert.True(On("MoreTimeDialog"));
        UI.RewardedVideoNo();
        Game.TimerRef.StartTimer(10.1f);
        Wait(0.2f);
        Assert.False(On("MoreTimeDialog"));
    }

    [Fact]
    public void VehicleDeathBlowsUpAndBlastPlayerRunsNotAfterIt() {
        BoardTank();
        // In the tank, lethal damage blows up the vehicle instead of killing the player, and a
        // later BlastPlayer adds nothing and leaves the controller on.
        Game.ReducePlayerHealth(1000);
        Assert.Equal(1, Count("Blast(Clone)"));
        Assert.Equal(0, Logged("Player animator: Dead"));
        Game.BlastPlayer();
        Assert.True(C<TankController>("Tank").enabled);
        Assert.Equal(1, Count("Blast(Clone)"));
    }

    [Fact]
    public void ObjectiveWaitsForItsLastTarget() {
        Play(2);
        // Level 2's timer runs until both Enemy2 and Enemy3 are dead.
        C<EnemyFireGrounded>("Enemy2").ReduceEnemyHealth(100);
        Wait(1.1f);
        Assert.True(On("L2Objective1"));
        Assert.False(Game.TimerRef.stop);
        C<EnemyFireGrounded>("Enemy3").ReduceEnemyHealth(100);
        Wait(1.1f);
        Assert.True(Game.TimerRef.stop);
    }

    [Fact]
    public void LevelTenCutSceneThenTheWin() {
        Play(10);
        // Killing Enemy10 turns the main camera off for a cut scene of about 4 s; then the friend
        // appears, the timer stops and the win follows.
        C<EnemyFireGrounded>("Enemy10").ReduceEnemyHealth(100);
        Wait(1.05f);
        Assert.False(C<Camera>("MainCamera").enabled);
        Assert.True(On("L10Objective2"));
        Wait(4.05f);
        Assert.True(C<Camera>("MainCamera").enabled);
        Assert.True(On("Friend"));
        Assert.False(On("L10Objective2"));
        Assert.True(Game.TimerRef.stop);
        Wait(3.1f);
        Assert.True(On("WinDialog"));
    }

    [Fact]
    public void BuyDialogOpensOnceUntilRearmedAndNeedsTheCash() {
        Play(6, ("coins", 100));
        // Refusing the offer rearms it after about 5 s; with 100 coins, buying opens the no-cash
        // dialog and changes nothing, and closing it restores time and rearms again.
        Move("Player", -8, 0, 10, 90);
        Wait(0.02f);
        UI.BuyCarNo();
        Wait(4.9f);
        Assert.False(On("BuyDialog"));
        Wait(0.2f);
        Assert.True(On("BuyDialog"));
        UI.BuyCarYes();
        Assert.True(On("NoCashDialog"));
        Assert.Equal(100, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("super"));
        UI.NoCashOK();
        Assert.False(On("BuyDialog"));
        Assert.False(On("NoCashDialog"));
        Assert.Equal(1, Time.timeScale);
        Wait(5.1f);
        Assert.True(On("BuyDialog"));
    }

    [Fact]
    public void EnemyStopsOnceTheGameIsOver() {
        Play(1);
        Move("Player", 0, 0, 15);
        Wait(0.5f);
        // Once the player dies and refuses the video, Enemy1 stops: one bullet remains and Shoot
        // is off.
        Game.ReducePlayerHealth(1000);
        UI.RewardedVideoNo();
        Wait(2);
        Assert.Equal(1, Count("Bullet(Clone)"));
        Assert.False(C<Animator>("Enemy1").GetBool("Shoot"));
    }

    [Fact]
    public void RayMissHidesTheEnterButtons() {
        Play(1);
        // The enter button depends on what the player faces: facing +x it shows, facing -x from
        // the same spot it hides.
        Move("Player", 2, 0, 10, 90);
        Wait(0.02f);
        Assert.True(On("EnterCar"));
        Move("Player", 2, 0, 10, -90);
        Wait(0.02f);
        Assert.False(On("EnterCar"));
    }
}
