/*
 * Sets up and runs a race between one player and six bots. A coroutine spawns the bots two at a
 * time, gives each a nickname and colour, and keeps them disabled while a countdown runs;
 * StartGame then collects every racer into _allPlayers and enables them. Timer ranks the living
 * racers by z position once per second for the UI and eliminates the last one every 15 seconds
 * until one remains or 90 seconds have passed. Bots call back into this class for their tuning
 * values and when they spawn speed pickups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotManager : MonoBehaviour
{
    public UIManager UIManager;
    public Transform _tempBot;
    public Material[] _materials;
    public float _forwardMin;
    public float _forwardMax;
    public float _escapeMin;
    public float _escapeMax;

    /// <summary>
    /// Seven slots, filled by StartGame from children 1 to 7, which are the player followed by the
    /// six spawned bots; Sort and SortAll read every slot.
    /// </summary>
    Transform[] _allPlayers = new Transform[7];

    private void Start()
    {
        StartCoroutine(SpawnBots());
    }

    IEnumerator SpawnBots()
    {
        StartCoroutine(UIManager.Dot());

        int _mat = 0;
        // For i = 1 to 3, bots are spawned in pairs at (i, 0, -i) and (-i, 0, -i), giving x = ±1,
        // ±2, ±3 in staggered rows.
        for (int i = 1; i < 4; i++)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(.25f, 1f));
            var _bot = Instantiate(_tempBot, new Vector3(i, 0, -i), Quaternion.identity, transform);
            _bot.gameObject.SetActive(true);
            _bot.GetChild(0).name = UIManager.GetNickname();
            _bot.GetChild(0).GetComponent<Bot>()._nickname = _bot.GetChild(0).name;
            // _mat advances once per bot, so _materials needs at least six entries.
            _bot.GetChild(0).GetComponent<Bot>().SetColor(_materials[_mat]);
            // The bot stays disabled, so its Start, Update and AI do not run until StartGame
            // enables it.
            _bot.GetChild(0).GetComponent<Bot>().enabled = false;
            _mat++;
            yield return new WaitForSeconds(.5f);

            yield return new WaitForSeconds(UnityEngine.Random.Range(.25f, 1f));
            _bot = Instantiate(_tempBot, new Vector3(-i, 0, -i), Quaternion.identity, transform);
            _bot.gameObject.SetActive(true);
            _bot.GetChild(0).name = UIManager.GetNickname();
            _bot.GetChild(0).GetComponent<Bot>()._nickname = _bot.GetChild(0).name;
            _bot.GetChild(0).GetComponent<Bot>().SetColor(_materials[_mat]);
            _bot.GetChild(0).GetComponent<Bot>().enabled = false;
            _mat++;
            yield return new WaitForSeconds(.5f);
        }

        UIManager._spawnedPanel.SetActive(false);

        // Shows the values 3, 2 and 1 one second apart.
        for (int i = 3; i > 0; i--)
        {
            UIManager.CountDown(i);
            yield return new WaitForSeconds(1f);
        }
        UIManager._countDownPanel.SetActive(false);
        StartGame();
    }

    public float GetForward()
    {
        return UnityEngine.Random.Range(_forwardMin, _forwardMax);
    }

    public float GetEscape()
    {
        return UnityEngine.Random.Range(_escapeMin, _escapeMax);
    }

    private void StartGame()
    {
        // Index 0 is left out: index 1 holds the Player and later children hold bots, each racer
        // being the first grandchild.
        for (int i = 1; i < transform.childCount; i++)
        {
            _allPlayers[i - 1] = transform.GetChild(i).GetChild(0);
        }
        for (int i = 2; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponentInChildren<Bot>().enabled = true;
        }

        transform.GetChild(1).GetComponentInChildren<Player>().enabled = true;
        StartCoroutine(Timer());
    }

    public void Death()
    {
        Debug.Log("OLDUN KAYBETTIN");
        UIManager.Finish();
    }

    /// <summary>
    /// Returns only living racers, sorted in descending z so that the leader comes first.
    /// </summary>
    Transform[] Sort()
    {
        List<Transform> _temp = new List<Transform>();

        for (int i = 0; i < _allPlayers.Length; i++)
        {
            if (_allPlayers[i].GetComponent<Player>() && !_allPlayers[i].GetComponent<Player>()._death)
            {
                _temp.Add(_allPlayers[i]);
            }
            else if (_allPlayers[i].GetComponent<Bot>() && !_allPlayers[i].GetComponent<Bot>()._death)
            {
                _temp.Add(_allPlayers[i]);
            }
        }

        _temp.Sort(delegate (Transform x, Transform y)
        {
            return y.position.z.CompareTo(x.position.z);
        });

        return _temp.ToArray();
    }

    /// <summary>
    /// Like Sort, but dead racers are included.
    /// </summary>
    public Transform[] SortAll()
    {
        List<Transform> _temp = new List<Transform>();

        for (int i = 0; i < _allPlayers.Length; i++)
        {
            if (_allPlayers[i].GetComponent<Player>())
            {
                _temp.Add(_allPlayers[i]);
            }
            else if (_allPlayers[i].GetComponent<Bot>())
            {
                _temp.Add(_allPlayers[i]);
            }
        }

        _temp.Sort(delegate (Transform x, Transform y)
        {
            return y.position.z.CompareTo(x.position.z);
        });

        return _temp.ToArray();
    }

    IEnumerator Timer()
    {
        float _gameTime = 0;

        yield return new WaitForSeconds(1f);
        // During the first ten seconds of updates, _gameTime is still 0, so the time passed to the
        // UI is 0.
        UIManager.Sorted(Sort(), _gameTime % 10);
        UIManager._sortedPanel.SetActive(true);

        for (int i = 1; i < 10; i++)
        {
            yield return new WaitForSeconds(1f);
            UIManager.Sorted(Sort(), _gameTime % 10);
        }

        while (_gameTime < 90f)
        {
            yield return new WaitForSeconds(1f);
            _gameTime++;

            // Eliminations happen at 15, 30, 45, 60, 75 and 90 seconds; six of them can take seven
            // racers down to one.
            if (_gameTime % 15 == 0)
            {
                DeathLast();
            }

            UIManager.Sorted(Sort(), _gameTime);

            // When one racer is left, setting the time to 90 ends the loop and leads to the
            // finish.
            if (Sort().Length == 1)
            {
                if (Sort()[0].GetComponent<Player>())
                {
                    Debug.Log("OYUN BITTI KAZANDIN");
                    Sort()[0].GetComponent<Player>()._confetti.SetActive(true);
                    Sort()[0].GetComponent<Player>().enabled = false;
                }
                else
                {
                    Debug.Log("OLDUN KAYBETTIN");
                }
                _gameTime = 90f;
            }
        }
        yield return new WaitForSeconds(2.5f);
        UIManager.Finish();
    }

    void DeathLast()
    {
        Transform[] _lastSorted = Sort();
        if (_lastSorted.Length > 0)
        {
            // The racer in last place is a Player or a Bot, and whichever component it carries
            // gets the Death call.
            if (_lastSorted[_lastSorted.Length - 1].GetComponent<Player>())
            {
                _lastSorted[_lastSorted.Length - 1].GetComponent<Player>().Death();
            }
            else
            {
                _lastSorted[_lastSorted.Length - 1].GetComponent<Bot>().Death();
            }
        }
    }

    public void CreateSpeeder(float _zPos)
    {
        UIManager.LevelManager.CreateSpeeder(_zPos);
    }

    public void FinishGame()
    {
        // Turns off the same bots and player that StartGame turned on.
        for (int i = 2; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponentInChildren<Bot>().enabled = false;
        }
        transform.GetChild(1).GetComponentInChildren<Player>().enabled = false;
    }
}
