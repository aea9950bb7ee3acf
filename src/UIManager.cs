/*
 * Drives the menu, in-game and finish screens for players and bots ranked by their z position.
 * Awake restores the saved pen, nickname and diamond-based level from PlayerPrefs. It then either
 * shows the menu or, if AgainButton left the again flag before a scene reload, starts play at
 * once. During play, CountDown, Dot and Sorted refresh the countdown, waiting and standings
 * panels. Finish ranks everyone, banks the player's diamonds and animates the level slider through
 * LevelSlide. The PlayerPrefs keys pen, nickname, diamond and again are the state these methods
 * share, and it persists across reloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public LevelManager LevelManager;
    public BotManager BotManager;
    public Player Player;
    public GameObject _menuCamera;
    public GameObject _menuPanel, _gamePanel, _finishPanel;
    public InputField _nickname;
    public Transform _levelSliderMenu;

    public GameObject _spawnedPanel, _countDownPanel, _sortedPanel;
    public Text _rankText;
    public Transform _rankPanel;

    public Text _diamondText;
    public Transform _levelSlider;
    public Transform _eliminatedPanel;

    /// <summary>
    /// Dot appends _dot + 1 copies of " ." on each pass, and _dot cycles 1, 2, 0, so the suffix
    /// shows 2, 3, then 1 copies and repeats.
    /// </summary>
    int _dot = 1;

    /// <summary>
    /// Keeps LevelManager, BotManager and Player disabled until play starts. PlayerPrefs returns 0
    /// or an empty string for missing keys, so a first launch selects pen 0 and the nickname
    /// Player.
    /// </summary>
    void Awake()
    {
        LevelManager.enabled = false;
        BotManager.enabled = false;
        Player.enabled = false;

        _spawnedPanel.SetActive(false);
        _countDownPanel.SetActive(false);
        _sortedPanel.SetActive(false);

        // The saved pen index must lie within the children of Player._pens; that pen is shown and
        // remembered as the active one.
        Player._pens.GetChild(PlayerPrefs.GetInt("pen")).gameObject.SetActive(true);
        Player._activePen = Player._pens.GetChild(PlayerPrefs.GetInt("pen"));

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("nickname")))
        {
            _nickname.text = "Player";
            PlayerPrefs.SetString("nickname", "Player");
        }
        else
        {
            _nickname.text = PlayerPrefs.GetString("nickname");
        }

        // Level is diamond / 5 and progress is diamond % 5: 12 stored diamonds show level 2, next
        // level 3 and slider value 2.
        _levelSliderMenu.GetChild(3).GetComponent<Text>().text = (PlayerPrefs.GetInt("diamond") / 5).ToString();
        _levelSliderMenu.GetChild(4).GetComponent<Text>().text = ((PlayerPrefs.GetInt("diamond") / 5) + 1).ToString();
        _levelSliderMenu.GetComponent<Slider>().value = PlayerPrefs.GetInt("diamond") % 5;

        // The again flag is cleared before PlayButton runs, so only the one reload after
        // AgainButton skips the menu.
        if (PlayerPrefs.GetInt("again") == 1)
        {
            PlayerPrefs.SetInt("again", 0);
            PlayButton();
        }
        else
        {
            MenuUI();
        }
    }

    /// <summary>
    /// Only the two managers are enabled here; Player stays as Awake left it.
    /// </summary>
    public void PlayButton()
    {
        LevelManager.enabled = true;
        BotManager.enabled = true;
        GameUI();
    }

    public void LeftButton()
    {
        Player._activePen.gameObject.SetActive(false);
        // Adding childCount before subtracting 1 keeps the value non-negative, because C# % keeps
        // the sign of the left operand: with 4 pens, pen 0 wraps to 3.
        PlayerPrefs.SetInt("pen", (PlayerPrefs.GetInt("pen") + Player._pens.childCount - 1) % Player._pens.childCount);
        Debug.Log("L " + PlayerPrefs.GetInt("pen"));
        Player._pens.GetChild(PlayerPrefs.GetInt("pen")).gameObject.SetActive(true);
        Player._activePen = Player._pens.GetChild(PlayerPrefs.GetInt("pen"));
    }

    public void RightButton()
    {
        Player._activePen.gameObject.SetActive(false);
        // Steps forward with wrap-around, so with 4 pens, pen 3 becomes 0; the old pen was hidden
        // first so only one stays visible.
        PlayerPrefs.SetInt("pen", (PlayerPrefs.GetInt("pen") + 1) % Player._pens.childCount);
        Debug.Log("R " + PlayerPrefs.GetInt("pen"));
        Player._pens.GetChild(PlayerPrefs.GetInt("pen")).gameObject.SetActive(true);
        Player._activePen = Player._pens.GetChild(PlayerPrefs.GetInt("pen"));
    }

    public void ChangedNickname()
    {
        // Writes the field's current text to the nickname key, which Awake reads back on the next
        // load.
        PlayerPrefs.SetString("nickname", _nickname.text);
    }

    /// <summary>
    /// Runs as a coroutine and keeps animating every 0.1 s until _spawnedPanel is deactivated. The
    /// text is rebuilt from the base string on each pass, so dots do not pile up.
    /// </summary>
    public IEnumerator Dot()
    {
        _spawnedPanel.SetActive(true);
        
        while (_spawnedPanel.activeSelf)
        {

            _spawnedPanel.transform.GetChild(0).GetComponent<Text>().text = "Waiting other players . . .";
            for (int i = 0; i <= _dot; i++)
            {
                Debug.Log("i " + i);
                _spawnedPanel.transform.GetChild(0).GetComponent<Text>().text += " .";
            }
            yield return new WaitForSeconds(0.1f);
            _dot++;
            _dot %= 3;
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so names run from player_0 to player_998.
    /// </summary>
    public string GetNickname()
    {
        return "player_" + Random.Range(0, 999);
    }

    /// <summary>
    /// Only shows the panel and the number; nothing in this method hides it again.
    /// </summary>
    public void CountDown(int secs)
    {
        _countDownPanel.SetActive(true);
        _countDownPanel.transform.GetChild(0).GetComponent<Text>().text = secs.ToString();
    }

    /// <summary>
    /// Expects players ordered with the leader at index 0 and the next to be eliminated last;
    /// _gameTime drives the elimination notice on a 15-second cycle.
    /// </summary>
    public void Sorted(Transform[] players, float _gameTime)
    {
        if (_gameTime == 0)
        {
            _eliminatedPanel.gameObject.SetActive(false);
        }
        else
        {
            // Shown for the later part of each 15 s cycle: at _gameTime 7, 7 % 15 = 7 > 5, so the
            // notice shows and reads 8secs; at 20 the remainder is 5 and it is hidden.
            if (_gameTime % 15 > 5)
            {
                _eliminatedPanel.gameObject.SetActive(true);
            }
            else
            {
                _eliminatedPanel.gameObject.SetActive(false);
            }

            //Eliminated
            if (players.Length > 0)
            {
                // An entry with a Player component is the human player; every other entry is read
                // as a Bot.
                if (players[players.Length - 1].GetComponent<Player>())
                {
                    _eliminatedPanel.GetChild(0).GetComponent<Image>().color = players[players.Length - 1].GetComponent<Player>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
                    _eliminatedPanel.GetChild(1).GetComponent<Text>().text = players[players.Length - 1].GetComponent<Player>()._nickname + " will be eliminated in ";
                    _eliminatedPanel.GetChild(2).GetComponent<Text>().text = (15 - _gameTime % 15).ToString() + "secs";
                }
                else
                {

                    _eliminatedPanel.GetChild(0).GetComponent<Image>().color = players[players.Length - 1].GetComponent<Bot>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
                    _eliminatedPanel.GetChild(1).GetComponent<Text>().text = players[players.Length - 1].GetComponent<Bot>()._nickname + " will be eliminated in ";
                    _eliminatedPanel.GetChild(2).GetComponent<Text>().text = (15 - _gameTime % 15).ToString() + "secs";
                }
            }
        }
        // The panel widens by 100 per player, matching the 100-wide bars set below.
        _sortedPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(players.Length * 100, _sortedPanel.GetComponent<RectTransform>().sizeDelta.y);
        for (int i = 0; i < players.Length; i++)
        {
            
            if (players[i].GetComponent<Player>())
            {
                _sortedPanel.transform.GetChild(i).GetChild(0).GetComponent<Image>().color = players[i].GetComponent<Player>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
            }
            else
            {
                _sortedPanel.transform.GetChild(i).GetChild(0).GetComponent<Image>().color = players[i].GetComponent<Bot>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
            }
            
            // Bar height is scaled to the leader: a leader at z 50 and this player at z 25 give
            // 100, and a z of exactly 0 gets the full 200.
            var _height = players[i].position.z == 0 ? 200 : (200 * players[i].position.z / players[0].position.z);
            _sortedPanel.transform.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(100, _height);
            // The format ".#" keeps one decimal, so 12.34 shows as 12.3m.
            _sortedPanel.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = players[i].position.z.ToString(".#") + "m";

            // Child 0 of the bar's icon marks the leader and child 1 the last place. With a single
            // player only the leader mark shows, because i == 0 is tested first.
            if (i == 0)
            {
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else if (i == players.Length - 1)
            {
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
                _sortedPanel.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
        }
        // Bars beyond the current player count are hidden.
        for (int i = players.Length; i < _sortedPanel.transform.childCount; i++)
        {
            _sortedPanel.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// FinishGame is called before SortAll. The rank panel's child count sets how many entries are
    /// read, so SortAll must return at least that many.
    /// </summary>
    public void Finish()
    {
        BotManager.FinishGame();
        // Stays 0, so LevelSlide animates nothing, unless the Player is among the ranked rows.
        int _diamond = 0;
        var _players = BotManager.SortAll();
        for (int i = 0; i < _rankPanel.childCount; i++)
        {
            if (_players[i].GetComponent<Player>())
            {
                _rankPanel.GetChild(i).GetComponent<Image>().color = _players[i].GetComponent<Player>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
                // The format "##.0" drops a leading zero, so z 0.4 reads .4m and 12.34 reads
                // 12.3m.
                _rankPanel.GetChild(i).GetChild(0).GetComponent<Text>().text = (i + 1).ToString("##") + " " + _players[i].GetComponent<Player>()._nickname + "   " + _players[i].position.z.ToString("##.0") + "m";
                _rankPanel.GetChild(i).GetChild(1).gameObject.SetActive(_players[i].GetComponent<Player>()._death);
                // Ordinal suffix from the zero-based index: 0 gives 1st, 1 gives 2nd, 2 gives 3rd,
                // and anything later th.
                switch (i)
                {
                    case 0:
                        _rankText.text = (i + 1).ToString() + "st";
                        break;
                    case 1:
                        _rankText.text = (i + 1) + "nd";
                        break;
                    case 2:
                        _rankText.text = (i + 1) + "rd";
                        break;
                    default:
                        _rankText.text = (i + 1) + "th";
                        break;
                }

                _diamondText.text = _players[i].GetComponent<Player>()._diamond.ToString();
                _diamond = _players[i].GetComponent<Player>()._diamond;
                // The slider is set from the stored total before the new diamonds are added, so
                // LevelSlide animates from the old progress. For example, 12 stored plus 4 earned
                // shows level 2 at value 2, then saves 16.
                _levelSlider.GetChild(3).GetComponent<Text>().text = (PlayerPrefs.GetInt("diamond") / 5).ToString();
                _levelSlider.GetChild(4).GetComponent<Text>().text = ((PlayerPrefs.GetInt("diamond") / 5) + 1).ToString();
                _levelSlider.GetComponent<Slider>().value = PlayerPrefs.GetInt("diamond") % 5;
                PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond") + _players[i].GetComponent<Player>()._diamond);
            }
            else
            {
                _rankPanel.GetChild(i).GetComponent<Image>().color = _players[i].GetComponent<Bot>()._activePen.GetChild(0).GetComponent<MeshRenderer>().material.GetColor("_InnerColor");
                _rankPanel.GetChild(i).GetChild(0).GetComponent<Text>().text = (i + 1).ToString("##") + " " + _players[i].GetComponent<Bot>()._nickname + "   " + _players[i].position.z.ToString("##.0") + "m";
                _rankPanel.GetChild(i).GetChild(1).gameObject.SetActive(_players[i].GetComponent<Bot>()._death);

            }
        }
        FinishUI();
        StartCoroutine(LevelSlide(_diamond));
    }

    /// <summary>
    /// After a 2 s pause, spends one diamond per 0.1 s step. Each step either raises the slider by
    /// 1 or, at maxValue, resets it to 0 and raises both level labels by one, parsing them back
    /// from their text.
    /// </summary>
    IEnumerator LevelSlide(int _diamond)
    {
        yield return new WaitForSeconds(2);

        while (_diamond > 0)
        {
            Debug.Log("diamond " + _diamond);
            yield return new WaitForSeconds(0.1f);
            if (_levelSlider.GetComponent<Slider>().value == _levelSlider.GetComponent<Slider>().maxValue)
            {
                _levelSlider.GetChild(3).GetComponent<Text>().text = (System.Convert.ToInt32(_levelSlider.GetChild(3).GetComponent<Text>().text) + 1).ToString();
                _levelSlider.GetChild(4).GetComponent<Text>().text = (System.Convert.ToInt32(_levelSlider.GetChild(4).GetComponent<Text>().text) + 1).ToString();
                _levelSlider.GetComponent<Slider>().value = 0;

            }
            else
            {
                _levelSlider.GetComponent<Slider>().value += 1;
            }
            _diamond -= 1;
            if (_diamond <= 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sets the flag that Awake reads after the current scene reloads, so the next round starts
    /// without the menu.
    /// </summary>
    public void AgainButton()
    {
        PlayerPrefs.SetInt("again", 1);
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Each of these three methods leaves exactly one of the menu, game and finish panels active;
    /// the menu camera is on only in MenuUI.
    /// </summary>
    void MenuUI()
    {
        _menuPanel.SetActive(true);
        _gamePanel.SetActive(false);
        _finishPanel.SetActive(false);
        _menuCamera.SetActive(true);
    }

    void GameUI()
    {
        _menuPanel.SetActive(false);
        _gamePanel.SetActive(true);
        _finishPanel.SetActive(false);
        _menuCamera.SetActive(false);
    }

    void FinishUI()
    {
        _menuPanel.SetActive(false);
        _gamePanel.SetActive(false);
        _finishPanel.SetActive(true);
        _menuCamera.SetActive(false);
    }
}
