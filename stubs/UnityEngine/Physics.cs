// Stand-in for the Unity engine's Camera (orthographic, looking along +z), Physics.Raycast against
// BoxColliders by their axis-aligned world bounds, Ray, RaycastHit, Collider, BoxCollider and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The first enabled camera on an active object.
        public static Camera main
        {
            // Tags are ignored, unlike Unity, where Camera.main is the first enabled camera tagged
            // MainCamera.
            get
            {
                foreach (Component c in Engine.components)
                {
                    Camera camera = c as Camera;
                    if ((object)camera != null && camera.enabled && camera.gameObject.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Always orthographic with the ray along +z, ignoring the camera's rotation, unlike Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = transform.position;
            return new Ray(new Vector3(
                o.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                o.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize,
                o.z), new Vector3(0f, 0f, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 o = transform.position;
            return new Vector3(
                ((position.x - o.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - o.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                position.z - o.z);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            float length = (float)Math.Sqrt(direction.sqrMagnitude);
            this.direction = length == 0f ? direction : direction / length;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo);

        // The nearest enabled BoxCollider on an active object along the ray.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 d = new Ray(origin, direction).direction;
            float best = float.PositiveInfinity;
            // No layer is skipped, unlike Unity, whose default raycast leaves out the Ignore
            // Raycast layer.
            foreach (Component c in Engine.components)
            {
                BoxCollider box = c as BoxCollider;
                if ((object)box == null || !box.enabled || !box.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Transform t = box.transform;
                Vector3 scale = t.lossyScale;
                Vector3 center = t.position + Transform.Mul(box.center, scale);
                Vector3 half = Transform.Mul(box.size, scale) * 0.5f;
                float distance;
                if (Hits(origin, d, center, half, out distance) && distance < best)
                {
                    best = distance;
                    hitInfo.transform = t;
                }
            }
            return (object)hitInfo.transform != null;
        }

        static bool Hits(Vector3 origin, Vector3 d, Vector3 center, Vector3 half, out float distance)
        {
            float near = 0f;
            float far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z };
            float[] dir = { d.x, d.y, d.z };
            float[] c = { center.x, center.y, center.z };
            float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float min = c[i] - h[i];
                float max = c[i] + h[i];
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (o[i] < min || o[i] > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o[i]) / dir[i];
                float t2 = (max - o[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray starting inside a box hits it at distance 0 here, unlike Unity, which does not
            // report colliders that contain the ray origin.
            distance = near;
            return near <= far;
        }
    }

    // Unity's built-in layer numbers; any other name gets the next free number from 8 on, the same each time.
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                // Unity returns -1 for a name with no layer; here the first unknown name gets 8 +
                // 5 - 5 = 8, the next 9.
                layer = 8 + layers.Count - 5;
                layers[layerName] = layer;
            }
            return layer;
        }
    }
}
