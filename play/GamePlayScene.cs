// Builds the GamePlay scene as its scene file would: the objects, components and references that
// the scripts in src/ expect, with levels 1 to 10. Only public fields are set; the scripts set the
// rest themselves. Shared by play/ and the tests.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

/// <summary>
/// Build is the only public entry. The three tables below drive the per-level loop, and each helper
/// creates its objects with new GameObject, so the scene exists as soon as Build returns.
/// </summary>
public static class GamePlayScene {
    // Per level: the otherVehicles placed (by index), and each objective's targets, 'E' an enemy and
    // 'C' a target car; an empty objective is passed by boarding, or on level 10 by the cut-scene.
    static readonly string[] vehicles = { "0", "0", "02", "03", "0", "01", "0", "0", "0", "01" };
    /// <summary>
    /// Any letter other than 'E' builds a target car. The number of strings per level is the
    /// objective count, so level 2's "EE" is one objective holding two enemies, while level 1 has
    /// two objectives of one target each.
    /// </summary>
    static readonly string[][] objectives = {
        new[] { "E", "C" }, new[] { "EE" }, new[] { "", "E" }, new[] { "", "E" }, new[] { "E" },
        new[] { "", "E" }, new[] { "EC" }, new[] { "C" }, new[] { "E" }, new[] { "E", "" } };
    /// <summary>
    /// A vehicle always goes to the spot of its own index, whatever the level, so two levels that
    /// place the Tank put it at the same point.
    /// </summary>
    static readonly Vector3[] vehicleSpots = { new Vector3(5, 0, 10), new Vector3(-5, 0, 10), new Vector3(10, 0, 0), new Vector3(-10, 0, 0) };

    /// <summary>
    /// The parent is set before localPosition, so x, y and z count from the parent. SetActive runs
    /// before any component is added, so an object built inactive gets its components while already
    /// off.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true, float x = 0, float y = 0, float z = 0) {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// The component lives on a new object of the given name, so Add&lt;Text&gt;("Coins", canvas)
    /// yields a Text on an object named Coins under the canvas.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new() {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A clip here carries only its name, which is what an AudioSource logs when it plays one.
    /// </summary>
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    /// <summary>
    /// The view object sits one unit above its parent. heightDamping is 5 for all three views,
    /// while distance and height grow with the vehicle: 4 and 2 for the player, 6 and 3 for the
    /// tank, 8 and 4 for the helicopter.
    /// </summary>
    static void CamTarget(string name, Transform parent, float distance, float height) {
        CamStats stats = Add<CamStats>(name, parent);
        stats.transform.localPosition = new Vector3(0, 1, 0);
        stats.distance = distance; stats.height = height; stats.heightDamping = 5;
    }

    /// <summary>
    /// Layer 12 sets each door apart for any layer mask that includes bit 12 (4096). The box is
    /// thin along x, 0.2 by 3 by 1.5, and sits x units to the side of its parent.
    /// </summary>
    static void Door(string name, Transform parent, float x = 0) {
        BoxCollider door = Obj(name, parent, true, x).AddComponent<BoxCollider>();
        door.gameObject.layer = 12;
        door.size = new Vector3(0.2f, 3, 1.5f);
    }

    /// <summary>
    /// Returns an inactive car whose door collider is nested two levels down, under a Door child at
    /// x -1. Both cars name that collider DoorColliderCar, so a lookup by name finds the first
    /// car's. The car's own AudioSource is separate from the one on its Idle child.
    /// </summary>
    static Transform Car(string name) {
        GameObject car = Obj(name, null, false);
        Door("DoorColliderCar", Obj(name + "Door", car.transform, true, -1).transform);
        Obj(name + "EnterPoint", car.transform, true, -1.5f);
        Obj(name + "Seat", car.transform, true, -0.4f, 0.5f);
        car.AddComponent<RCC_CarControllerV3>();
        car.AddComponent<AudioSource>();
        CarSound sound = car.AddComponent<CarSound>();
        sound.rb = car.AddComponent<Rigidbody>();
        sound.idleAudio = Add<AudioSource>(name + "Idle", car.transform).gameObject;
        return car.transform;
    }

    /// <summary>
    /// Every reference is assigned here before any frame runs, both at start-up and after a scene
    /// load empties the engine, so the scripts' OnEnable and Start, sent on the next Engine.Frame,
    /// find them set.
    /// </summary>
    public static void Build() {
        // GameManager, UIManager1, CarEnterAnimation and Timer share one object, so GetComponent
        // on any of them finds the others.
        GameObject manager = Obj("GameManager");
        GameManager game = manager.AddComponent<GameManager>();
        UIManager1 ui = manager.AddComponent<UIManager1>();
        CarEnterAnimation enter = manager.AddComponent<CarEnterAnimation>();
        // Timer gets no values here; it stays stopped until StartTimer is called.
        manager.AddComponent<Timer>();
        manager.AddComponent<AudioSource>();

        GameObject player = Obj("Player");
        player.tag = "Player";
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        // The ray point is a child half a unit ahead of the player on z, so it moves with the
        // player.
        enter.rayCastPoint = Obj("RayPoint", player.transform, true, 0, 0, 0.5f).transform;
        CamTarget("PlayerView", player.transform, 4, 2);
        // GameManager and CarEnterAnimation hold the same player Transform, as they do the
        // camera's below.
        game.player = enter.player = player.transform;
        // The figure is a separate inactive root object with only an Animator, not a child of the
        // player.
        enter.dumyAnimationMan = Add<Animator>("Figure", null, false).transform;

        GameObject cam = Obj("MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<SmoothFollow>();
        // Of the three follow scripts only SmoothFollow starts enabled; CameraSmoothFollow and
        // RCC_Camera are added switched off.
        cam.AddComponent<CameraSmoothFollow>().enabled = false;
        cam.AddComponent<RCC_Camera>().enabled = false;
        game.mainCam = enter.mainCam = cam.transform;
        game.miniMap = Add<bl_MiniMap>("Minimap");

        // Tank and helicopter are built inactive like the cars, but without EnterPoint or Seat
        // children. Their door colliders sit directly on them, at x -1.5 for the tank and 1.5 for
        // the helicopter.
        GameObject tank = Obj("Tank", null, false);
        CamTarget("TankView", tank.transform, 6, 3);
        Door("DoorColliderTank", tank.transform, -1.5f);
        tank.AddComponent<TankController>();
        tank.AddComponent<TankSound>();
        tank.AddComponent<AudioSource>();
        tank.AddComponent<Rigidbody>();
        GameObject heli = Obj("Heli", null, false);
        CamTarget("HeliView", heli.transform, 8, 4);
        Obj("HeliLadder", heli.transform);
        Door("DoorColliderHeli", heli.transform, 1.5f);
        // The helicopter's controller starts disabled on top of its object being inactive.
        heli.AddComponent<HeliController>().enabled = false;
        heli.AddComponent<Rigidbody>();
        // This order fixes the indices the vehicles table uses: 0 Car, 1 SuperCar, 2 Tank, 3 Heli.
        game.otherVehicles = new[] { Car("Car"), Car("SuperCar"), tank.transform, heli.transform };

        // A 4-unit box 20 units behind the origin on z, away from the level starts, which lie on
        // the x axis.
        GameObject hazard = Obj("Hazard", null, true, 0, 0, -20);
        hazard.AddComponent<DestroyPlayer>();
        hazard.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);

        // Blast and Bullet are inactive roots. The blast is shared by GameManager, every enemy and
        // every target car, while the bullet goes only to the enemies.
        GameObject blast = Obj("Blast", null, false), bullet = Obj("Bullet", null, false);
        game.blast = blast;
        game.friendInCar = Obj("Friend", null, false);
        game.ringSound = Clip("Ring");

        // The screen: dialogs, texts, sliders and the control groups with their buttons.
        Transform canvas = Obj("Canvas").transform;
        // The mission dialog starts hidden with its text as a child, so the text is off in the
        // hierarchy until the dialog is shown.
        game.missionDailog = Obj("MissionDialog", canvas, false);
        game.missionText = Add<Text>("MissionText", game.missionDailog.transform);
        game.HealthSlider = Add<Slider>("HealthSlider", canvas);
        // maxValue must come first: a Slider clamps value to its range, whose maximum starts at 1,
        // so setting the value to 100 earlier would leave it at 1.
        game.HealthSlider.maxValue = 100;
        // The chained assignment gives the health field and the slider the same 100.
        game.HealthSlider.value = game.playerHealth = 100;
        ui.LoadingDailog = Obj("LoadingDialog", canvas, false).transform;
        ui.loadingSlider = Add<Slider>("LoadingSlider", ui.LoadingDailog);
        ui.pauseDailog = Obj("PauseDialog", canvas, false).transform;
        ui.gameLoseDailog = Obj("LoseDialog", canvas, false).transform;
        ui.gameWinDailog = Obj("WinDialog", canvas, false).transform;
        Add<Text>("WinTitle", ui.gameWinDailog).text = "YOU WIN";
        Add<Text>("WinText", ui.gameWinDailog);
        ui.nextBtn = Obj("Next", ui.gameWinDailog);
        // HelpDialog is the only dialog built active; every other dialog starts hidden.
        ui.helpDailog = Obj("HelpDialog", canvas).transform;
        ui.storyDailog = Obj("StoryDialog", canvas, false).transform;
        // CarEnterAnimation and UIManager1 share the buy dialog; BuyYes and BuyNo are bare objects
        // with no components.
        ui.carBuyDailog = enter.buyDailog = Obj("BuyDialog", canvas, false).transform;
        Obj("BuyYes", ui.carBuyDailog);
        Obj("BuyNo", ui.carBuyDailog);
        Add<Text>("BuyText", ui.carBuyDailog);
        ui.noCashDailog = Obj("NoCashDialog", canvas, false).transform;
        ui.moreTimeDailog = Obj("MoreTimeDialog", canvas, false).transform;
        ui.moreHealthDailog = Obj("MoreHealthDialog", canvas, false).transform;
        ui.coinsText = Add<Text>("Coins", canvas);
        // Each upgrade level has its own marker, and all three start hidden.
        ui.gunLevels = new[] { Obj("GunLevel1", canvas, false), Obj("GunLevel2", canvas, false), Obj("GunLevel3", canvas, false) };
        ui.healthLevels = new[] { Obj("HealthLevel1", canvas, false), Obj("HealthLevel2", canvas, false), Obj("HealthLevel3", canvas, false) };
        ui.gunUpgradeBtn = Obj("GunUpgrade", canvas);
        ui.healthUpgradeBtn = Obj("HealthUpgrade", canvas);
        ui.gameWin = Clip("WinSound"); ui.gameLose = Clip("LoseSound");
        ui.buyUpgrade = Clip("BuySound"); ui.notEnoughMoney = Clip("NoMoneySound");
        ui.stopAudios = new[] { Add<AudioSource>("Music") };

        // The enter buttons are built hidden inside the active WalkControls, so Program's press
        // command refuses them until a script shows them. ExitCar needs both itself and
        // CarControls shown.
        enter.playerControlles = Obj("WalkControls", canvas);
        enter.carEnterButton = Obj("EnterCar", enter.playerControlles.transform, false);
        enter.tankEnterButton = Obj("EnterTank", enter.playerControlles.transform, false);
        enter.heliEnterButton = Obj("EnterHeli", enter.playerControlles.transform, false);
        game.bulletModeBtnPlayer = Obj("BulletMode", enter.playerControlles.transform);
        game.missleBtnPlayer = Obj("Missile", enter.playerControlles.transform);
        enter.commonControlles = Obj("CommonControls", canvas);
        game.disableShoot = new[] { Obj("Shoot", enter.commonControlles.transform) };
        enter.carControlles = Obj("CarControls", canvas, false);
        enter.carExitButton = Obj("ExitCar", enter.carControlles.transform, false);
        enter.tankControlles = Obj("TankControls", canvas, false);
        enter.heliControlles = Obj("HeliControls", canvas, false);
        enter.useDoorAxis = DoorAxis.Yaxis;
        enter.doorOpenSound = Clip("DoorOpenSound"); enter.doorCloseSound = Clip("DoorCloseSound");

        game.levels = Obj("Levels").transform;
        // The counters run across all levels, so names are unique in the scene: ten enemies,
        // Enemy1 to Enemy10, and three targets, Target1 to Target3.
        int enemies = 0, cars = 0;
        for (int level = 1; level <= 10; level++) {
            // Each level object starts inactive, and so do the objectives below it.
            LevelStats stats = Add<LevelStats>("Level" + level, game.levels, false);
            // Counts objectives, not targets: level 2 reads "Mission 2: complete 1 objectives".
            stats.levelInstruction = "Mission " + level + ": complete " + objectives[level - 1].Length + " objectives";
            // Level 1 is worth 1000 points and level 10 is worth 10000.
            stats.levelPoints = 1000 * level;
            // The start is a child at local x = level. The level object sits at the origin, so
            // level 4 starts at (4, 0, 0).
            stats.playerStartingPos = Obj("Start" + level, stats.transform, true, level).transform;
            stats.otherVehiclePos = new Transform[vehicles[level - 1].Length];
            for (int i = 0; i < stats.otherVehiclePos.Length; i++) {
                // Subtracting '0' turns a digit character into its number: in level 6's "01", '1'
                // gives 1, the SuperCar.
                int index = vehicles[level - 1][i] - '0';
                // Each spot is named by its vehicle index. Its world position is set after
                // parenting, so it lands on vehicleSpots[index] whatever the parent.
                stats.otherVehiclePos[i] = Obj(index.ToString(), stats.transform).transform;
                stats.otherVehiclePos[i].position = vehicleSpots[index];
            }
            // An empty string still gives an objective object, only with no targets under it, as
            // on levels 3, 4, 6 and 10.
            stats.levelObjectives = new GameObject[objectives[level - 1].Length];
            for (int o = 0; o < stats.levelObjectives.Length; o++) {
                // Objectives are numbered per level from 1, such as L7Objective1, and all start
                // inactive.
                Transform objective = (stats.levelObjectives[o] = Obj("L" + level + "Objective" + (o + 1), stats.transform, false)).transform;
                string targets = objectives[level - 1][o];
                for (int t = 0; t < targets.Length; t++) {
                    if (targets[t] == 'E') {
                        // The pre-increment numbers the first enemy 1, and the Gun, Canvas and
                        // Health names below reuse that number. Enemies stand 30 units ahead on z
                        // and 5 apart on x by position in the string, so level 2's two stand at x
                        // 0 and 5.
                        GameObject body = Obj("Enemy" + ++enemies, objective, true, 5 * t, 0, 30);
                        body.AddComponent<Animator>();
                        body.AddComponent<AudioSource>();
                        body.AddComponent<BoxCollider>();
                        EnemyFireGrounded enemy = body.AddComponent<EnemyFireGrounded>();
                        enemy.bullet = bullet;
                        enemy.blast = blast;
                        enemy.useBlastOnDeath = true;
                        // The gun point is one unit up and one unit ahead of the enemy's body.
                        enemy.bulletSpawnLocation = Obj("Enemy" + enemies + "Gun", body.transform, true, 0, 1, 1).transform;
                        enemy.fireRate = enemy.fireRateSound = 1;
                        enemy.gunSound = Clip("GunSound");
                        enemy.maxRange = 400;
                        enemy.mainCanvas = Obj("Enemy" + enemies + "Canvas", body.transform, true, 0, 2);
                        enemy.healthSlider = Add<Slider>("Enemy" + enemies + "Health", enemy.mainCanvas.transform);
                        // As with the player's slider, maxValue is set before value, or the 100
                        // would be clamped to 1.
                        enemy.healthSlider.maxValue = 100;
                        enemy.healthSlider.value = enemy.enemyHealth = 100;
                    }
                    else {
                        // Target cars stand 20 units to the left and 20 units ahead, plus 5 per
                        // position in the string: level 7's "EC" puts its car at (-20, 0, 25).
                        GameObject body = Obj("Target" + ++cars, objective, true, -20, 0, 20 + 5 * t);
                        body.AddComponent<BoxCollider>();
                        body.AddComponent<CarDamage>().blast = blast;
                        // Each target car carries a child named after it with Wreck, holding an
                        // Animation.
                        Add<Animation>("Target" + cars + "Wreck", body.transform);
                    }
                }
            }
        }
    }
}
