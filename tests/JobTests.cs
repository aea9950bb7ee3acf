using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of JOBS.md, through the example's scene and the stand-in's frame loop, then the
/// rules that the jobs rest on.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every one of them.
    /// </summary>
    public JobTests()
    {
        // With no file, PlayerPrefs reads nothing, so GetInt gives 0 and GetString gives "" until
        // the test stores a value; File.Delete does not throw when the file is already absent.
        File.Delete("PlayerPrefs.txt");
        // Releasing here keeps a press left on by an earlier test from carrying into this one.
        Host.Release();
    }

    /// <summary>
    /// Loading again replaces the scene, so a caller must use the UIManager returned here rather
    /// than one held from before.
    /// </summary>
    static UIManager Load()
    {
        Host.Load(Scene.Build);
        return Scene.UI;
    }

    /// <summary>
    /// Presses Play and runs the lobby and the count-down until the racers start.
    /// </summary>
    static UIManager Race()
    {
        var ui = Load();
        ui.PlayButton();
        // The player being enabled marks the end of the count-down, as the lobby test asserts;
        // each step is 0.02 s, matching Time.deltaTime.
        while (!ui.Player.enabled)
        {
            Host.Run(0.02f);
        }
        return ui;
    }

    /// <summary>
    /// Returns the racers other than the player, in child order, which the tests use as starting
    /// rows.
    /// </summary>
    static Bot[] Bots(UIManager ui)
    {
        var bots = ui.BotManager.transform;
        // Children 0 and 1 are skipped and each bot's component sits on the first child of its
        // entry; with 8 children, Range(2, 6) yields indices 2 to 7, the six bots asserted
        // elsewhere.
        return Enumerable.Range(2, bots.childCount - 2).Select(i => bots.GetChild(i).GetChild(0).GetComponent<Bot>()).ToArray();
    }

    // Sends the bots far behind, where they neither see nor touch what a test places.
    static void Isolate(UIManager ui)
    {
        foreach (var bot in Bots(ui))
        {
            // Only z changes, so each bot keeps its lane while sitting 100 units behind the start.
            bot.transform.position = new Vector3(bot.transform.position.x, 0, -100);
        }
    }

    static Transform Place(Transform template, float x, float z)
    {
        // Parenting the clone under the LevelManager puts it among the track pieces that tests
        // count from child 4 onward.
        return UnityEngine.Object.Instantiate(template, new Vector3(x, 0, z), Quaternion.identity, Scene.UI.LevelManager.transform);
    }

    static string Text(Transform t)
    {
        return t.GetComponent<Text>().text;
    }

    /// <summary>
    /// The _InnerColor of a pen's first child is the ink colour that trails, flows, board rows and
    /// finish rows are compared with.
    /// </summary>
    static Color Ink(Transform pen)
    {
        return pen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
    }

    [Fact]
    public void MenuAtStartShowsTheStoredPenNameAndLevel()
    {
        // Pen 2 should end up as the only active pen, and an empty nickname should show the
        // default name.
        PlayerPrefs.SetInt("pen", 2);
        PlayerPrefs.SetString("nickname", "");
        PlayerPrefs.SetInt("diamond", 12);
        // With 12 diamonds stored, the menu's level bar is expected to read 2 to 3 and its slider
        // to stand at 2.
        var ui = Load();
        Assert.True(ui._menuPanel.activeSelf && ui._menuCamera.activeSelf);
        Assert.False(ui._gamePanel.activeSelf || ui._finishPanel.activeSelf);
        Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => ui.Player._pens.GetChild(i).gameObject.activeSelf));
        Assert.Equal("Player", ui._nickname.text);
        Assert.Equal("2", Text(ui._levelSliderMenu.GetChild(3)));
        Assert.Equal("3", Text(ui._levelSliderMenu.GetChild(4)));
        Assert.Equal(2, ui._levelSliderMenu.GetComponent<Slider>().value);
    }

    [Fact]
    public void PenChoiceWrapsIsKeptAndColoursThePlayer()
    {
        // With no stored pen the choice starts at 0, so Left wraps round to 3 and then two Rights
        // go 3 to 0 to 1.
        var ui = Load();
        ui.LeftButton();
        Assert.Equal(3, PlayerPrefs.GetInt("pen"));
        Assert.True(ui.Player._pens.GetChild(3).gameObject.activeSelf);
        Assert.False(ui.Player._pens.GetChild(0).gameObject.activeSelf);
        ui.RightButton();
        ui.RightButton();
        // Race reloads the scene, so pen 1 must come from the stored choice and not from the
        // previous scene's objects.
        ui = Race();
        var pen = ui.Player._pens.GetChild(1);
        Assert.True(pen.gameObject.activeSelf);
        Assert.Same(pen, ui.Player._activePen);
        // The trail and flow colours are checked only after a frame has run.
        Host.Run(0.02f);
        Assert.Equal(Ink(pen), ui.Player._trailRenderer.material.GetColor("_InnerColor"));
        Assert.Equal(Ink(pen), ui.Player._flowRenderer.GetComponent<MeshRenderer>().material.GetColor("_InnerColor"));
    }

    [Fact]
    public void NicknameIsKeptAndNamesThePlayer()
    {
        var ui = Load();
        ui._nickname.text = "Ada";
        // ChangedNickname stores the field's text, so the reloaded menu shows it again and the
        // player takes it once a frame has run.
        ui.ChangedNickname();
        ui = Race();
        Assert.Equal("Ada", ui._nickname.text);
        Host.Run(0.02f);
        Assert.Equal("Ada", ui.Player._nickname);
    }

    [Fact]
    public void PlayShowsTheLobbyThenCountsDownAndStarts()
    {
        var ui = Load();
        ui.PlayButton();
        Assert.True(ui._gamePanel.activeSelf);
        Assert.False(ui._menuPanel.activeSelf);
        var waiting = ui._spawnedPanel.transform.GetChild(0);
        // Twenty frames of 0.02 s; every text keeps the same beginning, and more than one distinct
        // value shows that the ending changes over time.
        var seen = Enumerable.Range(0, 20).Select(i => { Host.Run(0.02f); return Text(waiting); }).Distinct().ToList();
        Assert.All(seen, text => Assert.StartsWith("Waiting other players . . . .", text));
        Assert.True(seen.Count > 1);
        while (!ui._countDownPanel.activeSelf)
        {
            Host.Run(0.02f);
        }
        Assert.False(ui._spawnedPanel.activeSelf);
        var bots = Bots(ui);
        Assert.Equal(6, bots.Length);
        for (int i = 0; i < 6; i++)
        {
            // Bots stand in pairs, row by row: i = 0 gives (1, 0, -1), i = 1 gives (-1, 0, -1),
            // and i = 5 gives (-3, 0, -3).
            int row = i / 2 + 1;
            Assert.Equal(new Vector3(i % 2 == 0 ? row : -row, 0, -row), bots[i].transform.position);
            Assert.Matches("^player_[0-9]+$", bots[i].name);
            Assert.Equal(bots[i].name, bots[i]._nickname);
            Assert.Same(ui.BotManager._materials[i], bots[i]._activePen.GetChild(0).GetComponent<MeshRenderer>().material);
            Assert.False(bots[i].enabled);
        }
        // The count reads 3, 2 and 1, one second apart, and the racers stay disabled until it
        // ends.
        foreach (var count in new[] { "3", "2", "1" })
        {
            Assert.Equal(count, Text(ui._countDownPanel.transform.GetChild(0)));
            Host.Run(1);
        }
        Assert.False(ui._countDownPanel.activeSelf);
        Assert.True(ui.Player.enabled && bots.All(bot => bot.enabled));
        Host.Run(1);
        // After one second of running, the player has moved beyond z = 2 and every bot has moved
        // forward from its starting row.
        Assert.True(ui.Player.transform.position.z > 2 && bots.All(bot => bot.transform.position.z > -1));
    }

    [Fact]
    public void TrackHasItsRowsObstaclesAndPowerUps()
    {
        var ui = Load();
        ui.PlayButton();
        // One frame after Play the track has been built; its first three children are hidden
        // templates and the pieces begin at child 4.
        Host.Run(0.02f);
        var level = ui.LevelManager.transform;
        Assert.False(level.GetChild(0).gameObject.activeSelf || level.GetChild(1).gameObject.activeSelf || level.GetChild(2).gameObject.activeSelf);
        var pieces = Enumerable.Range(4, level.childCount - 4).Select(level.GetChild).ToList();
        // Ground pieces lie every 4 units for rows 1 to 499, so z runs 24, 28 and so on up to
        // 2016.
        Assert.Equal(Enumerable.Range(1, 499).Select(row => 20f + row * 4), pieces.Where(p => p.name.StartsWith("Ground")).Select(p => p.position.z));
        Assert.Contains(pieces, p => p.tag == "Power");
        int last = 0;
        foreach (var obstacle in pieces.Where(p => p.tag == "Obstacle"))
        {
            // Row is taken back from z; an obstacle at z = 44 is row 6, an even row, so it must
            // sit at x ≤ 0, while odd rows lie at x > 0.
            int row = (int)(obstacle.position.z - 20) / 4;
            Assert.Equal(row % 2 == 1, obstacle.position.x > 0);
            // Consecutive obstacles are 1 to 6 rows apart, and the last lies beyond row 493, near
            // the end of the track.
            Assert.InRange(row - last, 1, 6);
            last = row;
        }
        Assert.True(last > 493);
    }

    [Fact]
    public void PlayerSteersMovesDrainsAndDiesEmpty()
    {
        var ui = Race();
        var player = ui.Player.transform;
        var ink = ui.Player._activePen.GetChild(0);
        Host.Press();
        Host.Run(0.1f);
        float x = player.position.x;
        // Steering follows the change in the pointer's x while the press is held; a move of 3000
        // pins the player at x = 3.5.
        Host.Move(30);
        Host.Run(0.04f);
        Assert.True(player.position.x > x);
        Host.Move(3000);
        Host.Run(0.04f);
        Assert.Equal(3.5f, player.position.x);
        Host.Move(-525);
        Host.Run(0.04f);
        Host.Release();
        float z = player.position.z, full = ink.localScale.y;
        // Released on a clear track, the player covers about 2.5 units in a second and its ink
        // drains by about 0.01.
        Host.Run(1);
        Assert.InRange(player.position.z - z, 2.45f, 2.55f);
        Assert.InRange(full - ink.localScale.y, 0.009f, 0.011f);

        // An obstacle one unit ahead holds the player back, so it covers less than 3.5 units over
        // these three seconds in all, drains more than 0.3 of ink and grows some environment child
        // past 1.3 in x.
        Place(ui.LevelManager._obstacles.GetChild(0), 0, player.position.z + 1);
        Host.Run(2);
        Assert.True(player.position.z < z + 3.5f);
        Assert.True(full - ink.localScale.y > 0.3f);
        Assert.Contains(Enumerable.Range(0, ui.Player._environment.childCount), i => ui.Player._environment.GetChild(i).localScale.x > 1.3f);
        // Three more seconds empty the ink; the player dies and the finish panel opens.
        Host.Run(3);
        Assert.True(ui.Player._death);
        Assert.True(ui._finishPanel.activeSelf);
    }

    [Fact]
    public void BotTakesAPenLosesInkAgainstObstaclesAndDies()
    {
        var ui = Race();
        var bots = Bots(ui);
        // Each bot shows exactly one of the four pens.
        Assert.All(bots, bot => Assert.Single(Enumerable.Range(0, 4), i => bot._pens.GetChild(i).gameObject.activeSelf));
        // A wall across the track just before the two hindmost bots.
        for (int x = -3; x <= 3; x++)
        {
            // Seven obstacles from x = -3 to 3 block row 3, whose bots start at z = -3, so bots[4]
            // and bots[5] run straight into the wall.
            Place(ui.LevelManager._obstacles.GetChild(0), x, -2.55f);
        }
        var trapped = bots[4];
        // Starting at 0.2 of ink, the trapped bot loses about 0.1 in half a second against the
        // wall and is empty within the next second.
        trapped._activePen.GetChild(0).localScale = new Vector3(1, 0.2f, 1);
        Host.Run(0.5f);
        Assert.InRange(trapped._activePen.GetChild(0).localScale.y, 0.05f, 0.15f);
        Assert.False(trapped._death);
        Host.Run(1);
        Assert.True(trapped._death);
        // The dead bot is still behind the wall, while the front bot has run past z = 2
        // unhindered.
        Assert.True(trapped.transform.position.z < -2.7f);
        Assert.True(bots[0].transform.position.z > 2);
    }

    [Fact]
    public void PickUpsTakeEffectForThePlayerAndForBots()
    {
        var ui = Race();
        Isolate(ui);
        var player = ui.Player;
        var powers = ui.LevelManager._powers;
        var ink = player._activePen.GetChild(0);
        // Half an ink makes the refill by the heart visible: it must rise above 0.95.
        ink.localScale = new Vector3(1, 0.5f, 1);
        // Diamond, Heart, Speed, Grow and last Shield, which turns the collider off.
        var diamond = Place(powers.GetChild(0), 0, 1);
        int z = 1;
        foreach (int i in new[] { 1, 2, 4, 3 })
        {
            Place(powers.GetChild(i), 0, ++z);
        }
        // The diamond is taken within 0.3 s: it counts one, hides its first two children and shows
        // its third, then is gone two seconds later.
        Host.Run(0.3f);
        Assert.Equal(1, player._diamond);
        Assert.False(diamond.GetChild(0).gameObject.activeSelf || diamond.GetChild(1).gameObject.activeSelf);
        Assert.True(diamond.GetChild(2).gameObject.activeSelf);
        Host.Run(2);
        Assert.False(diamond);
        Assert.True(ink.localScale.y > 0.95f);
        // Speed raises the player's base 2.5 by a quarter to 3.125, Grow widens the trail from 0.1
        // to 0.25, and Shield turns the collider off and shows the pen's second child.
        Assert.Equal(2.5f * 1.25f, player._speed);
        var level = ui.LevelManager.transform;
        Assert.Equal(2, Enumerable.Range(4, level.childCount - 4).Count(i => level.GetChild(i).name == "Speed" && level.GetChild(i).position.z < 0));
        Assert.Equal(.25f, player._trailRenderer.startWidth);
        Assert.False(player.GetComponent<BoxCollider>().enabled);
        Assert.True(player._activePen.GetChild(1).gameObject.activeSelf);
        // Five seconds later every effect has worn off and the old values are back.
        Host.Run(5);
        Assert.Equal(2.5f, player._speed);
        Assert.Equal(.1f, player._trailRenderer.startWidth);
        Assert.True(player.GetComponent<BoxCollider>().enabled);

        var bot = Bots(ui)[0];
        var botInk = bot._activePen.GetChild(0);
        botInk.localScale = new Vector3(1, 0.5f, 1);
        // A heart half a unit in front of a bot refills that bot's ink to exactly 1 within 0.2 s.
        Place(powers.GetChild(1), bot.transform.position.x, bot.transform.position.z + 0.5f);
        Host.Run(0.2f);
        Assert.Equal(1, botInk.localScale.y);
    }

    [Fact]
    public void BoardRanksRacersAndTheLastIsEliminatedEvery15Seconds()
    {
        var ui = Race();
        // A clear track keeps the order: the player ahead, the bots behind in their rows.
        var level = ui.LevelManager.transform;
        for (int i = 4; i < level.childCount; i++)
        {
            // Untagged pieces, the ground, stay; every tagged obstacle or power-up from child 4
            // onward is removed.
            if (level.GetChild(i).tag != "Untagged")
            {
                UnityEngine.Object.Destroy(level.GetChild(i).gameObject);
            }
        }
        Place(ui.LevelManager._powers.GetChild(1), 0, 125);
        Host.Run(1);
        var board = ui._sortedPanel.transform;
        Assert.True(ui._sortedPanel.activeSelf);
        // After one second a racer's distance is its z: the player shows 2.5 and a bot that
        // started at z = -row shows 2.5 - row, so 1.5, .5 and -.5, two of each; the leading zero
        // is dropped.
        Assert.Equal(new[] { "2.5m", "1.5m", "1.5m", ".5m", ".5m", "-.5m", "-.5m" }, Enumerable.Range(0, 7).Select(i => Text(board.GetChild(i).GetChild(1))));
        Assert.Equal(Ink(ui.Player._activePen), board.GetChild(0).GetChild(0).GetComponent<Image>().color);
        // The leading row is tinted with the player's ink and is 200 high; the first row and the
        // last row each show a different icon, and a middle row shows neither.
        Assert.Equal(200, board.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
        Assert.True(board.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf && board.GetChild(6).GetChild(0).GetChild(1).gameObject.activeSelf);
        Assert.False(board.GetChild(3).GetChild(0).GetChild(0).gameObject.activeSelf || board.GetChild(3).GetChild(0).GetChild(1).gameObject.activeSelf);
        Host.Run(4);
        Assert.False(ui._eliminatedPanel.gameObject.activeSelf);
        // At 16 s the warning is up with 9 seconds left and names a bot three units behind the
        // player, one from the hindmost row.
        Host.Run(11);
        Assert.True(ui._eliminatedPanel.gameObject.activeSelf);
        Assert.Equal("9secs", Text(ui._eliminatedPanel.GetChild(2)));
        var warned = Bots(ui).Single(bot => Text(ui._eliminatedPanel.GetChild(1)) == bot._nickname + " will be eliminated in ");
        Assert.Equal(-3, warned.transform.position.z - ui.Player.transform.position.z, 2);
        // Nine seconds later that bot is dead, it is the only one, and the board's seventh row is
        // hidden.
        Host.Run(9);
        Assert.True(warned._death);
        Assert.Equal(1, Bots(ui).Count(bot => bot._death));
        Assert.False(board.GetChild(6).gameObject.activeSelf);
        // By 100 s all six bots are out and the player's confetti is shown; the finish panel opens
        // between 2.4 and 2.5 s later and names first place.
        Host.Run(75);
        Assert.Equal(6, Bots(ui).Count(bot => bot._death));
        Assert.True(ui.Player._confetti.activeSelf);
        Host.Run(2.4f);
        Assert.False(ui._finishPanel.activeSelf);
        Host.Run(0.1f);
        Assert.True(ui._finishPanel.activeSelf);
        Assert.Equal("1st", ui._rankText.text);
    }

    [Fact]
    public void FinishScreenRanksRacersAndSlidesTheLevelBar()
    {
        PlayerPrefs.SetInt("diamond", 13);
        var ui = Race();
        var obstacles = ui.LevelManager._obstacles;
        // Two diamonds are taken before the obstacle at z = 3 stops the player, who then drains
        // and dies behind every bot.
        Place(ui.LevelManager._powers.GetChild(0), 0, 1);
        Place(ui.LevelManager._powers.GetChild(0), 0, 2);
        Place(obstacles.GetChild(0), 0, 3);
        while (!ui._finishPanel.activeSelf)
        {
            Host.Run(0.02f);
        }
        // The stored count becomes 13 + 2 = 15, while the panel shows only the 2 from this race.
        Assert.Equal(15, PlayerPrefs.GetInt("diamond"));
        Assert.Equal("2", ui._diamondText.text);
        Assert.Equal("7th", ui._rankText.text);
        var rows = Enumerable.Range(0, 7).Select(i => ui._rankPanel.GetChild(i)).ToList();
        // Each row reads as its place, a space, and so on, ending in the distance with an m; the
        // number before the m is parsed.
        var distances = rows.Select(row => float.Parse(Text(row.GetChild(0)).Split(' ').Last().TrimEnd('m'))).ToList();
        Assert.Equal(distances.OrderByDescending(d => d), distances);
        Assert.All(rows, row => Assert.StartsWith(rows.IndexOf(row) + 1 + " ", Text(row.GetChild(0))));
        Assert.Contains(" " + ui.Player._nickname + " ", Text(rows[6].GetChild(0)));
        Assert.Equal(Ink(ui.Player._activePen), rows[6].GetComponent<Image>().color);
        Assert.True(rows[6].GetChild(1).gameObject.activeSelf);
        Assert.False(rows[0].GetChild(1).gameObject.activeSelf);
        // The front bot's z is recorded here and checked later, showing that the bots have stopped
        // moving after the finish.
        float leader = Bots(ui).Max(bot => bot.transform.position.z);
        var slider = ui._levelSlider.GetComponent<Slider>();
        // Starting from 3, the bar reaches 4 after 2.1 s, then drops to 0 with its labels moved on
        // to 3 and 4.
        Assert.Equal(3, slider.value);
        Host.Run(2.1f);
        Assert.Equal(4, slider.value);
        Host.Run(0.1f);
        Assert.Equal(0, slider.value);
        Assert.Equal("3", Text(ui._levelSlider.GetChild(3)));
        Assert.Equal("4", Text(ui._levelSlider.GetChild(4)));
        Assert.Equal(leader, Bots(ui).Max(bot => bot.transform.position.z));
    }

    [Fact]
    public void PlayAgainGoesStraightIntoANewRaceOnce()
    {
        var ui = Load();
        // Play Again loads a new scene and opens the game panel at once, without the menu.
        ui.AgainButton();
        Assert.NotSame(ui, Scene.UI);
        Assert.True(Scene.UI._gamePanel.activeSelf);
        Assert.False(Scene.UI._menuPanel.activeSelf);
        Host.Run(0.02f);
        // One frame builds the track: four first children plus 499 ground rows already exceed 500.
        Assert.True(Scene.UI.LevelManager.transform.childCount > 500);
        // A later plain Load shows the menu again, so the direct start applies to that one reload
        // only.
        Assert.True(Load()._menuPanel.activeSelf);
    }

    [Theory]
    [InlineData(1, "1st")]
    [InlineData(2, "2nd")]
    [InlineData(3, "3rd")]
    [InlineData(4, "4th")]
    public void FinishNamesThePlayersPlace(int place, string text)
    {
        var ui = Race();
        var bots = Bots(ui);
        for (int i = 0; i < 6; i++)
        {
            // The bots stand at z = 60, 50, 40, 30, 20 and 10.
            bots[i].transform.position = new Vector3(0, 0, 60 - 10 * i);
        }
        // Place 1 puts the player at 65, ahead of all; place 2 at 55, between 60 and 50; place 4
        // at 35, behind three bots.
        ui.Player.transform.position = new Vector3(0, 0, 75 - 10 * place);
        ui.Finish();
        Assert.Equal(text, ui._rankText.text);
    }

    // Bot left of the centre: what each ray sees, and the side that it steers to (1 right, -1 left).
    [Theory]
    [InlineData("Obstacle", 0, 2, 1)]
    [InlineData("Player", 0, 2, 1)]
    [InlineData("Obstacle", -1, 2, 1)]
    [InlineData("Power", -1, 2, -1)]
    [InlineData("Obstacle", 1, 2, -1)]
    [InlineData("Power", 1, 0, 1)]
    [InlineData("Player", -1, 0, 1)]
    public void BotSteersByWhatItsRaysSee(string seen, float x, float z, int side)
    {
        var ui = Race();
        Isolate(ui);
        // Everything else is moved far behind, so only the placed thing can be seen by the bot
        // under test.
        ui.Player.transform.position = new Vector3(0, 0, -100);
        var bot = Bots(ui)[0];
        bot.transform.position = new Vector3(0, 0, 0);
        // A few frames start the bot from the centre before it is shifted to x = -0.5, left of the
        // centre.
        Host.Run(0.06f);
        bot.transform.position = new Vector3(-0.5f, 0, bot.transform.position.z);
        // The player serves as the seen thing for that case, otherwise a clone of the first
        // obstacle or power-up template.
        var thing = seen == "Player" ? ui.Player.transform : Place(seen == "Obstacle" ? ui.LevelManager._obstacles.GetChild(0) : ui.LevelManager._powers.GetChild(0), 0, 0);
        thing.position = bot.transform.position + new Vector3(x, 0, z);
        float from = bot.transform.position.x;
        Host.Run(0.12f);
        // An obstacle dead ahead at (0, 2) should send the bot right, while a power-up ahead on
        // the left at (-1, 2) should draw it left.
        Assert.Equal(side, Math.Sign(bot.transform.position.x - from));
    }
}
