/*
 * Builds a random track of 499 rows in front of the start, each row placing a ground piece and
 * sometimes an obstacle or one or two power-ups. The first three children are hidden at start, and
 * the pieces are copied from the _grounds, _obstacles and _powers holders and parented to this
 * object. CreateSpeeder adds pickups behind a given z position when a racer collects a speed
 * boost.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public Transform _grounds;
    public Transform _obstacles;
    public Transform _powers;

    private void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        BuildLevel();
    }

    private void BuildLevel()
    {
        int _lastZ = 0;

        // Rows sit 4 units apart starting at z = 24, so the last one, at z = 499, is at z = 2016.
        for (int z = 1; z < 500; z++)
        {
            int _res = UnityEngine.Random.Range(0, 100);
            // The first ground type is used 90% of the time, and always once more than five rows
            // have passed since the last obstacle.
            if (_res < 90 || z - _lastZ > 5)
            {
                Instantiate(_grounds.GetChild(0), new Vector3(0, 0, 20 + (z * 4)), Quaternion.identity, transform);
                if (UnityEngine.Random.Range(0, 100) < 25 || z - _lastZ > 5)
                {
                    _lastZ = z;
                    // The obstacle is offset 0.5 to 3 units and switches side with row parity: odd
                    // rows to the right (+x), even rows to the left.
                    float x = UnityEngine.Random.Range(.5f, 3f);
                    x = z % 2 == 1 ? x : -x;
                    Instantiate(_obstacles.GetChild(UnityEngine.Random.Range(0, _obstacles.childCount)), new Vector3(x, 0, 20 + (z * 4)), Quaternion.identity, transform);
                }
                else if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    // The integer Range(1, 3) gives 1 or 2 power-ups.
                    int _powerCount = UnityEngine.Random.Range(1, 3);
                    int[] xArr = { -4, -2, -1, 0, 1, 2, 4 };
                    for (int i = 0; i < _powerCount; i++)
                    {
                        int xRes = UnityEngine.Random.Range(0, xArr.Length);
                        Instantiate(_powers.GetChild(UnityEngine.Random.Range(0, _powers.childCount)), new Vector3(xArr[xRes], 0, 20 + (z * 4)), Quaternion.identity, transform);
                        // The chosen slot takes its neighbour's value, so a second pick of index 3
                        // (0) yields 1 rather than 0 again.
                        xArr[xRes] = xArr[(xRes + 1) % xArr.Length];
                    }
                }
            }
            else
            {
                Instantiate(_grounds.GetChild(1), new Vector3(0, 0, 20 + (z * 4)), Quaternion.identity, transform);
                if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    int _powerCount = UnityEngine.Random.Range(1, 3);
                    float[] xArr = { -2.5f, -1.5f, -0.5f, 0.5f, 1.5f, 2.5f };
                    for (int i = 0; i < _powerCount; i++)
                    {
                        int xRes = UnityEngine.Random.Range(0, xArr.Length);
                        Instantiate(_powers.GetChild(UnityEngine.Random.Range(0, _powers.childCount)), new Vector3(xArr[xRes], 0, 20 + (z * 4)), Quaternion.identity, transform);
                        xArr[xRes] = xArr[(xRes + 1) % xArr.Length];
                    }
                }
            }
        }
    }

    private void ResetLevel()
    {
        // Keeps the first four children and rebuilds every generated piece.
        for (int i = 4; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        BuildLevel();
    }

    public void CreateSpeeder(float _zPos)
    {
        int[] xArr = { -4, -2, -1, 0, 1, 2, 4 };
        // i takes the values 2 and 5, so two copies of the third power-up are placed at z - 10 and
        // z - 25, behind the caller.
        for (int i = 2; i <= 6; i += 3)
        {
            int xRes = UnityEngine.Random.Range(0, xArr.Length);
            Instantiate(_powers.GetChild(2), new Vector3(xArr[xRes], 0, _zPos - (i * 5)), Quaternion.identity, transform);
        }
    }
}
