/*
 * Drives the GamePlay scene through each player-facing job, one test per job. Start or Play builds
 * a level from fresh PlayerPrefs, and the test then calls game and UI methods, moves or drives
 * objects, taps buttons and advances time with Wait. It then checks which objects are active,
 * component values, saved prefs and how many times a log line appears. Timed checks bracket an
 * event with two waits, one just short of it and one just past it, so an early or a late trigger
 * both fail. Repeated calls, such as extra hits or a second win, check that an effect happens only
 * once.
 */
using UnityEngine;
using Xunit;

/// <summary>One test for each job in shared/JOBS.md, numbered as there.</summary>
public class JobTests : Scene {
    [Fact]
    public void J01_StartLevel() {
        // Start rather than Play leaves the mission dialog open, so time is expected at 0.01;
        // healthLevel 1 is expected to give 65 health, and the coins pref appears as the Coins
        // text.
        Start(7, ("healthLevel", 1), ("coins", 1234));
        Assert.True(On("Level7"));
        Assert.Same(Game.levels.GetChild(6).GetComponent<LevelStats>(), Game.levelStats);
        Assert.True(On("Player"));
        // The player is placed on level 7's Start7 point, within Near's 0.05 per-axis tolerance.
        Near(O("Start7").transform.position, O("Player").transform.position);
        Assert.Same(O("PlayerView").transform, C<CameraSmoothFollow>("MainCamera").target);
        Assert.Same(O("Player"), C<bl_MiniMap>("Minimap").m_Target);
        Assert.True(On("MissionDialog"));
        Assert.Equal(Game.levelStats.levelInstruction, C<UnityEngine.UI.Text>("MissionText").text);
        Assert.Equal(0.01f, Time.timeScale);
        Assert.False(Game.TimerRef.stop);
        // The timer starts at 300 s; the range allows for the one 0.02 s frame that Start plays.
        Assert.InRange(Game.TimerRef.timeLeft, 299.9f, 300f);
        Assert.True(On("L7Objective1"));
        Assert.True(On("Car"));
        Near(new Vector3(5, 0, 10), O("Car").transform.position);
        Assert.Equal(65, Game.playerHealth);
        Assert.Equal(65, Game.HealthSlider.value);
        // Level 7 starts in bullet mode with a weapon active, unlike level 1 (see
        // RuleTests.LevelStartBranches).
        Assert.True(On("BulletMode"));
        Assert.True(Game.activeWeapon);
        Assert.Equal("1234", C<UnityEngine.UI.Text>("Coins").text);
        // Only the indicator for the saved health level is shown.
        Assert.True(On("HealthLevel1"));
        Assert.False(On("HealthLevel2"));
        Assert.False(On("StoryDialog"));
    }

    [Fact]
    public void J02_CloseMissionDialog() {
        Start(1);
        // Closing the dialog restores normal time from the 0.01 the level starts with.
        Game.DeActiveMissionDailog();
        Assert.False(On("MissionDialog"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void J03_PlayerHurtAndKilled() {
        Play(1, ("healthLevel", 2));
        // healthLevel 2 starts the player at 85: 85 - 30 = 55 on the slider.
        Game.ReducePlayerHealth(30);
        Assert.Equal(55, Game.HealthSlider.value);
        // 55 - 50 = 5 brings up the rewarded-video offer for more health, with time slowed to
        // 0.01.
        Game.ReducePlayerHealth(50);
        Assert.True(On("MoreHealthDialog"));
        Assert.Equal(0.01f, Time.timeScale);
        UI.ShowRewardedVideoForHealth();
        Wait(0.02f);
        Assert.Equal(50, Game.playerHealth);
        Assert.Equal(1, Time.timeScale);
        // 50 - 60 kills the player, and the second hit lands on a dead player: Dead is logged
        // once, the used offer is not shown again and the Shoot button hides.
        Game.ReducePlayerHealth(60);
        Game.ReducePlayerHealth(10);
        Assert.False(On("MoreHealthDialog"));
        Assert.Equal(1, Logged("Player animator: Dead"));
        Assert.False(On("Shoot"));
        // The lose dialog follows death by about 3 s: absent at 2.9 s, shown by 3.1 s.
        Wait(2.9f);
        Assert.False(On("LoseDialog"));
        Wait(0.2f);
        Assert.True(On("LoseDialog"));
    }

    [Fact]
    public void J04_HazardHurtsThePlayer() {
        Play(1, ("healthLevel", 3));
        // One frame at z -19 on the hazard costs 1000: 100 - 1000 = -900.
        Move("Player", 0, 0, -19);
        Wait(0.02f);
        Assert.Equal(100 - 1000, Game.playerHealth);
    }

    [Fact]
    public void J05_EnemyFiresWithinRange() {
        Play(1);
        // At z 15 the player is in Enemy1's range; over 2.5 s it fires three bullets, each with a
        // gun sound, and faces yaw 180 without tilting.
        Move("Player", 0, 0, 15);
        Wait(2.5f);
        Assert.Equal(3, Count("Bullet(Clone)"));
        Assert.Equal(3, Logged("Enemy1 plays GunSound"));
        Assert.True(C<Animator>("Enemy1").GetBool("Shoot"));
        Near(180, O("Enemy1").transform.eulerAngles.y);
        Near(0, O("Enemy1").transform.eulerAngles.x);
        // Back at z -15 the player is out of range: no new bullets in 2 s and Shoot clears, while
        // the three bullets still exist.
        Move("Player", 0, 0, -15);
        Wait(2);
        Assert.Equal(3, Count("Bullet(Clone)"));
        Assert.False(C<Animator>("Enemy1").GetBool("Shoot"));
    }

    [Fact]
    public void J06_EnemyKilledOnce() {
        Play(1);
        EnemyFireGrounded enemy = C<EnemyFireGrounded>("Enemy1");
        // Enemy1 starts at 100, so 60 leaves 40; the next two hits land on a dead enemy and must
        // not replay the death or add a blast.
        enemy.ReduceEnemyHealth(60);
        Assert.Equal(40, C<UnityEngine.UI.Slider>("Enemy1Health").value);
        enemy.ReduceEnemyHealth(60);
        enemy.ReduceEnemyHealth(60);
        Assert.Equal(1, Logged("Enemy1 animator: Dead"));
        Assert.False(On("Enemy1Canvas"));
        Assert.False(C<BoxCollider>("Enemy1").enabled);
        Assert.Equal(1, Count("Blast(Clone)"));
        // About 1 s after the kill the second objective appears; the enemy is destroyed about 2 s
        // later, after which its object compares false.
        Wait(1.1f);
        Assert.True(On("L1Objective2"));
        Wait(2);
        Assert.False(enemy.gameObject);
    }

    [Fact]
    public void J07_CarDestroyedOnce() {
        Play(8);
        CarDamage car = C<CarDamage>("Target3");
        // Two hits of 20 wreck Target3: one blast, the wreck animation, collider off and the car
        // unparented.
        car.ReduceCarHealth(20);
        car.ReduceCarHealth(20);
        Assert.Equal(1, Count("Blast(Clone)"));
        Assert.True(C<Animation>("Target3Wreck").isPlaying);
        Assert.False(C<BoxCollider>("Target3").enabled);
        Assert.Null(car.transform.parent);
        // Target3 is level 8's last target, so the timer stops about 1 s later and the car is gone
        // 2 s after that.
        Wait(1.1f);
        Assert.True(Game.TimerRef.stop);
        Wait(2);
        Assert.False(car.gameObject);
    }

    [Fact]
    public void J08_ObjectiveGivesWayToTheNext() {
        Play(1);
        C<EnemyFireGrounded>("Enemy1").ReduceEnemyHealth(100);
        // The next objective appears between 0.9 and 1.1 s after its target dies.
        Wait(0.9f);
        Assert.False(On("L1Objective2"));
        Wait(0.2f);
        Assert.True(On("L1Objective2"));
        // Destroying Target1 completes level 1: the timer stops and the win dialog follows about 3
        // s later.
        C<CarDamage>("Target1").ReduceCarHealth(100);
        Wait(1.1f);
        Assert.True(Game.TimerRef.stop);
        Wait(3);
        Assert.True(On("WinDialog"));
    }

    [Fact]
    public void J09_Win() {
        // Level 3 is the highest unlocked level, so the win unlocks 4; the second GameOver must
        // not pay or log again, so coins are 100 + 3000 = 3100.
        Play(3, ("UnlockLevels", 3), ("coins", 100));
        Game.GameOver(true);
        Game.GameOver(true);
        Assert.Equal(3100, PlayerPrefs.GetInt("coins"));
        Assert.Equal("YOU HAVE EARNED : 3000 CASH", C<UnityEngine.UI.Text>("WinText").text);
        Assert.True(On("WinDialog"));
        Assert.True(On("Next"));
        Assert.Equal(4, PlayerPrefs.GetInt("UnlockLevels"));
        Assert.Equal(1, Logged("GameManager plays WinSound"));
        Assert.False(C<AudioSource>("Music").enabled);
        // About 1 s after the result, the ad screen event and an interstitial are each logged
        // once.
        Wait(1.02f);
        Assert.Equal(1, Logged("ConsoliAds screen: Level Win: 3"));
        Assert.Equal(1, Logged("ConsoliAds interstitial 3"));
    }

    [Fact]
    public void J10_Lose() {
        Play(2);
        // A loss shows the lose dialog, plays the lose sound and disables music, then logs the ad
        // events about 1 s later.
        Game.GameOver(false);
        Assert.True(On("LoseDialog"));
        Assert.Equal(1, Logged("GameManager plays LoseSound"));
        Assert.False(C<AudioSource>("Music").enabled);
        Wait(1.02f);
        Assert.Equal(1, Logged("ConsoliAds screen: Level Lose: 2"));
        Assert.Equal(1, Logged("ConsoliAds interstitial 4"));
    }

    [Fact]
    public void J11_LevelTimer() {
        Play(5);
        // With 10.5 s left, the more-time offer appears within 0.6 s and time slows to 0.01.
        Game.TimerRef.StartTimer(10.5f);
        Wait(0.6f);
        Assert.True(On("MoreTimeDialog"));
        Assert.Equal(0.01f, Time.timeScale);
        // The video resets the timer to 60 s, and the lose dialog comes between 59.8 and 60 s
        // later.
        UI.ShowRewardedVideoForTime();
        Wait(0.02f);
        Assert.False(On("MoreTimeDialog"));
        Assert.InRange(Game.TimerRef.timeLeft, 59.9f, 60f);
        Wait(59.8f);
        Assert.False(On("LoseDialog"));
        Wait(0.2f);
        Assert.True(On("LoseDialog"));
    }

    [Fact]
    public void J12_PauseAndResume() {
        Play(2);
        // Pausing slows time to 0.001, not 0, disables the music and logs one interstitial;
        // resuming undoes each.
        UI.PauseGame();
        Assert.Equal(0.001f, Time.timeScale);
        Assert.False(C<AudioSource>("Music").enabled);
        Assert.True(On("PauseDialog"));
        Assert.Equal(1, Logged("ConsoliAds interstitial 2"));
        UI.ResumeGame();
        Assert.Equal(1, Time.timeScale);
        Assert.True(C<AudioSource>("Music").enabled);
        Assert.False(On("PauseDialog"));
    }

    [Fact]
    public void J13_ChangeScene() {
        Play(2);
        // From level 2, NextLevel saves 3 as the current level and opens the loading dialog.
        UI.NextLevel();
        Assert.True(On("LoadingDialog"));
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentLevel"));
        // The slider is held before the reload because the rebuilt scene replaces it.
        UnityEngine.UI.Slider slider = UI.loadingSlider;
        // The slider reads 0.5 after 0.04 s and 1 after 0.06 s, when GamePlay loads; Scene's load
        // hook rebuilds the scene, so a frame later the old slider is gone and level 3 is active.
        Wait(0.04f);
        Assert.Equal(0.5f, slider.value);
        Assert.True(On("LoadingDialog"));
        Wait(0.02f);
        Assert.Equal(1, slider.value);
        Assert.Equal("GamePlay", loadedScene);
        Wait(0.02f);
        Assert.False(slider.gameObject);
        Assert.True(On("Level3"));
        Assert.Same(Game.levels.GetChild(2).GetComponent<LevelStats>(), Game.levelStats);
    }

    [Fact]
    public void J14_BoardACar() {
        Play(1);
        // At (2, 0, 10) with yaw 90 the player faces +x toward the car 3 units away at (5, 0, 10),
        // so EnterCar shows after one frame.
        Move("Player", 2, 0, 10, 90);
        Wait(0.02f);
        // Boarding moves in steps of about 1 s: the Figure replaces the player at once, then the
        // enter animation, then the RCC camera with the figure seated, then control and car
        // controls.
        Press("EnterCar");
        Assert.False(On("Player"));
        Assert.False(On("WalkControls"));
        Assert.True(On("Figure"));
        Wait(1.05f);
        Assert.Equal(1, Logged("Figure animator: CarEnter"));
        Wait(1.05f);
        Assert.True(C<RCC_Camera>("MainCamera").enabled);
        Assert.Same(O("Car").transform, C<RCC_Camera>("MainCamera").playerCar);
        Assert.Same(O("CarSeat").transform, O("Figure").transform.parent);
        Assert.False(C<RCC_CarControllerV3>("Car").canControl);
        Wait(1.05f);
        Assert.True(C<RCC_CarControllerV3>("Car").canControl);
        Assert.True(On("CarControls"));
        Assert.Same(O("Car"), C<bl_MiniMap>("Minimap").m_Target);
        Near(O("CarSeat").transform.position, O("Figure").transform.position);
    }

    [Fact]
    public void J15_LeaveACar() {
        Play(1);
        Move("Player", 2, 0, 10, 90);
        Wait(0.02f);
        Press("EnterCar");
        Wait(3.1f);
        // ExitCar stays hidden while the car moves at 1 and shows once it stands still.
        Drive("Car", 1);
        Wait(0.02f);
        Assert.False(On("ExitCar"));
        Drive("Car", 0);
        Wait(0.02f);
        Press("ExitCar");
        Assert.Equal(1, Logged("Figure animator: ExitCar"));
        // About 4.6 s after exiting, the player reappears at the figure's x and z at height 1.3,
        // with walk controls, the follow camera and the minimap back.
        Wait(4.6f);
        Assert.True(On("Player"));
        Near(new Vector3(O("Figure").transform.position.x, 1.3f, O("Figure").transform.position.z), O("Player").transform.position);
        Assert.True(On("WalkControls"));
        Assert.True(C<UnityStandardAssets.Utility.SmoothFollow>("MainCamera").enabled);
        Assert.False(C<RCC_Camera>("MainCamera").enabled);
        Assert.Same(O("Player"), C<bl_MiniMap>("Minimap").m_Target);
        // Boarding again from the same spot shows the exit left the car enterable.
        Move("Player", 2, 0, 10, 90);
        Wait(0.02f);
        Press("EnterCar");
        Assert.False(On("Player"));
    }

    [Fact]
    public void J16_BoardTheTank() {
        // Boarding moves level 3 to its second objective and makes the tank the player transform,
        // the minimap target and, through TankView, the camera target.
        BoardTank();
        Assert.False(On("Player"));
        Assert.True(On("TankControls"));
        Assert.False(On("L3Objective1"));
        Assert.True(On("L3Objective2"));
        Assert.Same(O("Tank"), C<bl_MiniMap>("Minimap").m_Target);
        Assert.Same(O("Tank").transform, Game.player);
        Assert.True(C<CameraSmoothFollow>("MainCamera").enabled);
        Assert.Same(O("TankView").transform, C<CameraSmoothFollow>("MainCamera").target);
    }

    [Fact]
    public void J17_BoardTheHelicopter() {
        Play(4);
        // At (-7, 0, 0) with yaw -90 the player faces -x toward level 4's helicopter; boarding
        // enables its controller and hides the ladder.
        Move("Player", -7, 0, 0, -90);
        Wait(0.02f);
        Press("EnterHeli");
        Assert.True(On("HeliControls"));
        Assert.True(C<HeliController>("Heli").enabled);
        Assert.False(On("HeliLadder"));
        Assert.Same(O("Heli").transform, Game.player);
        Assert.Same(O("HeliView").transform, C<CameraSmoothFollow>("MainCamera").target);
    }

    [Fact]
    public void J18_CameraFollowsBehindAndAbove() {
        BoardTank();
        CameraSmoothFollow follow = C<CameraSmoothFollow>("MainCamera");
        // After 2 s the camera sits 6 behind and 3 above TankView, looking along +z: (10, 4, -6)
        // at yaw 0.
        Assert.Equal(6, follow.distance);
        Assert.Equal(3, follow.height);
        Assert.Equal(5, follow.damping);
        Wait(2);
        Near(new Vector3(10, 4, -6), follow.transform.position);
        Near(0, follow.transform.eulerAngles.y);
        // A hazard placed on the line from the view to the camera pulls the camera in front of it,
        // to (10, 1.5, -1), within one frame.
        Move("Hazard", 10, 2.5f, -3);
        Wait(0.02f);
        Near(new Vector3(10, 1.5f, -1), follow.transform.position);
    }

    [Fact]
    public void J19_TankDestroyed() {
        BoardTank();
        // The tank moves at 5 when blasted; of the two BlastPlayer calls, only one takes effect,
        // stopping it and leaving one blast.
        Drive("Tank", 5);
        Game.BlastPlayer();
        Game.BlastPlayer();
        Assert.False(C<TankController>("Tank").enabled);
        Assert.False(C<TankSound>("Tank").enabled);
        Assert.False(C<AudioSource>("Tank").enabled);
        Assert.Null(C<CameraSmoothFollow>("MainCamera").target);
        Assert.Equal(0, C<Rigidbody>("Tank").velocity.magnitude);
        Assert.Equal(1, Count("Blast(Clone)"));
        // Drag rises to 5 about 2 s later, and the lose dialog follows a second after.
        Wait(2.02f);
        Assert.Equal(5, C<Rigidbody>("Tank").drag);
        Wait(1);
        Assert.True(On("LoseDialog"));
    }

    [Fact]
    public void J20_BuyTheSuperCar() {
        Play(6, ("coins", 60000));
        // At (-8, 0, 10) facing +x on level 6 the buy offer opens; the car costs 50000: 60000 -
        // 50000 = 10000.
        Move("Player", -8, 0, 10, 90);
        Wait(0.02f);
        Assert.True(On("BuyDialog"));
        Assert.Equal("YOU HAVE: 60000 CASH", C<UnityEngine.UI.Text>("BuyText").text);
        Assert.Equal(0.01f, Time.timeScale);
        UI.BuyCarYes();
        Assert.Equal(10000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("super"));
        Assert.False(On("BuyDialog"));
        Wait(0.02f);
        // Entering the bought car moves level 6 to its second objective.
        Press("EnterCar");
        Assert.False(On("L6Objective1"));
        Assert.True(On("L6Objective2"));
    }

    [Fact]
    public void J21_CarSound() {
        Play(1);
        // At speed 10 the idle sound is off and the engine plays at pitch near 1.3; at 2 the idle
        // returns and the engine mutes.
        Drive("Car", 10);
        Wait(0.02f);
        Assert.False(On("CarIdle"));
        Assert.False(C<AudioSource>("Car").mute);
        Near(1.3f, C<AudioSource>("Car").pitch);
        Drive("Car", 2);
        Wait(0.02f);
        Assert.True(On("CarIdle"));
        Assert.True(C<AudioSource>("Car").mute);
    }

    [Fact]
    public void J22_Upgrades() {
        // From gun level 2 the upgrade costs 10000: 15000 - 10000 = 5000. The health upgrade is
        // then refused with 5000, leaving coins and level unchanged.
        Play(1, ("coins", 15000), ("gunLevel", 2), ("healthLevel", 1));
        UI.gunUpgrade();
        Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(3, PlayerPrefs.GetInt("gunLevel"));
        Assert.True(On("GunLevel3"));
        Assert.False(On("GunUpgrade"));
        Assert.Equal(1, Logged("GameManager plays BuySound"));
        UI.healthUpgrade();
        Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("healthLevel"));
        Assert.False(On("HealthLevel2"));
        Assert.Equal(1, Logged("GameManager plays NoMoneySound"));
    }

    [Fact]
    public void J23_HelpAndStoryDialogs() {
        Start(1);
        // Level 1 opens with the story dialog; dismissing story and help saves showHelp as 1.
        Assert.True(On("StoryDialog"));
        UI.StoryOK();
        UI.HelpOK();
        Assert.False(On("StoryDialog"));
        Assert.False(On("HelpDialog"));
        Assert.Equal(1, PlayerPrefs.GetInt("showHelp"));
    }

    [Fact]
    public void J24_RingSound() {
        Start(1);
        Game.PlayRingSound();
        Assert.Equal(1, Logged("GameManager plays Ring"));
    }
}
