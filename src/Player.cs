/*
 * Drives the human-controlled racer: mouse drag steers it, it moves forward at a set speed and it
 * loses ink over time, losing it faster while an obstacle is directly ahead. Update reads the
 * input and counts down the power timers, and FixedUpdate moves the racer and drains its ink,
 * calling Death once the ink is gone. After Death, Update drains the remaining ink into the puddle
 * and then tells the BotManager that the game is lost. The pickup methods vibrate the device and
 * set a 5-second power timer or refill the ink.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    #region Variables
    public Transform _pens;
    public TrailRenderer _trailRenderer;
    public Transform _flowRenderer;
    public Transform _environment;
    public float _maxHorizontal;
    public float _speed = 2.5f;
    public GameObject _confetti;
    private Rigidbody _rigidbody;
    public Transform _activePen;
    private float _xTarget;
    /// <summary>
    /// Mouse x from the previous frame, so that the drag delta is measured per frame.
    /// </summary>
    private float _lastMouseX;
    private bool _obstacle;
    public bool _death = false;
    private float _baseSpeed;

    float _shieldPower = 0;
    float _speedPower = 0f;
    float _growPower = 0f;
    Transform _flow;

    public String _nickname;
    public int _diamond = 0;
    #endregion
    /// <summary>
    /// The pen model is fixed for the player: _activePen is assigned rather than chosen at random
    /// as it is for bots.
    /// </summary>
    public void Awake()
    {
        _rigidbody = transform.GetComponent<Rigidbody>();
        transform.GetComponent<ConfigurableJoint>().connectedBody = _pens.GetComponent<Rigidbody>();

        _confetti.SetActive(false);
    }

    private void Start()
    {
        // Trail and puddle take the pen body's material, so all three share its colour.
        _trailRenderer.material = _activePen.GetChild(0).GetComponent<MeshRenderer>().material;
        _flowRenderer.GetComponent<MeshRenderer>().material = _activePen.GetChild(0).GetComponent<MeshRenderer>().material;

        _baseSpeed = _speed;

        _nickname = PlayerPrefs.GetString("nickname");
        _diamond = 0;
    }

    private void Update()
    {
        if (!_death)
        {
            // On the frame the button goes down, the stored x equals the current x, so the first
            // delta is 0 and the racer does not jump.
            _lastMouseX = Input.GetKeyDown(KeyCode.Mouse0) ? Input.mousePosition.x : _lastMouseX;
            // Example: a 30-pixel drag in one frame gives _xTarget = 30, which becomes a 10-unit x
            // offset that FixedUpdate then lerps toward.
            _xTarget = Input.GetKey(KeyCode.Mouse0) ? Input.mousePosition.x - _lastMouseX : 0;
            _lastMouseX = Input.mousePosition.x;

            _shieldPower -= Time.deltaTime;
            _speedPower -= Time.deltaTime;
            _growPower -= Time.deltaTime;

            _speed = _speedPower < 0 ? _baseSpeed : _baseSpeed * 1.25f;
            _trailRenderer.startWidth = _growPower < 0 ? .1f : .25f;
            // This branch runs only while alive, so the collider is on exactly when no shield is
            // active.
            transform.GetComponent<BoxCollider>().enabled = _shieldPower < 0 || _death;
            _activePen.GetChild(1).gameObject.SetActive(!transform.GetComponent<BoxCollider>().enabled);
            _obstacle = false;

            RaycastHit hit;
            if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward), out hit, .5f))
            {
                Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
                if (hit.transform.tag == "Obstacle")
                {
                    _obstacle = true;
                    // Vibrates on each frame of obstacle contact.
                    Handheld.Vibrate();
                }
            }
            else
            {
                Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward) * 1, Color.white);
                _obstacle = false;
                _flow = null;
            }
        }
        else
        {
            // Once dead, the ink keeps draining at deltaTime / 5 into the puddle created by Death.
            if (_activePen.GetChild(0).localScale.y > 0)
            {
                _activePen.GetChild(0).localScale -= new Vector3(0, Time.deltaTime / 5, 0);
                if (_flow)
                {
                    _flow.localScale += new Vector3(Time.deltaTime / 5, 0, Time.deltaTime / 5);
                }
            }
            else
            {
                // When the ink runs out, the manager is told on every frame that follows.
                GetComponentInParent<BotManager>().Death();
            }
        }
    }

    public void Death()
    {
        _death = true;
        transform.GetComponent<ConfigurableJoint>().connectedBody = null;
        transform.GetComponent<BoxCollider>().enabled = false;

        // Death creates the puddle itself, because the drain after death only grows an existing
        // _flow.
        _flow = Instantiate(_flowRenderer, transform.position + new Vector3(0, 0.001f, 0), Quaternion.identity, _environment);
    }

    private void FixedUpdate()
    {
        if (!_death)
        {
            // Movement works as it does for bots, but here _xTarget comes from the mouse.
            Vector3 targetPosition = _rigidbody.position + new Vector3(_xTarget / 3, 0, _speed);
            _rigidbody.position = Vector3.Lerp(_rigidbody.position, targetPosition, Time.deltaTime);
            _rigidbody.position = new Vector3(Mathf.Clamp(_rigidbody.position.x, -_maxHorizontal, _maxHorizontal), 0, _rigidbody.position.z);

            // Steady drain: deltaTime / 100 per fixed step empties a full pen in 100 seconds even
            // without obstacles.
            _activePen.GetChild(0).localScale -= new Vector3(0, Time.deltaTime / 100, 0);

            // Contact with an obstacle adds a drain of deltaTime / 5 on top, emptying a full pen
            // in about 5 seconds.
            if (_activePen.GetChild(0).localScale.y > 0 && _obstacle)
            {
                _activePen.GetChild(0).localScale -= new Vector3(0, Time.deltaTime / 5, 0);
                if (_flow == null)
                {
                    _flow = Instantiate(_flowRenderer, transform.position + new Vector3(0, 0.001f, 0), Quaternion.identity, _environment);
                    _flow.localScale += new Vector3(Time.deltaTime * 1.5f, 0, Time.deltaTime * 1.5f);
                }
                else
                {
                    _flow.localScale += new Vector3(Time.deltaTime / 5, 0, Time.deltaTime / 5);
                }
            }
            else if (_activePen.GetChild(0).localScale.y <= 0)
            {
                Death();
            }
        }
    }

    public void Diamond()
    {
        Handheld.Vibrate();
        // Counts diamonds collected during this race; Start resets the count to 0.
        _diamond++;
    }

    public void Heart()
    {
        Handheld.Vibrate();
        // Refills the ink to full.
        _activePen.GetChild(0).localScale = new Vector3(1, 1, 1);
    }

    public void Speed()
    {
        Handheld.Vibrate();
        _speedPower = 5f;
        GetComponentInParent<BotManager>().CreateSpeeder(transform.position.z);
    }

    public void Shield()
    {
        Handheld.Vibrate();
        _shieldPower = 5f;
    }

    public void Grow()
    {
        Handheld.Vibrate();
        _growPower = 5f;
    }
}
