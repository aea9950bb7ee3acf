// Stands in for Unity (not Unity): plain box physics, world-aligned, scale ignored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> _touching = new HashSet<(BoxCollider, BoxCollider)>();

        static bool Live(BoxCollider box)
        {
            return box && box.enabled && box.gameObject.activeInHierarchy;
        }

        static float[] Corner(BoxCollider box, float sign)
        {
            var at = box.transform.position + box.center + box.size * (sign / 2);
            return new[] { at.x, at.y, at.z };
        }

        /// <summary>
        /// The nearest enabled box within maxDistance, triggers included; a box that holds the
        /// origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var d = direction.normalized;
            float[] from = { origin.x, origin.y, origin.z }, along = { d.x, d.y, d.z };
            foreach (var box in Host.Colliders)
            {
                if (!Live(box))
                {
                    continue;
                }
                float[] min = Corner(box, -1), max = Corner(box, 1);
                float near = 0, far = hitInfo.transform ? hitInfo.distance : maxDistance;
                bool inside = true;
                for (int a = 0; a < 3 && near <= far; a++)
                {
                    inside &= from[a] > min[a] && from[a] < max[a];
                    if (along[a] == 0)
                    {
                        far = from[a] < min[a] || from[a] > max[a] ? -1 : far;
                        continue;
                    }
                    float t1 = (min[a] - from[a]) / along[a], t2 = (max[a] - from[a]) / along[a];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far)
                {
                    hitInfo.transform = box.transform;
                    hitInfo.distance = near;
                }
            }
            return hitInfo.transform;
        }

        /// <summary>
        /// Pushes each body (a Rigidbody with a solid box) out of the solid boxes without one, and
        /// sends OnTriggerEnter when it first overlaps a trigger.
        /// </summary>
        internal static void Step()
        {
            var boxes = Host.Colliders.FindAll(Live);
            var touching = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (var body in boxes)
            {
                if (body.isTrigger || !body.GetComponent<Rigidbody>())
                {
                    continue;
                }
                foreach (var other in boxes)
                {
                    // Pairs of two bodies are skipped, so rigidbodies never push each other here,
                    // unlike Unity.
                    if (other == body || (!other.isTrigger && other.GetComponent<Rigidbody>()))
                    {
                        continue;
                    }
                    float[] min = Corner(body, -1), max = Corner(body, 1), otherMin = Corner(other, -1), otherMax = Corner(other, 1);
                    int axis = 0;
                    float[] overlap = new float[3];
                    for (int a = 0; a < 3; a++)
                    {
                        overlap[a] = Math.Min(max[a], otherMax[a]) - Math.Max(min[a], otherMin[a]);
                        axis = overlap[a] < overlap[axis] ? a : axis;
                    }
                    if (overlap[axis] <= 0)
                    {
                        continue;
                    }
                    if (other.isTrigger)
                    {
                        touching.Add((body, other));
                        if (!_touching.Contains((body, other)))
                        {
                            // Only the trigger's own behaviours get OnTriggerEnter here. Unity
                            // sends it to the body's object too, and also sends OnTriggerStay and
                            // OnTriggerExit, which this stub never does.
                            foreach (var behaviour in other.gameObject._components.FindAll(c => c is MonoBehaviour))
                            {
                                Host.Send((MonoBehaviour)behaviour, "OnTriggerEnter", body);
                            }
                        }
                        continue;
                    }
                    float[] push = new float[3];
                    push[axis] = min[axis] + max[axis] < otherMin[axis] + otherMax[axis] ? -overlap[axis] : overlap[axis];
                    body.transform.position += new Vector3(push[0], push[1], push[2]);
                }
            }
            _touching = touching;
        }
    }
}
