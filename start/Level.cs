// The level, scene 0: what a Unity scene would hold, built from the classes of src/ as plain data in code.
// The track runs along +z; the ground's top is at y 0; UI positions are screen pixels from the centre of a
// 1080 x 1920 screen. Tests build their own small arrangements from the same pieces.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each builder makes one object with a fixed set of components and returns it, so callers can set
/// the fields that differ; Build puts them together into scene 0.
/// </summary>
public static class Level
{
    /// <summary>
    /// Obstacle puts its objects on this layer, and EnemySensorPrefab's mask is 1 &lt;&lt; 8 = 256,
    /// so that sensor's mask selects only objects made by Obstacle.
    /// </summary>
    public const int ObstacleLayer = 8;
    /// <summary>
    /// BuildUI copies this into PaymentCtrl.realUrl while the scene is being built, so it has to be
    /// set before Build runs or a scene loads.
    /// </summary>
    public static string paymentUrl = "";

    /// <summary>
    /// SetParent with false keeps the local values, so the position is taken relative to the
    /// parent. When no scale is given, the transform keeps the scale it was created with.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, Vector3 position, Vector3? scale = null)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        if (scale.HasValue) g.transform.localScale = scale.Value;
        return g;
    }

    public static T Collider<T>(GameObject g, bool trigger) where T : Collider
    {
        var c = g.AddComponent<T>();
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// Each call makes a new Material named by the string, so objects never share a material
    /// instance through this helper.
    /// </summary>
    public static MeshRenderer Mesh(GameObject g, string material)
    {
        var r = g.AddComponent<MeshRenderer>();
        r.material = new Material(material);
        return r;
    }

    /// <summary>A legacy Animation with blank clips: the first is the default clip, played by Play().</summary>
    public static Animation Anim(GameObject g, params string[] clips)
    {
        // Playing is left off so that nothing runs until a script asks for it.
        var a = g.AddComponent<Animation>();
        a.playAutomatically = false;
        // Clips are added last to first, and each one is assigned to a.clip as it is added, so the
        // clip left as default is the one for clips[0]. For example, Anim(head, "Wiggle",
        // "ScaleUpDown") adds ScaleUpDown and then Wiggle, and Wiggle is what Play() starts.
        for (int i = clips.Length - 1; i >= 0; i--)
        {
            a.clip = new AnimationClip();
            a.AddClip(a.clip, clips[i]);
        }
        return a;
    }

    public static GameObject UI(string name, Transform parent, float x, float y, float width = 0, float height = 0)
    {
        // Listing RectTransform in the constructor gives the object a RectTransform in place of a
        // plain Transform, which the cast on the next line depends on.
        var g = new GameObject(name, typeof(RectTransform));
        var r = (RectTransform)g.transform;
        if (parent != null) r.SetParent(parent, false);
        r.anchoredPosition = new Vector2(x, y);
        // A width and height of 0 by default leave the element with a position but no size.
        r.sizeDelta = new Vector2(width, height);
        return g;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text = "")
    {
        var t = UI(name, parent, x, y).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Panel(string name, Transform parent, bool active = false)
    {
        // The panel is full screen, 1080 x 1920 at the parent's centre, and starts hidden unless
        // active is passed.
        var image = UI(name, parent, 0, 0, 1080, 1920).AddComponent<Image>();
        image.gameObject.SetActive(active);
        return image;
    }

    public static Button Button(string name, Transform parent, float x, float y, string label, UnityAction onClick = null)
    {
        // Every button is 300 x 120, with its Image and Button on the same object.
        var g = UI(name, parent, x, y, 300, 120);
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        // The listener is optional, so callers such as the free-upgrade button can add their
        // listeners afterwards.
        if (onClick != null) b.onClick.AddListener(onClick);
        // The label must stay the button's first child, because BuildUI reads btn_getX5's label
        // through GetChild(0).
        Text(name + "Label", g.transform, 0, 0, label);
        return b;
    }

    public static GameObject HeadPrefab()
    {
        // The head is taken out of the scene straight away, so only copies of it take part in the
        // game.
        var head = Engine.Prefab(Obj("Head", null, Vector3.zero));
        Mesh(head, "SnakeHead");
        // The trigger capsule is 1 high.
        Collider<CapsuleCollider>(head, true).height = 1;
        head.AddComponent<Rigidbody>();
        head.AddComponent<HeadOfSnake>().enemyHorizontalSpeed = 5;
        // Wiggle is the default clip.
        Anim(head, "Wiggle", "ScaleUpDown");
        Mesh(Obj("Eyes", head.transform, new Vector3(0, 0.3f, 0.3f)), "Eyes");
        // The label sits 1.5 above the head, faces the main camera through LookAtMainCamera, and
        // holds the bubble with the count and an arrow below it.
        var label = Obj("Label", head.transform, new Vector3(0, 1.5f, 0));
        label.AddComponent<LookAtMainCamera>();
        var bubble = Obj("Bubble", label.transform, Vector3.zero);
        bubble.AddComponent<Image>();
        var count = Obj("Count", bubble.transform, Vector3.zero);
        // The TextMeshProUGUI is added to the same Count object before it is handed to
        // BodyCountTextSnake.countText.
        count.AddComponent<BodyCountTextSnake>().countText = count.AddComponent<TextMeshProUGUI>();
        Obj("Arrow", label.transform, new Vector3(0, -0.5f, 0)).AddComponent<Image>();
        // Dust when the head touches the ground; the box holds the head's centre, so the head's rays skip it.
        var smoke = Obj("Smoke", head.transform, new Vector3(0, -0.3f, 0));
        // In head space the box runs from y -0.7 to 0.1, so it contains the head's centre at y 0.
        Collider<BoxCollider>(smoke, true).size = new Vector3(0.6f, 0.8f, 0.6f);
        smoke.AddComponent<UnityEngine.VFX.VisualEffect>();
        smoke.AddComponent<SmokeControl>();
        return head;
    }

    public static GameObject SegmentPrefab()
    {
        var part = Engine.Prefab(Obj("BodyPart", null, Vector3.zero));
        Mesh(part, "SnakeBody");
        // The part has a trigger sphere and no solid collider.
        Collider<SphereCollider>(part, true);
        part.AddComponent<Rigidbody>();
        part.AddComponent<BodyPart>();
        Anim(part, "ScaleUpDown");
        return part;
    }

    public static GameObject EnemySensorPrefab()
    {
        var sensor = Engine.Prefab(Obj("EnemySensor", null, Vector3.zero));
        // The mask is 256, layer 8 only.
        sensor.AddComponent<EnemySensor>().mask = 1 << ObstacleLayer;
        return sensor;
    }

    /// <summary>The prefabs that Resources.Load asks for.</summary>
    public static void Resources()
    {
        // Each prefab is registered under the same name it carries, so a resource lookup by that
        // name returns it.
        foreach (var name in new[] { "HitParticle", "Confetti" })
        {
            var particles = Engine.Prefab(Obj(name, null, Vector3.zero));
            particles.AddComponent<ParticleSystem>();
            Engine.AddResource(name, particles);
        }
        // InvisibleObstacle is a trigger box at half scale.
        var invisible = Engine.Prefab(Obj("InvisibleObstacle", null, Vector3.zero, Vector3.one * 0.5f));
        Collider<BoxCollider>(invisible, true);
        Engine.AddResource("InvisibleObstacle", invisible);
    }

    public static GameObject Ground(string name, Vector3 center, Vector3 size, Transform parent = null)
    {
        // The size is applied as the scale, so the unit BoxCollider matches size. The object is
        // tagged Ground and gets a material named after it.
        var g = Obj(name, parent, center, size);
        g.tag = "Ground";
        Mesh(g, name);
        // Ground is solid, not a trigger.
        Collider<BoxCollider>(g, false);
        return g;
    }

    public static GameObject Obstacle(string name, Vector3 center, Vector3 size)
    {
        var g = Obj(name, null, center, size);
        // Layer 8 is what the enemy sensor's mask picks up, as described at ObstacleLayer.
        g.layer = ObstacleLayer;
        Mesh(g, "Obstacle");
        Collider<BoxCollider>(g, false);
        return g;
    }

    public static GameObject Gate(Transform pair, float x, int value)
    {
        // x places the gate inside its pair. With its centre at y 1.5 and a trigger 3 high, the
        // gate spans y 0 to 3, from the ground's top upward.
        var g = Obj("Gate", pair, new Vector3(x, 1.5f, 0));
        Collider<BoxCollider>(g, true).size = new Vector3(2, 3, 0.5f);
        var gate = g.AddComponent<GateObstacle>();
        gate.value = value;
        gate.gateMesh = Mesh(Obj("Post", g.transform, Vector3.zero), "Gate");
        gate.gateMesh2 = Mesh(Obj("Panel", g.transform, Vector3.zero), "Gate");
        gate.gateGoodMat = new Material("GateGood");
        gate.gateBadMat = new Material("GateBad");
        // The value text is a world-space TextMeshPro, not a UI text.
        gate.valueText = Obj("Value", g.transform, Vector3.zero).AddComponent<TextMeshPro>();
        return g;
    }

    public static GameObject Pickup(Vector3 position)
    {
        // A pickup is a trigger sphere carrying PlusBodyPart, with no Rigidbody of its own.
        var g = Obj("Pickup", null, position);
        Mesh(g, "Pickup");
        Collider<SphereCollider>(g, true);
        g.AddComponent<PlusBodyPart>();
        return g;
    }

    /// <summary>
    /// Returns the GameObject rather than T, so callers reach the script through
    /// GetComponent&lt;T&gt; to configure it.
    /// </summary>
    public static GameObject Sensor<T>(string name, Transform parent, Vector3 position, Vector3 size) where T : MonoBehaviour
    {
        var g = Obj(name, parent, position, size);
        Mesh(g, name);
        Collider<BoxCollider>(g, true);
        g.AddComponent<T>();
        return g;
    }

    public static SnakeController Snake(string name, Vector3 position, int parts)
    {
        // Each call builds a new set of head, segment and sensor prefabs, so snakes never share
        // prefab objects.
        var snake = Obj(name, null, position).AddComponent<SnakeController>();
        snake.headPrefab = HeadPrefab();
        snake.segmentPrefab = SegmentPrefab();
        snake.enemySensorPrefab = EnemySensorPrefab();
        snake.bodyPartCountsAtStart = parts;
        snake.enemyGoodColor = new Material("EnemyGood");
        snake.enemyBadColor = new Material("EnemyBad");
        snake.goodColor = new Color(0.3f, 0.8f, 0.3f);
        snake.goodColorDark = new Color(0.1f, 0.5f, 0.1f);
        snake.badColor = new Color(0.9f, 0.2f, 0.2f);
        snake.badColorDark = new Color(0.6f, 0.1f, 0.1f);
        return snake;
    }

    /// <summary>The finish zone that LevelEndSpawner copies: its label, ground, centring trigger, finish line and holes.</summary>
    public static GameObject LevelEndPrefab(int zones, float spacing)
    {
        var end = Engine.Prefab(Obj("LevelEnd", null, Vector3.zero));
        var label = Obj("MultiplierText", end.transform, new Vector3(0, 0.05f, 1));
        label.AddComponent<TextMeshPro>();
        Anim(label, "MultiplierPulse");
        // The ground is long enough to reach from 7.03 behind the finish line to the last zone.
        // With 10 zones and spacing 4, length is 47.03 and the centre sits at z 16.485, so the
        // ground spans z -7.03 to 40.
        float length = zones * spacing + 7.03f;
        var ground = Ground("FinishLineGround", new Vector3(0, -0.5f, length / 2 - 7.03f), new Vector3(7, 1, length), end.transform);
        // Three materials are handed to FinishGroundColorChanger.
        ground.AddComponent<FinishGroundColorChanger>().groundMats = new[] { new Material("FinishBlue"), new Material("FinishPink"), new Material("FinishGold") };
        ground.AddComponent<SetTextureSeamlessly>();
        // The centring trigger sits at z -5, 5 ahead of the finish line at z 0.
        Sensor<MakePlayerMoveToCenter>("MakePlayerMoveToCenter", end.transform, new Vector3(0, 1, -5), new Vector3(7, 3, 0.5f));
        // The FinishLine tag is set on the returned object, so it is the sensor itself that
        // carries the tag.
        Sensor<FinishLine>("FinishLine", end.transform, new Vector3(0, 1, 0), new Vector3(7, 3, 0.2f)).tag = "FinishLine";
        // Holes1 to HolesN are all made at the same place, z 2, and start inactive. Each holds a
        // left and a right trigger sphere with a Rigidbody, at x -2 and x 2.
        for (int i = 1; i <= zones; i++)
        {
            var holes = Obj("Holes" + i, end.transform, new Vector3(0, 0, 2));
            foreach (var x in new[] { -2f, 2f })
            {
                var target = Obj(x < 0 ? "TargLeft" : "TargRight", holes.transform, new Vector3(x, 0.6f, 0));
                Collider<SphereCollider>(target, true);
                target.AddComponent<Rigidbody>();
            }
            holes.SetActive(false);
        }
        return end;
    }

    /// <summary>What every scene holds: the resources, the managers, the camera rig and the UI.</summary>
    public static Screens Basics()
    {
        // The resources are registered before anything that might look them up is created.
        Resources();
        // An EventSystem is needed for the UI buttons to receive clicks.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("VibrationManager").AddComponent<VibrationManager>();
        var rig = new GameObject("CameraRig");
        rig.AddComponent<FollowHead>();
        // The camera sits 9 up and 9 back from the rig and is pitched down 40 degrees.
        var cam = Obj("Main Camera", rig.transform, new Vector3(0, 9, -9));
        cam.transform.localRotation = Quaternion.Euler(new Vector3(40, 0, 0));
        // The tag lets lookups by MainCamera find this camera.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The canvas root is placed at half of 1080 x 1920, so a child at (0, 0) sits at the
        // screen's centre. Program clicks at an element's world position, so btn_retry at (0,
        // -200) is clicked at (540, 760).
        return BuildUI(UI("Canvas", null, 540, 960).transform);
    }

    public static SnakeController Player(Screens screens)
    {
        // The player starts with one part at y 0.6. Only the player is given the three panels.
        var player = Snake("Snake", new Vector3(0, 0.6f, 0), 1);
        player.startPanel = screens.startPanel;
        player.completedPanel = screens.completedPanel;
        player.failedPanel = screens.failedPanel;
        return player;
    }

    /// <summary>A pipe at z: its clip carries the head up to the exit at z + 6 and frees it there by an event; the end
    /// of the pipe at z + 7, where the head is back down, frees it too.</summary>
    public static GameObject Pipe(float z)
    {
        var pipe = Obj("Pipe", null, new Vector3(0, 0, z));
        // Anim leaves its only clip as the default, so this is the PipeRide clip.
        var ride = Anim(pipe, "PipeRide").clip;
        ride.length = 1.5f;
        // The curves bind to the child named Positioner by path, so renaming that sensor would
        // unbind them. Height goes from 1 to 3.5 in 0.5 s, and forward travel goes from 0 to 6 in
        // 1.2 s.
        ride.SetCurve("Positioner", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 3.5f)));
        ride.SetCurve("Positioner", typeof(Transform), "localPosition.z", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.2f, 6)));
        // The event fires at 1.2 s, the moment the z curve reaches 6. The clip itself lasts 1.5 s.
        ride.AddEvent(new AnimationEvent { time = 1.2f, functionName = "SetPlayerFree" });
        pipe.AddComponent<SnakeHolder>();
        Sensor<SnakeAnimPositioner>("Positioner", pipe.transform, new Vector3(0, 1, 0), new Vector3(6, 2, 0.5f));
        // EndOfPipe is a separate root object, not a child of the pipe, and has only a trigger
        // box.
        Collider<BoxCollider>(Obj("EndOfPipe", null, new Vector3(0, 1, z + 7), new Vector3(7, 3, 0.5f)), true);
        return pipe;
    }

    /// <summary>The row of finish zones, built by its spawner from beyond the end of the ground.</summary>
    public static LevelEndSpawner LevelEnd(float z)
    {
        var spawner = Obj("LevelEndSpawner", null, new Vector3(0, 0, z)).AddComponent<LevelEndSpawner>();
        // spacing is set before the prefab is built, because LevelEndPrefab sizes its ground from
        // it. The zone count is read from the spawner's own spawnThisCountOfLevelEnds, so the
        // prefab's Holes objects match that count.
        spawner.spacing = 4;
        spawner.levelEndPrefab = LevelEndPrefab(spawner.spawnThisCountOfLevelEnds, spawner.spacing);
        return spawner;
    }

    public static void Build()
    {
        var canvas = Basics();

        // Ground, with a river on the right that is reached over a sunken bank.
        Ground("Ground", new Vector3(0, -0.5f, 19.5f), new Vector3(7, 1, 49));
        // This strip spans x -3.5 to 0.5 and z 44 to 52, left of the river. The first ground ends
        // at z 44, since it is centred at 19.5 with length 49.
        Ground("Ground", new Vector3(-1.5f, -0.5f, 48), new Vector3(4, 1, 8));
        // The bank spans x 0.5 to 3.5 and z 44 to 46, with its top at y -2.5, 2.5 below the track.
        Ground("GroundBank", new Vector3(2, -3, 45), new Vector3(3, 1, 2));
        // The water is solid but untagged, has no mesh, fills z 46 to 52, and has its top at y -3.
        Obj("Water", null, new Vector3(2, -3.5f, 49), new Vector3(3, 1, 6)).AddComponent<BoxCollider>();
        // The track resumes for z 52 to 100.
        Ground("Ground", new Vector3(0, -0.5f, 76), new Vector3(7, 1, 48));

        // The EatSphere hint is at z 8, just before the pickups at z 10 and 12.
        Sensor<TutorialBoxSensor>("TutorialBoxSensor", null, new Vector3(0, 1, 8), new Vector3(7, 3, 1))
            .GetComponent<TutorialBoxSensor>().typeOfTutorialToShow = TutorialBox.TutorialType.EatSphere;
        Pickup(new Vector3(0, 0.6f, 10));
        Pickup(new Vector3(0, 0.6f, 12));
        // The first pair, at z 18, holds values 3 (left) and 2 (right). The second, at z 28, holds
        // -1 and -2.
        var grow = Obj("GatePair", null, new Vector3(0, 0, 18)).transform;
        Gate(grow, -1.5f, 3);
        Gate(grow, 1.5f, 2);
        var shrink = Obj("GatePair", null, new Vector3(0, 0, 28)).transform;
        Gate(shrink, -1.5f, -1);
        Gate(shrink, 1.5f, -2);
        // This obstacle spans x -3 to -1 and y 0 to 1.5. The wall spans x 1 to 3 and y 0 to 2.
        Obstacle("Obstacle", new Vector3(-2, 0.75f, 36), new Vector3(2, 1.5f, 1));
        var wall = Obstacle("Wall", new Vector3(2, 1, 40), new Vector3(2, 2, 1));
        wall.tag = "CannotGoThrough";

        // Rivals: a smaller one with a hint under it, which dodges an obstacle and stops at the first stop
        // sensor, and a larger one on the right further ahead, which stops at the second.
        var small = Snake("SnakeEnemySmall", new Vector3(-1.5f, 0.6f, 54), 2);
        // The hint is a child at the small snake's origin, so it moves with that snake.
        Sensor<TutorialBoxSensor>("TutorialBoxSensor", small.transform, Vector3.zero, new Vector3(3, 3, 4))
            .GetComponent<TutorialBoxSensor>().typeOfTutorialToShow = TutorialBox.TutorialType.EatSnake;
        // This obstacle sits in the small snake's lane at x -1.5, 4 ahead of it.
        Obstacle("Obstacle", new Vector3(-1.5f, 0.75f, 58), new Vector3(1, 1.5f, 1));
        Sensor<TransparentSensorEnemyStop>("EnemyStop", null, new Vector3(0, 1, 63), new Vector3(7, 3, 0.5f));
        // The big rival has 12 parts at x 1.5, z 68, and the second stop sensor lies 10 ahead of
        // it.
        Snake("SnakeEnemyBig", new Vector3(1.5f, 0.6f, 68), 12);
        Sensor<TransparentSensorEnemyStop>("EnemyStop", null, new Vector3(0, 1, 78), new Vector3(7, 3, 0.5f));

        // With the pipe at z 86, the exit is at z 92 and EndOfPipe is at z 93.
        Pipe(86);

        // The flame obstacle spans x 1 to 3 at z 94, and its VisualEffect sits 1 above it.
        var flame = Obstacle("FlameObstacle", new Vector3(2, 0.75f, 94), new Vector3(2, 1.5f, 1));
        flame.AddComponent<FlameControl>();
        Obj("Flame", flame.transform, new Vector3(0, 1, 0)).AddComponent<UnityEngine.VFX.VisualEffect>();
        // AddComponent is called on the GameObject that Sensor returns. Turning playOnAwake off
        // keeps the confetti from playing when the scene loads.
        Sensor<ConfettiSensor>("ConfettiSensor", null, new Vector3(0, 1, 97), new Vector3(7, 3, 0.5f))
            .AddComponent<ParticleSystem>().playOnAwake = false;

        LevelEnd(115);

        // The player is built last, once the screens it is given already exist.
        Player(canvas);
    }

    public class Screens
    {
        public GameObject startPanel, completedPanel, failedPanel;
    }

    static Screens BuildUI(Transform ui)
    {
        var s = new Screens();
        // Money sits at the top right and lives at the top left.
        var money = Text("Money", ui, 400, 880);
        money.gameObject.AddComponent<MoneyManager>();
        Anim(money.gameObject, "MoneyPulse");
        Text("Lives", ui, -400, 880).gameObject.AddComponent<LifeManager>();

        var bar = UI("ProgressBar", ui, 0, 820);
        bar.AddComponent<Image>();
        bar.AddComponent<ProgressBar>();
        Text("NextLevel", bar.transform, 200, 0);
        var line = UI("LevelLine", ui, 0, 740);
        var lineBar = line.AddComponent<LineLevelProgressBar>();
        lineBar.lineBar_ProgressBar = UI("Line", line.transform, 0, 0).AddComponent<Image>();
        // Eleven values, 0, 0.1, ... 1.0.
        lineBar.fillAmounts = Enumerable.Range(0, 11).Select(i => i / 10f).ToArray();
        for (int i = 1; i <= 10; i++)
        {
            // x = i * 90 - 495 places the ten circles 90 apart from -405 to 405, centred on the
            // screen. Each circle's Done child starts hidden.
            var done = UI("Done", UI("Circle" + i, line.transform, i * 90 - 495, 0).transform, 0, 0);
            done.AddComponent<Image>();
            Anim(done, "CirclePop");
            done.SetActive(false);
        }

        // Start screen with the upgrades and the free upgrade.
        s.startPanel = UI("StartPanel", ui, 0, 0);
        Text("Hint", s.startPanel.transform, 0, -200, "Drag to start");
        var upgrades = UI("Upgrades", s.startPanel.transform, 0, -700).AddComponent<UpgradablesManager>();
        // Each curve is keyed at 1 and at 15. Keyframes made with only a time and a value have
        // flat tangents, so values between the keys ease rather than follow a straight line.
        upgrades.lengthPrices = new AnimationCurve(new Keyframe(1, 49.6f), new Keyframe(15, 1500));
        upgrades.lengthValues = new AnimationCurve(new Keyframe(1, 1), new Keyframe(15, 15));
        upgrades.incomePrices = new AnimationCurve(new Keyframe(1, 30), new Keyframe(15, 1000));
        upgrades.incomeValues = new AnimationCurve(new Keyframe(1, 0), new Keyframe(15, 140));
        upgrades.notPurchasable1 = Color.gray;
        upgrades.notPurchasable2 = new Color(0.3f, 0.3f, 0.3f);
        // The listeners look up UpgradablesManager.Instance when clicked. Index 0 is length and 1
        // is income, which matches the order of every array below.
        var length = Button("btn_length", upgrades.transform, -250, 0, "Length", () => UpgradablesManager.Instance.TryToUpgrade(0));
        var income = Button("btn_income", upgrades.transform, 250, 0, "Income", () => UpgradablesManager.Instance.TryToUpgrade(1));
        upgrades.anims = new[] { Anim(length.gameObject, "UpgradePop", "FailedPurchaseButtonAnim"), Anim(income.gameObject, "UpgradePop", "FailedPurchaseButtonAnim") };
        // Element 0 is the button's own Image and element 1 is an inner Image. The next line
        // colours both buttons' element 0 in one chained assignment.
        upgrades.lengthImages = new[] { length.GetComponent<Image>(), UI("LengthInner", length.transform, 0, 0).AddComponent<Image>() };
        upgrades.incomeImages = new[] { income.GetComponent<Image>(), UI("IncomeInner", income.transform, 0, 0).AddComponent<Image>() };
        upgrades.lengthImages[0].color = upgrades.incomeImages[0].color = new Color(1, 0.8f, 0.2f);
        upgrades.lvlTexts = new[] { Text("LengthLevel", length.transform, 0, 40), Text("IncomeLevel", income.transform, 0, 40) };
        upgrades.priceTexts = new[] { Text("LengthPrice", length.transform, 0, -40), Text("IncomePrice", income.transform, 0, -40) };
        var free = Button("btn_freeUpgrade", s.startPanel.transform, 0, -450, "Free Length (ad)");
        var freeUpgrade = free.gameObject.AddComponent<UpgradeForFreeButton>();
        // The two listeners are added in this order: the upgrade press for index 0 first, then the
        // rewarded ad with HandleReward as its callback.
        free.onClick.AddListener(() => freeUpgrade.PressedButtonForUpgrade(0));
        free.onClick.AddListener(() => RewardedAds.Show(freeUpgrade.HandleReward));

        var decision = UI("DecisionPanel", ui, 0, 450).AddComponent<DecisionPanelManager>();
        decision.decisionText1 = Text("Decision1", decision.transform, -250, 0);
        decision.decisionText2 = Text("Decision2", decision.transform, 250, 0);
        // The choices read "Grow 1" to "Grow 10" and "Eat 1" to "Eat 10".
        decision.firstDecisions = Enumerable.Range(1, 10).Select(i => "Grow " + i).ToArray();
        decision.secondDecisions = Enumerable.Range(1, 10).Select(i => "Eat " + i).ToArray();
        decision.enableTimerAfterSeconds = 3;
        decision.timer = UI("Timer", decision.transform, 0, -100);
        // The timer's fill Image sits on the same object as CountDownTimer. Its colours run from
        // red at 0 to green at 1.
        var timer = decision.timer.AddComponent<CountDownTimer>();
        timer.timerFilledImage = decision.timer.AddComponent<Image>();
        timer.colorPalette = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 1) } };
        Text("Count", decision.timer.transform, 0, 0);

        var bubble = UI("TalkBubble", ui, 0, 250).AddComponent<TalkBubble>();
        bubble.nameText = Text("Name", bubble.transform, 0, 40);
        bubble.bubbleText = Text("Message", bubble.transform, 0, 0);
        // The name and message are set once, while the UI is being built.
        bubble.UpdateNameText("Coach");
        bubble.UpdateBubbleText("Eat the smaller snakes, dodge the bigger ones!");

        var box = UI("TutorialBox", ui, 0, 100);
        box.AddComponent<TutorialBox>();
        Anim(box, "TutorialBoxIn", "TutorialBoxOut");
        // The two hidden texts are named after the two TutorialType values that Build uses.
        Text("EatSnake", box.transform, 0, 0, "Eat the smaller snake!").gameObject.SetActive(false);
        Text("EatSphere", box.transform, 0, 0, "Collect the spheres to grow!").gameObject.SetActive(false);

        var plus = UI("PlusTexts", ui, 0, 0);
        plus.AddComponent<PlusTextsManager>();
        // Three +1 texts are made, each with a PlusTextFloat clip.
        for (int i = 1; i <= 3; i++) Anim(Text("PlusText" + i, plus.transform, 0, 0, "+1").gameObject, "PlusTextFloat");

        // The game's panels, then the shops, dialogs and payment screens over them; later siblings are drawn on top.
        var p = new GameObject("PaymentCtrl").AddComponent<PaymentCtrl>();
        p.realUrl = paymentUrl;
        p.btn_openCoinShopMain = Button("btn_openCoinShopMain", ui, 400, 780, "+ Coins");
        p.btn_openHeartShopMain = Button("btn_openHeartShopMain", ui, -400, 780, "+ Lives");
        // Only PayPanel and DepositFailed are created shown; every other panel starts hidden.
        s.failedPanel = Panel("FailedPanel", ui).gameObject;
        var failed = s.failedPanel.AddComponent<FailedPanelManager>();
        Text("FailedText", s.failedPanel.transform, 0, 200, "Level Failed");
        // The retry button calls the failed panel's manager directly.
        Button("btn_retry", s.failedPanel.transform, 0, -200, "Retry", failed.ClickedRetry);

        s.completedPanel = Panel("CompletedPanel", ui).gameObject;
        var completed = s.completedPanel.AddComponent<CompletedPanelManager>();
        // The money offer is keyed at 40 for 1 and 400 for 10.
        completed.offerMoneyCurve = new AnimationCurve(new Keyframe(1, 40), new Keyframe(10, 400));
        var content = UI("Content", s.completedPanel.transform, 0, 0);
        completed.levelCompletedText = Text("LevelCompleted", content.transform, 0, 600);
        completed.tempMoneyText = Text("CompletedMoney", content.transform, 0, 450);
        completed.offerMoneyText = Text("Offer", content.transform, 0, 300);
        var multiplierBar = UI("MultiplierBar", content.transform, 0, 100);
        // MultiplierX2 is the bar's default clip.
        Anim(multiplierBar, "MultiplierX2", "MultiplierX3", "MultiplierX4", "MultiplierX5");
        var pointer = UI("Pointer", multiplierBar.transform, 0, 0).AddComponent<PointerChoose>();
        pointer.multiplierAnim = multiplierBar.GetComponent<Animation>();
        var swing = Anim(pointer.gameObject, "PointerSwing");
        // The swing clip starts by itself, lasts 2 s and loops. The empty path targets the
        // pointer's own PointerChoose, moving tempMultiplierValue from 2 up to 5 at 1 s and back
        // to 2.
        swing.playAutomatically = true;
        swing.clip.length = 2;
        swing.clip.wrapMode = WrapMode.Loop;
        swing.clip.SetCurve("", typeof(PointerChoose), "tempMultiplierValue", new AnimationCurve(new Keyframe(0, 2), new Keyframe(1, 5), new Keyframe(2, 2)));
        var getX5 = Button("btn_getX5", content.transform, 0, -200, "", completed.ClickedMultiplier);
        // Button makes the label the first child, so GetChild(0) is btn_getX5's label.
        completed.multiplierText = getX5.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        Button("btn_continue", content.transform, 0, -500, "Continue", completed.ClickedContinue);
        completed.moneySpawnerUI = UI("MoneySpawner", content.transform, 0, 0);
        for (int i = 1; i <= 5; i++)
        {
            // The five coins sit on a diagonal from (-60, -60) to (-300, -300). MoneyImageMoving
            // counts the active coins under their shared parent, so all five must stay direct
            // children of this spawner.
            var coin = UI("Coin" + i, completed.moneySpawnerUI.transform, -60 * i, -60 * i);
            coin.AddComponent<Image>();
            coin.AddComponent<MoneyImageMoving>();
        }
        // The spawner and the content start hidden.
        completed.moneySpawnerUI.SetActive(false);
        content.SetActive(false);
        p.shopHeartDialog = Panel("ShopHeartDialog", ui).gameObject;
        // The heart offers are index 1 (1 life for 100 coins) and index 3 (3 lives for 250).
        p.heartCapsuleArray = new[] { Hearts(p.shopHeartDialog.transform, 1, 1, 100), Hearts(p.shopHeartDialog.transform, 3, 3, 250) };
        p.btn_closeHeartShop = Button("btn_closeHeartShop", p.shopHeartDialog.transform, 400, 800, "X");
        p.btn_openCoinShop = Button("btn_openCoinShop", p.shopHeartDialog.transform, 0, -600, "Get coins");
        p.shopDialog = Panel("ShopDialog", ui).gameObject;
        // The coin packs are index 1 ($1 for 100 coins) and index 2 ($5 for 600).
        p.payCapsuleArray = new[] { Pack(p.shopDialog.transform, 1, 1, 100), Pack(p.shopDialog.transform, 2, 5, 600) };
        p.btn_closeCoinShop = Button("btn_closeCoinShop", p.shopDialog.transform, 400, 800, "X");
        p.noLivesDialog = Panel("NoLivesDialog", ui).gameObject;
        Text("NoLivesText", p.noLivesDialog.transform, 0, 100, "No lives left!");
        p.btn_noLives = Button("btn_noLives", p.noLivesDialog.transform, 0, -100, "Get lives");
        p.payPanelObj = Panel("PayPanel", ui, true).gameObject;
        p.depositTxt = Text("Deposit", p.payPanelObj.transform, 0, 200);
        p.depositCoinTxt = Text("DepositCoins", p.payPanelObj.transform, 0, 100);
        p.finalCoinTxt = Text("BalanceAfter", p.payPanelObj.transform, 0, 0);
        p.payButton_final = Button("btn_pay", p.payPanelObj.transform, 0, -200, "Pay");
        p.finalCloseBtn = Button("btn_payClose", p.payPanelObj.transform, 400, 800, "X");
        p.paymentPanel = Panel("PaymentPanel", ui).gameObject;
        p.closeBtn = Button("btn_close", p.paymentPanel.transform, 400, 880, "X");
        p.waitingObj = Panel("Waiting", ui).gameObject;
        p.depositFailObj = Panel("DepositFailed", ui, true).gameObject;
        Text("DepositFailedText", p.depositFailObj.transform, 0, 100, "Deposit failed");
        p.depositFailCloseBtn = Button("btn_depositFailClose", p.depositFailObj.transform, 0, -100, "OK");
        // The web view object is taken out of the scene, and only its component is handed to
        // PaymentCtrl.
        var webView = Engine.Prefab(new GameObject("UniWebView"));
        p.uniWebView = webView.AddComponent<UniWebView>();

        // This button is added after the failed panel's other children, so it is drawn above them.
        p.btn_openHeartShop = Button("btn_openHeartShop", s.failedPanel.transform, 0, -600, "More lives");
        return s;
    }

    static PaymentCtrl.PayCapsule Pack(Transform shop, int index, int dollars, int coins)
    {
        // y = 400 - index * 200, so pack 1 sits at 200 and pack 2 at 0. The button's label stays
        // child 0, with the price and coin texts after it.
        var b = Button("btn_coinPack" + index, shop, 0, 400 - index * 200, "Coin pack " + index);
        return new PaymentCtrl.PayCapsule
        {
            payBtn = b, dollarAmount = dollars, coinAmount = coins,
            dollarTxt = Text("Price" + index, b.transform, 100, 0), coinTxt = Text("Coins" + index, b.transform, -100, 0)
        };
    }

    static PaymentCtrl.HeartCapsule Hearts(Transform shop, int index, int hearts, int coins)
    {
        // y = 400 - index * 150, so index 1 sits at 250 and index 3 at -50.
        var b = Button("btn_hearts" + index, shop, 0, 400 - index * 150, "Lives " + hearts);
        return new PaymentCtrl.HeartCapsule
        {
            payBtn = b, heartAmount = hearts, coinAmount = coins,
            heartTxt = Text("Hearts" + index, b.transform, 100, 0), coinTxt = Text("HeartPrice" + index, b.transform, -100, 0)
        };
    }
}
