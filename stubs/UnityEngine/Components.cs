// Stands in for Unity (not Unity): the plain components that the scripts read and set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class TrailRenderer : Component
    {
        public Material material;
        public float startWidth;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    /// <summary>
    /// This stub builds a material with no shader, whereas Unity's Material constructors need a
    /// shader or another material.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out var value) ? value : new Color(0, 0, 0);
        }
    }
}
