// The game's scenes, built in code from the game's own scripts on the stand-in engine, as Unity's
// scene files and prefabs would hold them. The host and the tests load these same builders.
// Art is a blank placeholder Sprite; clips are silent AudioClips with a name and a length.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nav = NavigationControl.NagivationAction;

/// <summary>
/// Builds the game's scenes and prefabs in code. Register maps build indices to builder methods,
/// each builder creates its scene's objects directly, and Prefab hands out templates made once, on
/// first use, under an inactive holder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Null until the first Prefab call; whenever it reads as null, Prefab clears the table and
    /// builds every template again.
    /// </summary>
    private static GameObject holder;
    /// <summary>
    /// Templates by name, as filled by P; a second P with the same name replaces the first.
    /// </summary>
    private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static void Register()
    {
        // Indices 0 and 8 hold only the common camera, Persist and LevelChanger. The lambda drops
        // the LevelChanger that Common returns.
        Engine.Scenes[0] = ("PowerUp", () => Common());
        Engine.Scenes[1] = ("TitleMap", TitleMap);
        // Indices 2 to 7 share the Level builder and differ only in name: i = 2 gives Level1 and i
        // = 7 gives Level6.
        for (int i = 2; i <= 7; i++)
            Engine.Scenes[i] = ("Level" + (i - 1), Level);
        Engine.Scenes[8] = ("PoweredDown", () => Common());
    }

    // ---------------------------------------------------------------- helpers

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, int layer = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { layer = layer, tag = tag };
        // Parenting without keeping world position, then setting localPosition, makes x and y
        // relative to the parent, or to the scene root when parent is null. Z is always 0.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static T Add<T>(GameObject go) where T : Component, new()
    {
        return go.AddComponent<T>();
    }

    private static AudioClip Clip(string name, float seconds)
    {
        // Length in samples at 44100 per second, mono: 1 second gives 44100 samples and 0.2 gives
        // 8820.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        // Each label gets its own new child object carrying a Text.
        Text t = Add<Text>(Make(name, parent));
        t.text = text;
        return t;
    }

    private static CircleCollider2D Circle(GameObject go, float radius, bool trigger = false)
    {
        CircleCollider2D c = Add<CircleCollider2D>(go);
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    // A range on layer 2 (Ignore Raycast), which no query masks.
    private static CircleCollider2D Range(GameObject parent, string name, float radius)
    {
        // The range is a trigger on its own child object, so it is separate from any solid
        // collider on the parent.
        return Circle(Make(name, parent.transform, layer: 2), radius, true);
    }

    private static Animator Anim(GameObject go, bool enabled, params (string Name, float Length, string Event)[] states)
    {
        Animator a = Add<Animator>(go);
        // States are added in the given order, each with its length and optional event name. The
        // enabled flag is set only after all of them are added.
        foreach (var s in states) a.AddState(s.Name, s.Length, s.Event);
        a.enabled = enabled;
        return a;
    }

    private static SpriteRenderer Art(GameObject go, string sprite)
    {
        SpriteRenderer sr = Add<SpriteRenderer>(go);
        sr.sprite = new Sprite(sprite);
        return sr;
    }

    private static LineRenderer Line(GameObject go, int points, bool enabled = true)
    {
        LineRenderer lr = Add<LineRenderer>(go);
        lr.positionCount = points;
        lr.enabled = enabled;
        return lr;
    }

    public static GameObject Prefab(string name)
    {
        if (holder == null) MakePrefabs();
        // A name never made throws KeyNotFoundException from the dictionary.
        return prefabs[name];
    }

    // ---------------------------------------------------------------- prefabs

    // Prefabs live under an inactive holder that scene loads keep, as assets outside any scene.
    private static GameObject P(string name, string tag = "Untagged", int layer = 0)
    {
        // Only code reached from MakePrefabs calls this, after holder exists. The template is
        // named, tagged and layered as given.
        GameObject go = Make(name, holder.transform, layer: layer, tag: tag);
        prefabs[name] = go;
        return go;
    }

    private static void MakePrefabs()
    {
        prefabs.Clear();
        holder = new GameObject("Prefabs");
        // The holder is inactive, so its templates take no part in play, and it is kept across
        // scene loads so later scenes reuse it.
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);

        // Effects come first because Health, SpawnControl, the repair drone and Structure look up
        // Explosion, Damage, WarpIn, Repair and Construction in the table.
        Add<Explosion>(P("Explosion")).ExplosionSound = Clip("explosion", 1f);
        // The Explosion template carries both the Explosion script and a one-second
        // ParticleSystem.
        Add<ParticleSystem>(prefabs["Explosion"]).duration = 1f;
        Add<ParticleSystem>(P("Damage")).duration = 0.5f;
        Add<ParticleSystem>(P("WarpIn")).duration = 1.5f;
        Add<ParticleSystem>(P("Repair")).duration = 0.5f;
        Art(P("Construction"), "construction");

        GameObject beam = P("Beam");
        BeamControl bc = Add<BeamControl>(beam);
        Line(beam, 2);
        // The beam has two lines: one on the root, and a Glow child's line held as Line1.
        bc.Line1 = Line(Make("Glow", beam.transform), 2);
        Anim(beam, true, ("beam", 0.5f, null));

        GameObject message = P("Message");
        Add<TextMesh>(message);
        Add<TextMesh>(Make("Outline", message.transform));
        Add<MessageAlert>(message);
        // The message plays a 2-second show state naming MessageDone as its event. The combat text
        // below does the same over 1 second.
        Anim(message, true, ("show", 2f, "MessageDone"));

        GameObject combat = P("CombatText");
        Add<TextMesh>(combat);
        Add<MessageAlert>(combat);
        Anim(combat, true, ("float", 1f, "MessageDone"));

        GameObject link = P("Link");
        Add<Link>(link).Line = Line(link, 2);
        Anim(link, true, ("link", 0.5f, null), ("link_destroy", 0.5f, "DestroyLinkGameObject"));
        Art(Make("Plasma", link.transform), "plasma");

        // Missile is tagged Missile on layer 15. It is built before the Missile Platform, which
        // uses it as its ProjectilePrefab.
        GameObject missile = P("Missile", "Missile", 15);
        Art(missile, "missile");
        Projectile pr = Add<Projectile>(missile);
        pr.ImpactRange = Circle(missile, 0.3f, true);
        pr.MissileDamage = 8;
        pr.MaxSpeed = 8;
        pr.Acceleration = 2;
        Health(missile, 10);
        // Health must run first, since it adds the HealthCanvas child found here.
        Add<AntiRotate>(missile.transform.Find("HealthCanvas").gameObject);
        Add<TrailRenderer>(missile);

        // Each tuple gives name, health, speed and damage; for example, Enemy Bomber has 20
        // health, speed 2 and shots of 5. All three are tagged with their own name, sit on layer
        // 13, and get a 4-unit shoot range and a 12-unit vision range.
        foreach (var (name, health, speed, damage) in new[] { ("Enemy Scout", 10, 3f, 2), ("Enemy Bomber", 20, 2f, 5), ("Enemy UFO", 30, 2.5f, 3) })
        {
            GameObject enemy = Ship(name, name, 13, health, speed, 4, 12, Nav.FindNewTargetTransformLoop, Nav.MoveToTransform, Nav.OrbitFacingTarget);
            // Weapon comes after Ship because it takes ShootRange from the NavigationControl that
            // Ship adds.
            Weapon(enemy, damage);
            Add<SpawnControl>(enemy).WarpInPrefab = prefabs["WarpIn"].transform;
        }
        // The Defender shares the HomeShip tag but sits on layer 17 with 20 health. HomeShip uses
        // layer 10 and a Dock action.
        Weapon(Ship("Defender", "HomeShip", 17, 20, 3, 4, 12, Nav.FindNewTargetTransformLoop, Nav.MoveToTransform, Nav.OrbitFacingTarget), 3);
        Weapon(Ship("HomeShip", "HomeShip", 10, 10, 5, 3, 10, Nav.FindNewTargetTransformOnce, Nav.Dock, Nav.OrbitFacingTarget), 3);
        // The Repair Drone gets no weapon and two actions. GetComponent reaches the
        // NavigationControl Ship added, so the repair fields can be set.
        NavigationControl drone = Ship("Repair Drone", "Repair Drone", 10, 10, 4, 1, 8, Nav.FindThenRepairATarget, Nav.Dock).GetComponent<NavigationControl>();
        drone.RepairEffectPrefab = prefabs["Repair"].transform;
        drone.RepairAmount = 2;
        drone.RepairCD = 0.5f;

        // Node has range 0, so this builder gives it no Range child and no SelectorRadius.
        Structure("Node", 5, 10, 6, 0);
        PowerControl gen = Structure("PowerGen", 20, 100, 3, 0);
        gen.GenRate = 5;
        gen.PowerCycle = 1;
        // The generator's animator starts disabled in the template; Level enables it on the copy
        // it places.
        Anim(gen.gameObject, false, ("generate", 1f, null));

        PowerControl mine = Structure("Mine", 10, 20, 1, 4);
        Add<Mine>(mine.gameObject);
        MineControl mc = Add<MineControl>(mine.gameObject);
        // The mine's MineControl shares the 4-unit Range collider of its PowerControl.
        mc.RangeCollider = mine.SelectorRadius;
        mc.PowerToMine = 1;
        mc.MiningCycle = 2;
        mc.mineRate = 5;

        // The laser has no NavigationControl, so Weapon falls back to the structure's 6-unit Range
        // for ShootRange.
        WeaponControl laser = Weapon(Structure("Laser", 10, 20, 1, 6).gameObject, 5);
        laser.EnergyCost = 2;
        laser.WeaponSound = Clip("laser", 0.5f);

        PowerControl platform = Structure("Missile Platform", 10, 30, 1, 8);
        // Added directly rather than through Weapon, so this launcher gets no laser line or laser
        // animator.
        WeaponControl launcher = Add<WeaponControl>(platform.gameObject);
        launcher.Weapon = WeaponControl.WeaponType.Missile;
        launcher.ShootCD = 2;
        launcher.EnergyCost = 5;
        launcher.ShootRange = platform.SelectorRadius;
        launcher.ProjectilePrefab = missile.transform;
        launcher.WeaponSound = Clip("missile", 0.5f);

        // Docks come last because each names a ship that must already be in the table: HomeShip
        // with 3 bays and Repair Drone with 2.
        Dock(Structure("Fighter Dock", 15, 30, 1, 8), HangerControl.HangerType.FighterDock, "HomeShip", 3);
        Dock(Structure("Repair Dock", 15, 30, 1, 8), HangerControl.HangerType.RepairDock, "Repair Drone", 2);
    }

    private static void Health(GameObject go, int health)
    {
        HealthControl hc = Add<HealthControl>(go);
        // Current and maximum health both start at the given value.
        hc.MaxHealth = hc.CurHealth = health;
        hc.Explosions = new[] { prefabs["Explosion"].transform };
        hc.DamageEffectPrefab = prefabs["Damage"].transform;
        GameObject canvas = Make("HealthCanvas", go.transform);
        // The health canvas starts disabled; Structure later adds an EnergyBar under it.
        Add<Canvas>(canvas).enabled = false;
        Add<Image>(Make("HealthBar", canvas.transform));
    }

    private static GameObject Ship(string name, string tag, int layer, int health, float speed, float shoot, float vision, params Nav[] actions)
    {
        GameObject go = P(name, tag, layer);
        // The art sits on a Sprite child, handed to NavigationControl as MySprite, while the
        // 0.4-unit solid collider is on the root.
        GameObject sprite = Make("Sprite", go.transform);
        Art(sprite, name);
        Circle(go, 0.4f);
        Health(go, health);
        NavigationControl nav = Add<NavigationControl>(go);
        nav.NavActions = actions;
        nav.MySprite = sprite.transform;
        nav.MaxSpeed = speed;
        nav.ShootRange = Range(go, "ShootRange", shoot);
        nav.VisionRange = Range(go, "VisionRange", vision);
        Add<TrailRenderer>(go);
        return go;
    }

    private static WeaponControl Weapon(GameObject go, int damage)
    {
        WeaponControl w = Add<WeaponControl>(go);
        w.ShotDamage = damage;
        w.ShootCD = 1;
        // A ship's shoot range is its NavigationControl's collider, otherwise the structure's
        // Range collider. Either way, one collider is shared rather than a new one added.
        w.ShootRange = go.GetComponent<NavigationControl>()?.ShootRange ?? go.GetComponent<PowerControl>().SelectorRadius;
        // The laser line starts disabled on a Beam child. The 0.3-second laser state names
        // TurnLaserOff and holds that line in switchesOff.
        w.LaserLR = Line(Make("Beam", go.transform), 2, false);
        w.LaserAnim = Anim(go, false, ("laser", 0.3f, "TurnLaserOff"));
        w.LaserAnim.states[0].switchesOff = w.LaserLR;
        return w;
    }

    private static PowerControl Structure(string name, int buildPower, int maxPower, int maxLinks, float range)
    {
        // Every structure is tagged with its own name, sits on layer 8, and has 20 health and a
        // 0.5-unit solid collider.
        GameObject go = P(name, name, 8);
        SpriteRenderer sr = Art(go, name);
        Circle(go, 0.5f);
        Health(go, 20);
        // Relies on Health having made HealthCanvas just above.
        Make("EnergyBar", go.transform.Find("HealthCanvas")).AddComponent<Image>();
        PowerControl pc = Add<PowerControl>(go);
        pc.MySprite = sr;
        pc.NormalSprite = sr.sprite;
        // The low-power sprite is a separate placeholder named after the structure, for example
        // Laser low power.
        pc.LowPowerSprite = new Sprite(name + " low power");
        pc.Text = Add<TextMesh>(Make("Label", go.transform, 0, -0.8f));
        pc.BuildPrefab = prefabs["Construction"].transform;
        pc.BuildPower = buildPower;
        pc.MaxPower = maxPower;
        pc.MaxLinks = maxLinks;
        pc.LoadRate = 5;
        pc.LoadCycle = 1;
        // Only a positive range gets a trigger Range child on layer 2.
        if (range > 0) pc.SelectorRadius = Range(go, "Range", range);
        return pc;
    }

    private static void Dock(PowerControl pc, HangerControl.HangerType type, string ship, int bays)
    {
        HangerControl hc = Add<HangerControl>(pc.gameObject);
        hc.hangerType = type;
        hc.HangerBays = bays;
        hc.ShipPrefeb = prefabs[ship].transform;
        hc.ShipLaunchCost = 5;
        hc.LaunchCD = 2;
        // The dock sees with the same 8-unit Range collider that serves as its selector.
        hc.VisionRange = pc.SelectorRadius;
    }

    // ---------------------------------------------------------------- scenes

    // Every scene holds a camera, a Persist and a LevelChanger.
    private static LevelChanger Common()
    {
        GameObject cam = Make("Main Camera", tag: "MainCamera");
        // The camera sits at z -10 looking at the z = 0 plane, with an orthographic half-height of
        // 8 units.
        cam.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(cam).orthographicSize = 8;

        GameObject persist = Make("Persist");
        Add<AudioSource>(persist);
        Persist p = Add<Persist>(persist);
        // The first Prefab call builds every template, so the first scene loaded also makes the
        // holder.
        p.BeamPrefab = Prefab("Beam").transform;
        p.MessageObject = Prefab("Message").transform;
        p.CombatTextPrefab = Prefab("CombatText").transform;
        p.AlertAudioClip = Clip("alert", 1f);
        p.Blip = Clip("blip", 0.2f);

        GameObject changer = Make("LevelChanger");
        LevelChanger lc = Add<LevelChanger>(changer);
        lc.animator = Anim(changer, true, ("FadeIn", 0.5f, null), ("FadeOut", 0.5f, "OnFadeComplete"));
        // Unscaled time lets the fades play even while Time.timeScale is 0.
        lc.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        // Level uses the returned changer to link it with the level summary.
        return lc;
    }

    private static void TitleMap()
    {
        Common();
        Add<HandleUpdate>(Make("HandleUpdate")).updateText = Label("UpdateText", null);

        Transform canvas = Make("LevelInfoCanvas").transform;
        GameObject help = Make("GEblackbackground", canvas);
        Add<GEbackground>(help);
        // The help panel, the level info panel and their holder all start inactive.
        help.SetActive(false);
        GameObject info = Make("InfoHolder", canvas);
        Text title = Label("LevelTitle", info.transform);
        GameObject panel = Label("LevelInfo", info.transform, "Level info").gameObject;
        panel.SetActive(false);
        info.SetActive(false);

        GameObject cursor = Make("Cursor", layer: 2);
        LevelSelect_Mouse ls = Add<LevelSelect_Mouse>(cursor);
        Circle(cursor, 0.2f, true);
        ls.helpPanel = help;
        GameObject[] unlocks = new GameObject[6];
        string[] names = { "hideRD", "hideMP", "hideEB", "hideUFO", "hideFD", "endButton" };
        // Six unlock objects, each with art named like the object and each starting inactive, are
        // handed to LevelSelect_Mouse in the order of names.
        for (int i = 0; i < 6; i++)
        {
            unlocks[i] = Make(names[i]);
            Art(unlocks[i], names[i]);
            unlocks[i].SetActive(false);
        }
        ls.hideRD = unlocks[0];
        ls.hideMP = unlocks[1];
        ls.hideEB = unlocks[2];
        ls.hideUFO = unlocks[3];
        ls.hideFD = unlocks[4];
        ls.endButton = unlocks[5];

        float[,] at = { { -10, 0 }, { -6, 3 }, { -2, -1 }, { 2, 3 }, { 6, -1 }, { 10, 2 } };
        for (int i = 0; i < 6; i++)
        {
            GameObject ring = Make("Ring" + (i + 1), null, at[i, 0], at[i, 1]);
            Art(ring, "ring");
            Circle(ring, 1, true);
            Anim(ring, true, ("Idle", 0f, null), ("Spin", 1f, null));
            LevelCircle lc = Add<LevelCircle>(ring);
            lc.DisabledColour = new Color(0.3f, 0.3f, 0.3f);
            lc.EnabledColour = new Color(0.2f, 0.6f, 1f);
            lc.CompletedColour = new Color(0f, 1f, 0f);
            lc.titleText = title;
            lc.infoPanel = panel;
            if (i > 0)
            {
                // Each ring after the first gets a line at the midpoint between it and the ring
                // before. Line2 sits at ((-6 + -10) / 2, (3 + 0) / 2) = (-8, 1.5), and Ring1 gets
                // no LineBefore.
                GameObject line = Make("Line" + (i + 1), null, (at[i, 0] + at[i - 1, 0]) / 2, (at[i, 1] + at[i - 1, 1]) / 2);
                Art(line, "line");
                lc.LineBefore = line.transform;
            }
        }
    }

    private static void Level()
    {
        LevelChanger changer = Common();
        Make("Dynamic");

        ObjectPooler pooler = Add<ObjectPooler>(Make("ObjectPooler"));
        var sizes = new (string, int)[]
        {
            ("Enemy Scout", 20), ("Enemy Bomber", 10), ("Enemy UFO", 5), ("Defender", 5), ("HomeShip", 12), ("Repair Drone", 8),
            ("Missile", 20), ("Explosion", 20), ("Damage", 30), ("WarpIn", 20), ("Repair", 10)
        };
        // There is one pool per tag, each with its template and size, such as 20 Enemy Scouts or
        // 30 Damage effects. Each tag must be a name in the prefab table.
        foreach (var (name, size) in sizes)
            pooler.pools.Add(new ObjectPooler.Pool { tag = name, prefab = Prefab(name), size = size });

        GameObject uiObject = Make("UI");
        UI ui = Add<UI>(uiObject);
        ui.MineralText = Label("Minerals", uiObject.transform);
        ui.PowerText = Label("MaxPower", uiObject.transform);
        ui.GenRateText = Label("GenRate", uiObject.transform);
        ui.TimeText = Label("Time", uiObject.transform);
        ui.ScoreText = Label("Score", uiObject.transform);
        ui.PowerBar = Add<Image>(Make("PowerBar", uiObject.transform));
        Text topMsg = Label("TopMsg", uiObject.transform);
        GameObject infoPanel = Make("InfoPanel", uiObject.transform);
        InfoPanel ip = Add<InfoPanel>(infoPanel);
        ip.Title = Label("Title", infoPanel.transform);
        ip.Labels = Label("Labels", infoPanel.transform);
        ip.Values = Label("Values", infoPanel.transform);
        infoPanel.SetActive(false);
        GameObject background = Make("Background", uiObject.transform);
        Add<Image>(background);
        Add<BGScaler>(background);
        Add<Fps>(Make("FPS", uiObject.transform));
        GameObject debugText = Make("NodeTable", uiObject.transform);
        // The NodeTable object's test script writes to the Text on that same object.
        Add<test>(debugText).testtext = Add<Text>(debugText);

        GameObject mouseObject = Make("Mouse", layer: 2);
        Mouse mouse = Add<Mouse>(mouseObject);
        // The Mouse sits on layer 2 with a 3.5-unit trigger circle. Its build preview, line
        // drawer, six link lines and selector are children made below.
        Circle(mouseObject, 3.5f, true);
        mouse.NodePrefab = Prefab("Node").transform;
        mouse.PowerPrefab = Prefab("PowerGen").transform;
        mouse.MinePrefab = Prefab("Mine").transform;
        mouse.LaserPrefab = Prefab("Laser").transform;
        mouse.MissilePlatformPrefab = Prefab("Missile Platform").transform;
        mouse.HangerPrefab = Prefab("Fighter Dock").transform;
        mouse.RepairHangerPrefab = Prefab("Repair Dock").transform;
        mouse.LinkPrefab = Prefab("Link").transform;
        mouse.UfoPrefab = Prefab("Enemy UFO").transform;
        mouse.ScoutPrefab = Prefab("Enemy Scout").transform;
        mouse.BomberPrefab = Prefab("Enemy Bomber").transform;
        mouse.DefenderPrefab = Prefab("Defender").transform;
        mouse.WarpInPrefab = Prefab("WarpIn").transform;
        mouse.ExplosionName = "Explosion";
        GameObject build = Make("BuildObject", mouseObject.transform, layer: 2);
        mouse.BuildObject = Add<SpriteRenderer>(build);
        mouse.BuildCollider = Circle(build, 0.5f, true);
        mouse.LineDrawer = Line(Make("LineDrawer", mouseObject.transform), 0);
        for (int i = 0; i < 6; i++)
            mouse.LinkLines[i] = Line(Make("LinkLine" + i, mouseObject.transform), 0);
        GameObject selectorHolder = Make("SelectorHolder", mouseObject.transform);
        GameObject selector = Make("Selector", selectorHolder.transform);
        Art(selector, "selector");
        mouse.Selector = selector.transform;
        mouse.SelRange = Line(Make("SelRange", selectorHolder.transform), 0);
        selectorHolder.SetActive(false);
        mouse.InfoPanel = infoPanel.transform;
        mouse.Background = background.transform;

        // Made after the Mouse, so its Update runs later: Esc on the open summary closes it.
        GameObject summaryObject = Make("LevelSummary");
        LevelSummary summary = Add<LevelSummary>(summaryObject);
        summary.levelChanger = changer;
        summary.toptitle = Label("TopTitle", summaryObject.transform, "Level Summary");
        summary.col1 = Label("Col1", summaryObject.transform);
        summary.col2 = Label("Col2", summaryObject.transform);
        summary.resumeButton = Make("ResumeButton", summaryObject.transform);
        summary.rtmMButtonLabel = Label("RTMLabel", summaryObject.transform, "RETURN TO MAP");
        summaryObject.SetActive(false);
        // The same summary object is handed to both the LevelChanger and the Mouse.
        changer.LevelSummaryCanvas = summaryObject;
        mouse.LevelSummaryCanvas = summaryObject;

        LevelControl control = Add<LevelControl>(Make("LevelControl"));
        control.MineralsRequired = 100;
        control.ShipKillsRequired = 3;
        control.SurviveSeconds = 180;
        control.TopMsg = topMsg.gameObject;
        control.TopMsgText = topMsg;
        control.Waves.Add(new LevelControl.Wave { WaveID = 0, TriggerSeconds = 30, TriggerWaveID = -1, Prefab = Prefab("Enemy Scout").transform, NumberToSpawn = 3, TimeBetweenSpawns = 0.5f, RepeatCount = 1, rTriggerSeconds = 45 });
        control.Waves.Add(new LevelControl.Wave { WaveID = 1, TriggerMinerals = 50, TriggerWaveID = 0, Prefab = Prefab("Enemy Bomber").transform, NumberToSpawn = 2, RepeatCount = 0 });

        // The level's generator is a copy of the PowerGen template at z -1, given the plain name
        // PowerGen, with the template's disabled animator switched on.
        GameObject gen = Object.Instantiate(Prefab("PowerGen"), new Vector3(0, 0, -1), Quaternion.identity);
        gen.name = "PowerGen";
        gen.GetComponent<Animator>().enabled = true;

        float[,] at = { { 5, 3 }, { 6, -2 }, { -6, 3 }, { -5, -3 } };
        for (int i = 0; i < 4; i++)
        {
            // Four asteroids, tagged Asteroid on layer 9, each with a 0.8-unit solid collider.
            GameObject rock = Make("Asteroid" + (i + 1), null, at[i, 0], at[i, 1], 9, "Asteroid");
            Art(rock, "asteroid");
            Circle(rock, 0.8f);
            Add<Asteroid>(rock);
        }

        GameObject debugLabel = Make("DebugLabel", null, 0, 1.5f);
        DebugLabel dl = Add<DebugLabel>(debugLabel);
        dl.Text = Add<TextMesh>(debugLabel);
        dl.Target = gen.transform;
        Add<Todo>(Make("Todo"));
    }
}
