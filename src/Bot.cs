/*
 * Runs one computer-driven racer: it picks a random pen model on wake, moves forward with a
 * lateral steering value, and loses ink while an obstacle blocks it, leaving a growing puddle
 * behind. Steering comes from a coroutine that casts five rays every _ai seconds and writes
 * _xTarget, which FixedUpdate turns into movement. Update counts down the shield, speed and grow
 * timers that the pickup methods set to 5 seconds, and applies their effects. Death is reached
 * either from within this class when the pen's ink scale hits zero or from outside through the
 * public Death method.
 */
using UnityEngine;
using System.Collections;
using System;

public class Bot : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Parent of the alternative pen models; for each one, child 0 is the body whose y scale is the
    /// remaining ink, child 1 the shield model and child 2 another coloured part.
    /// </summary>
    public Transform _pens;
    public TrailRenderer _trailRenderer;
    public Transform _flowRenderer;
    public Transform _environment;
    public float _maxHorizontal;
    public float _speed = 2.5f;
    private Rigidbody _rigidbody;
    public Transform _activePen;
    /// <summary>
    /// Lateral steering set by AI and read by FixedUpdate; 0 means straight ahead.
    /// </summary>
    private float _xTarget;
    /// <summary>
    /// Set by the short forward ray in Update and read at the start of the next Update, so the ink
    /// drain lags detection by one frame.
    /// </summary>
    private bool _obstacle;
    public bool _death = false;
    private float _baseSpeed;

    /// <summary>
    /// Power-up timers in seconds; a value below zero means the power is off, and each pickup
    /// resets its timer to 5.
    /// </summary>
    float _shieldPower = 0;
    float _speedPower = 0f;
    float _growPower = 0f;
    Transform _flow;

    public String _nickname;

    public float _forward;
    public float _move;
    public float _escape;

    /// <summary>
    /// Delay in seconds between AI passes, drawn once per bot in Awake.
    /// </summary>
    public float _ai;
    #endregion

    private void Awake()
    {
        Debug.Log("BOT swpan oldu" + transform);
        // Every pen model and its shield child are hidden first, so that only the randomly chosen
        // pen stays visible.
        for (int i = 0; i < _pens.childCount; i++)
        {
            _pens.GetChild(i).gameObject.SetActive(false);
            _pens.GetChild(i).GetChild(1).gameObject.SetActive(false);
        }
        // The integer Range excludes its maximum, so any child index from 0 to childCount - 1 can
        // be chosen.
        var _res = UnityEngine.Random.Range(0, _pens.childCount);
        _pens.GetChild(_res).gameObject.SetActive(true);
        _activePen = _pens.GetChild(_res);
        _rigidbody = transform.GetComponent<Rigidbody>();
        // Joins the bot's body to the pens' rigidbody; Death clears this link.
        transform.GetComponent<ConfigurableJoint>().connectedBody = _pens.GetComponent<Rigidbody>();

        _baseSpeed = _speed;

        // A BotManager must sit on an ancestor object, because both tuning values come from its
        // random ranges.
        _forward = GetComponentInParent<BotManager>().GetForward();
        _escape = GetComponentInParent<BotManager>().GetEscape();
        _move = UnityEngine.Random.Range(0, 10);
        _ai = UnityEngine.Random.Range(.01f, .025f);
    }

    /// <summary>
    /// Awake has to run before this, because it reads _activePen, which Awake sets.
    /// </summary>
    public void SetColor(Material _material)
    {
        _activePen.GetChild(0).GetComponent<MeshRenderer>().material = _material;
        _activePen.GetChild(2).GetComponent<MeshRenderer>().material = _material;
        _trailRenderer.material = _material;
        _flowRenderer.GetComponent<MeshRenderer>().material = _material;
    }

    /// <summary>
    /// Unity calls Start only once the component is enabled, so the AI loop begins when the bot is
    /// enabled rather than when it is spawned.
    /// </summary>
    private void Start()
    {
        StartCoroutine(AIStart());
    }

    private void Update()
    {
        if (_activePen.GetChild(0).localScale.y > 0 && _obstacle)
        {
            // Draining Time.deltaTime / 5 per frame empties a full pen of scale 1 after 5 seconds
            // of steady contact.
            _activePen.GetChild(0).localScale -= new Vector3(0, Time.deltaTime / 5, 0);
            if (!_flow)
            {
                // The puddle is parented to _environment rather than to the bot, so it stays where
                // it was dropped; the first frame gives it a larger boost of deltaTime * 1.5.
                _flow = Instantiate(_flowRenderer, transform.position + new Vector3(0, 0.001f, 0), Quaternion.identity, _environment);
                _flow.localScale += new Vector3(Time.deltaTime * 1.5f, 0, Time.deltaTime * 1.5f);
            }
            else
            {
                _flow.localScale += new Vector3(Time.deltaTime / 5, 0, Time.deltaTime / 5);
            }
        }
        else if(_activePen.GetChild(0).localScale.y <= 0)
        {
            Death();
        }

        _shieldPower -= Time.deltaTime;
        _speedPower -= Time.deltaTime;
        _growPower -= Time.deltaTime;

        // For example, a base speed of 2.5 becomes 3.125 for the 5 seconds after Speed is picked
        // up.
        _speed = _speedPower < 0 ? _baseSpeed : _baseSpeed * 1.25f;
        _trailRenderer.startWidth = _growPower < 0 ? .1f : .25f;
        // The collider is off while shielded, so obstacles cannot hit the bot, and after death;
        // the shield model (child 1) shows only while shielded.
        transform.GetComponent<BoxCollider>().enabled = _shieldPower < 0 && !_death;
        _activePen.GetChild(1).gameObject.SetActive(!transform.GetComponent<BoxCollider>().enabled && !_death);
        // Only an obstacle hit by the raycast below sets _obstacle.
        _obstacle = false;

        RaycastHit hit;
        // A 0.5-unit ray cast from 0.25 above the bot's origin detects contact directly ahead.
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward), out hit, .5f))
        {
            Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
            if (hit.transform.tag == "Obstacle")
            {
                _obstacle = true;
            }
        }
        else
        {
            Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward) * 1, Color.white);
            _obstacle = false;
            // Only a full miss clears _flow, so the next contact starts a new puddle; a hit on
            // something that is not an obstacle keeps the old one.
            _flow = null;
        }
    }

    public void Death()
    {
        _death = true;
        transform.GetComponent<ConfigurableJoint>().connectedBody = null;
        transform.GetComponent<BoxCollider>().enabled = false;
    }

    private void FixedUpdate()
    {
        if (!_death)
        {
            // In FixedUpdate, Time.deltaTime is the fixed step, so with a step of 0.02 the bot
            // covers 2% of the offset: 0.05 in z at speed 2.5, plus 2% of _xTarget / 3 in x.
            Vector3 targetPosition = _rigidbody.position + new Vector3(_xTarget / 3, 0, _speed);
            _rigidbody.position = Vector3.Lerp(_rigidbody.position, targetPosition, Time.deltaTime);
            // Holds y at 0 and keeps x within ±_maxHorizontal.
            _rigidbody.position = new Vector3(Mathf.Clamp(_rigidbody.position.x, -_maxHorizontal, _maxHorizontal), 0, _rigidbody.position.z);
        }
    }

    IEnumerator AIStart()
    {
        // The loop ends after death, so a dead bot stops steering.
        while (!_death)
        {
            yield return new WaitForSeconds(_ai);
            AI();
        }
    }

    private void AI()
    {
        // Each pass starts again from straight ahead, and the checks below run in order, so a
        // later ray's decision overrides an earlier one; the left side ray has the last word.
        _xTarget = 0;
        RaycastHit hit;
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward), out hit, _forward))
        {
            if (hit.transform.tag == "Obstacle")
            {
                // Steers toward the track centre: from x > 0 it turns negative, otherwise
                // positive.
                if (transform.position.x > 0f)
                {
                    _xTarget = -_escape;
                }
                else
                {
                    _xTarget = _escape;
                }
            }
            else if (hit.transform.tag == "Power")
            {

            }
            else if (hit.transform.tag == "Player")
            {
                if (transform.position.x > 0f)
                {
                    // Another racer ahead causes a swerve five times stronger than the one for an
                    // obstacle.
                    _xTarget = -_escape * 5;
                }
                else
                {
                    _xTarget = _escape * 5;
                }
            }
        }

        RaycastHit hitL1;
        // The diagonal rays steer away from obstacles and racers on their side, and toward
        // power-ups on that side.
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward + (Vector3.left / 2)), out hitL1, _forward))
        {
            if (hitL1.transform.tag == "Obstacle")
            {
                _xTarget = _escape;
            }
            else if (hitL1.transform.tag == "Power")
            {
                _xTarget = -_escape;
            }
            else if (hitL1.transform.tag == "Player")
            {
                _xTarget = _escape;
            }
        }

        RaycastHit hitR1;
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward + (Vector3.right / 2)), out hitR1, _forward))
        {
            if (hitR1.transform.tag == "Obstacle")
            {
                _xTarget = -_escape;
            }
            else if (hitR1.transform.tag == "Power")
            {
                _xTarget = _escape;
            }
            else if (hitR1.transform.tag == "Player")
            {
                _xTarget = -_escape;
            }
        }

        RaycastHit hitR2;
        // The side rays are half as long as the forward rays and react only to power-ups and
        // racers.
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.right), out hitR2, _forward / 2))
        {
            if (hitR2.transform.tag == "Obstacle")
            {

            }
            else if (hitR2.transform.tag == "Power")
            {
                _xTarget = _escape;
            }
            else if (hitR2.transform.tag == "Player")
            {
                _xTarget = -_escape;
            }
        }

        RaycastHit hitL2;
        if (Physics.Raycast(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.left), out hitL2, _forward / 2))
        {
            if (hitL2.transform.tag == "Obstacle")
            {

            }
            else if (hitL2.transform.tag == "Power")
            {
                _xTarget = -_escape;
            }
            else if (hitL2.transform.tag == "Player")
            {
                _xTarget = _escape;
            }
        }

        // Rays that missed keep the default hit distance of 0, so they are drawn with zero length.
        Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
        Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward + (Vector3.left / 2)) * hitL1.distance, Color.yellow);
        Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.forward + (Vector3.right / 2)) * hitR1.distance, Color.yellow);

        Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.left) * hitL2.distance, Color.yellow);
        Debug.DrawRay(transform.position + new Vector3(0f, .25f, 0f), transform.TransformDirection(Vector3.right) * hitR2.distance, Color.yellow);
    }

    public void Diamond()
    {
    }

    public void Heart()
    {
        // Refills the ink to full by resetting the body's scale.
        _activePen.GetChild(0).localScale = new Vector3(1, 1, 1);
    }

    public void Speed()
    {
        _speedPower = 5f;
        // The manager passes the bot's z position on so that extra pickups are placed behind it.
        GetComponentInParent<BotManager>().CreateSpeeder(transform.position.z);
    }

    public void Shield()
    {
        _shieldPower = 5f;
    }

    public void Grow()
    {
        _growPower = 5f;
    }
}
