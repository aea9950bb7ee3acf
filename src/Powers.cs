/*
 * A pickup that reacts when any collider enters its trigger. If that collider is a Player or a
 * Bot, the pickup calls the method that matches its configured Type. In every case it then hides
 * its first two children, disables its collider and destroys itself half a second later. The
 * _effect object starts hidden and is shown only when a Player collects the pickup.
 */
using UnityEngine;

public class Powers : MonoBehaviour
{
    public Type _type;
    public GameObject _effect;

    public enum Type { Diamond, Heart, Speed, Shield, Grow }
     
    void Awake()
    {
        _effect.SetActive(false);
    }

    void OnTriggerEnter(Collider collider)
    {
        // Player is checked before Bot, so an object carrying both components is treated only as a
        // Player.
        if (collider.GetComponent<Player>())
        {
            ApplyPlayer(collider.GetComponent<Player>());
            _effect.SetActive(true);
        }
        else if (collider.GetComponent<Bot>())
        {
            ApplyBot(collider.GetComponent<Bot>());
        }

        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        // Its trigger goes off too, so no one else collects it in that time.
        GetComponent<Collider>().enabled = false;
        // Invoke finds the method by name, so the parameterless Destroy below runs after 0.5 s,
        // which leaves the effect time to show.
        Invoke("Destroy", 0.5f);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }

    void ApplyPlayer(Player _player)
    {
        switch (_type)
        {
            case Type.Diamond:
                _player.Diamond();
                break;
            case Type.Heart:
                _player.Heart();
                break;
            case Type.Speed:
                _player.Speed();
                break;
            case Type.Shield:
                _player.Shield();
                break;
            case Type.Grow:
                _player.Grow();
                break;
            default:
                break;
        }
    }

    void ApplyBot(Bot _bot)
    {
        switch (_type)
        {
            case Type.Diamond:
                _bot.Diamond();
                break;
            case Type.Heart:
                _bot.Heart();
                break;
            case Type.Speed:
                _bot.Speed();
                break;
            case Type.Shield:
                _bot.Shield();
                break;
            case Type.Grow:
                _bot.Grow();
                break;
            default:
                break;
        }
    }
}
