// The example's scene: what the scene file would hold in Unity, built in code with just the
// objects, components and values that the scripts look up. No art.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Both are null until Build runs, and Program reads them only after Host.Load has called
    /// Build.
    /// </summary>
    public static UIManager UI;
    public static Transform Canvas;

    /// <summary>
    /// One pen is made per colour, in this order, so each racer's Pens children line up with this
    /// array by index.
    /// </summary>
    static readonly Color[] _pens = { new Color(0.1f, 0.2f, 0.9f), new Color(0.9f, 0.1f, 0.1f), new Color(0.1f, 0.7f, 0.2f), new Color(0.1f, 0.1f, 0.1f) };
    static readonly Color[] _bots = { new Color(1, 0.5f, 0), new Color(0.6f, 0.2f, 0.8f), new Color(0, 0.8f, 0.8f), new Color(1, 0.4f, 0.7f), new Color(0.5f, 0.3f, 0.1f), new Color(0.9f, 0.9f, 0) };

    /// <summary>
    /// Every new object starts at the origin and SetParent keeps world positions, so the child's
    /// local offset is minus the parent's position. Under a parent still at the origin the offset
    /// is zero, and the child moves with the parent later.
    /// </summary>
    static GameObject Make(string name, Transform parent)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent);
        return obj;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Material Paint(Color color)
    {
        // Only _InnerColor is set, so reading any other colour name from this material gives black
        // in the stub's Material.
        var material = new Material();
        material.SetColor("_InnerColor", color);
        return material;
    }

    static BoxCollider Box(GameObject obj, Vector3 size, bool trigger)
    {
        var box = obj.AddComponent<BoxCollider>();
        box.size = size;
        // The centre is raised by half the height so that the box stands on the object's position:
        // a height of 0.5 gives a centre at 0.25 and a box from y 0 to 0.5.
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Returns the slider's transform, which is what the UIManager's level-bar fields hold. Both
    /// bars get a maximum of 4.
    /// </summary>
    static Transform LevelBar(Transform parent)
    {
        var bar = Add<Slider>("Level bar", parent);
        bar.maxValue = 4;
        Make("Background", bar.transform);
        Make("Fill", bar.transform);
        Make("Handle", bar.transform);
        Add<Text>("Level", bar.transform);
        Add<Text>("Next level", bar.transform);
        return bar.transform;
    }

    /// <summary>
    /// A racer under its holder: the body, its pens (ink, shield, cap; all hidden) and, beside it,
    /// the puddle template.
    /// </summary>
    static GameObject Racer(Transform holder, out Transform pens, out Transform puddle)
    {
        var racer = Make("Racer", holder);
        racer.tag = "Player";
        racer.AddComponent<Rigidbody>();
        racer.AddComponent<ConfigurableJoint>();
        // A solid box on an object with a Rigidbody makes the racer a body, which the physics step
        // pushes out of solid boxes that have no Rigidbody.
        Box(racer, new Vector3(0.4f, 0.5f, 0.4f), false);
        racer.AddComponent<TrailRenderer>();
        pens = Make("Pens", racer.transform).transform;
        pens.gameObject.AddComponent<Rigidbody>();
        foreach (var color in _pens)
        {
            var pen = Make("Pen", pens);
            var ink = Paint(color);
            // Ink and cap share one material, so recolouring it changes both.
            Add<MeshRenderer>("Ink", pen.transform).material = ink;
            Make("Shield", pen.transform);
            Add<MeshRenderer>("Cap", pen.transform).material = ink;
            pen.SetActive(false);
        }
        // The puddle hangs from the holder, not the racer, so it stays put when the racer moves.
        puddle = Add<MeshRenderer>("Puddle", holder).transform;
        return racer;
    }

    public static void Build()
    {
        Canvas = new GameObject("Canvas").transform;
        // The managers are roots of their own, outside the canvas, so Print never lists them.
        UI = new GameObject("UIManager").AddComponent<UIManager>();

        var menu = Make("Menu", Canvas);
        UI._menuPanel = menu;
        UI._nickname = Add<InputField>("Nickname", menu.transform);
        UI._levelSliderMenu = LevelBar(menu.transform);
        UI._menuCamera = Make("Menu camera", Canvas);

        var game = Make("Game", Canvas);
        UI._gamePanel = game;
        UI._spawnedPanel = Make("Waiting panel", game.transform);
        Add<Text>("Waiting", UI._spawnedPanel.transform);
        UI._countDownPanel = Make("Count-down panel", game.transform);
        Add<Text>("Count down", UI._countDownPanel.transform);
        UI._sortedPanel = Make("Board", game.transform);
        UI._sortedPanel.AddComponent<RectTransform>();
        // Makes seven slots. Each holds a colour image carrying the leader and last labels, plus a
        // text of its own.
        for (int i = 1; i <= 7; i++)
        {
            var slot = Make("Slot " + i, UI._sortedPanel.transform);
            slot.AddComponent<RectTransform>();
            var image = Add<Image>("Colour " + i, slot.transform);
            Label("Leader " + i, image.transform, "leader");
            Label("Last " + i, image.transform, "last");
            Add<Text>("Board " + i, slot.transform);
        }
        UI._eliminatedPanel = Make("Elimination", game.transform).transform;
        Add<Image>("Eliminated colour", UI._eliminatedPanel);
        Add<Text>("Eliminated", UI._eliminatedPanel);
        Add<Text>("Seconds", UI._eliminatedPanel);
        // Hidden at build, so Print skips it until something shows it.
        UI._eliminatedPanel.gameObject.SetActive(false);

        var finish = Make("Finish", Canvas);
        UI._finishPanel = finish;
        UI._rankText = Add<Text>("Place", finish.transform);
        UI._diamondText = Add<Text>("Diamonds", finish.transform);
        UI._levelSlider = LevelBar(finish.transform);
        UI._rankPanel = Make("Ranks", finish.transform).transform;
        for (int i = 1; i <= 7; i++)
        {
            var row = Add<Image>("Rank " + i, UI._rankPanel);
            Add<Text>("Row " + i, row.transform);
            Label("Out " + i, row.transform, "eliminated");
        }

        // The templates lie off the track, so that nothing touches them before they are hidden.
        var environment = new GameObject("Environment").transform;
        UI.LevelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
        var templates = UI.LevelManager.transform;
        UI.LevelManager._grounds = Make("Grounds", templates).transform;
        Make("Ground", UI.LevelManager._grounds);
        Make("Ground with a gap", UI.LevelManager._grounds);
        UI.LevelManager._obstacles = Make("Obstacles", templates).transform;
        for (int i = 0; i < 3; i++)
        {
            // These are solid boxes without a Rigidbody, so a racer that overlaps one is pushed
            // out along the axis of least overlap.
            Box(Make("Obstacle", UI.LevelManager._obstacles), new Vector3(1, 1, 0.5f), false).gameObject.tag = "Obstacle";
        }
        UI.LevelManager._powers = Make("Powers", templates).transform;
        foreach (Powers.Type type in Enum.GetValues(typeof(Powers.Type)))
        {
            // Powers sits on the same object as its trigger box, which is where the physics step
            // sends OnTriggerEnter. One power is made for each value of Powers.Type.
            var power = Box(Make(type.ToString(), UI.LevelManager._powers), new Vector3(0.5f, 0.5f, 0.5f), true).gameObject.AddComponent<Powers>();
            power.gameObject.tag = "Power";
            power._type = type;
            Make("Model", power.transform);
            Make("Model", power.transform);
            power._effect = Make("Effect", power.transform);
        }
        Make("Start ground", templates);
        // Children made while the holder sat at the origin follow it here. An obstacle's box then
        // spans x 19.5 to 20.5, y 0 to 1 and z -50.25 to -49.75.
        templates.position = new Vector3(20, 0, -50);

        UI.BotManager = new GameObject("BotManager").AddComponent<BotManager>();
        UI.BotManager.UIManager = UI;
        UI.BotManager._materials = Array.ConvertAll(_bots, Paint);
        UI.BotManager._forwardMin = 3;
        UI.BotManager._forwardMax = 6;
        UI.BotManager._escapeMin = 2;
        UI.BotManager._escapeMax = 4;
        var template = Make("Bot", UI.BotManager.transform);
        // The Bot's fields point at objects inside the template, so a copy made by Instantiate
        // gets its own pens, trail and puddle. _environment lies outside the template and stays
        // shared.
        var bot = Racer(template.transform, out var botPens, out var botPuddle).AddComponent<Bot>();
        bot._pens = botPens;
        bot._trailRenderer = bot.GetComponent<TrailRenderer>();
        bot._flowRenderer = botPuddle;
        bot._environment = environment;
        bot._maxHorizontal = 3.5f;
        // Deactivated only after setup. Load's wake-up then skips it, so its Bot never gets Awake
        // or Start, and Instantiate copies the inactive flag as well.
        template.SetActive(false);
        UI.BotManager._tempBot = template.transform;

        // The player is built like a bot but stays active, so Load wakes it.
        var player = Racer(Make("Player", UI.BotManager.transform).transform, out var pens, out var puddle).AddComponent<Player>();
        UI.Player = player;
        player._pens = pens;
        player._trailRenderer = player.GetComponent<TrailRenderer>();
        player._flowRenderer = puddle;
        player._environment = environment;
        player._maxHorizontal = 3.5f;
        player._confetti = Make("Confetti", player.transform);
    }
}
