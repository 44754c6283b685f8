// Stand-in for the parts of the Unity engine (UnityEngine, UnityEngine.UI) that the scripts call:
// one scene of objects, plain sphere contacts and rays, no renderer. Unity itself can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine {

    public struct Vector3 {

        public float x;
        public float y;
        public float z;

        public Vector3 (float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero {
            get { return new Vector3 (0f, 0f, 0f); }
        }

        public static float Distance (Vector3 a, Vector3 b) {
            Vector3 d = a - b;
            return (float) Math.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) {
            return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator - (Vector3 a, Vector3 b) {
            return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator * (Vector3 a, float d) {
            return new Vector3 (a.x * d, a.y * d, a.z * d);
        }

        public override string ToString () {
            return string.Format (CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Quaternion {

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion (float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity {
            get { return new Quaternion (0f, 0f, 0f, 1f); }
        }

        // A turn of angle degrees about axis; a zero axis gives no turn.
        public static Quaternion AngleAxis (float angle, Vector3 axis) {
            float length = Vector3.Distance (axis, Vector3.zero);
            if (length == 0f) {
                return identity;
            }
            double half = angle * Math.PI / 360.0;
            Vector3 v = axis * (float) (Math.Sin (half) / length);
            return new Quaternion (v.x, v.y, v.z, (float) Math.Cos (half));
        }

        public static Quaternion operator * (Quaternion a, Quaternion b) {
            return new Quaternion (
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator * (Quaternion q, Vector3 v) {
            Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0f) * new Quaternion (-q.x, -q.y, -q.z, q.w);
            return new Vector3 (r.x, r.y, r.z);
        }
    }

    public class Object {

        // The objects of the one loaded scene.
        static readonly List<GameObject> scene = new List<GameObject> ();

        internal static void Join (GameObject gameObject) {
            scene.Add (gameObject);
        }

        // Empties the scene, as loading another one does.
        public static void ClearScene () {
            scene.Clear ();
        }

        public static T FindObjectOfType<T> () where T : Object {
            T[] found = FindObjectsOfType<T> ();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T> () where T : Object {
            List<T> found = new List<T> ();
            foreach (GameObject gameObject in scene) {
                if (gameObject is T) {
                    found.Add (gameObject as T);
                }
                foreach (Component component in gameObject.components) {
                    if (component is T) {
                        found.Add (component as T);
                    }
                }
            }
            return found.ToArray ();
        }
    }

    public class GameObject : Object {

        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws when a tag not defined in
        /// the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform = new Transform ();
        internal readonly List<Component> components = new List<Component> ();

        /// <summary>
        /// The name is ignored in this stub, unlike Unity, which keeps it as the object's name; the
        /// object joins the scene as soon as it is made.
        /// </summary>
        public GameObject (string name) {
            Join (this);
        }

        public T AddComponent<T> () where T : Component, new () {
            T component = new T ();
            component.gameObject = this;
            components.Add (component);
            Call (component, "Awake", null);
            return component;
        }

        public T GetComponent<T> () where T : Component {
            foreach (Component component in components) {
                if (component is T) {
                    return component as T;
                }
            }
            return null;
        }

        public bool CompareTag (string tag) {
            return this.tag == tag;
        }

        // Calls methodName, private ones included, on each component that has it.
        public void SendMessage (string methodName, object value) {
            // A component without the method is skipped silently, unlike Unity, which by default
            // logs an error when no component receives the message.
            foreach (Component component in components.ToArray ()) {
                Call (component, methodName, value);
            }
        }

        static void Call (Component component, string methodName, object value) {
            MethodInfo method = component.GetType ().GetMethod (methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) {
                method.Invoke (component, method.GetParameters ().Length == 0 ? null : new object[] { value });
            }
        }
    }

    public class Component : Object {

        public GameObject gameObject;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T> () where T : Component {
            return gameObject.GetComponent<T> ();
        }
    }

    public class MonoBehaviour : Component {
    }

    /// <summary>
    /// Transform is a plain class here, not a component as in Unity, and it holds only a position
    /// and a rotation, with no parent.
    /// </summary>
    public class Transform {

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 forward {
            get { return rotation * new Vector3 (0f, 0f, 1f); }
        }

        public Vector3 right {
            get { return rotation * new Vector3 (1f, 0f, 0f); }
        }

        public Vector3 up {
            get { return rotation * new Vector3 (0f, 1f, 0f); }
        }

        public void Rotate (Vector3 axis, float angle) {
            rotation = rotation * Quaternion.AngleAxis (angle, axis);
        }

        // Turns about the up axis to face target.
        public void LookAt (Transform target) {
            // Only the turn about the vertical axis is set, unlike Unity, which also tilts the
            // facing toward a target above or below.
            Vector3 d = target.position - position;
            rotation = Quaternion.AngleAxis ((float) (Math.Atan2 (d.x, d.z) * 180.0 / Math.PI), new Vector3 (0f, 1f, 0f));
        }
    }

    public enum ForceMode {
        VelocityChange
    }

    public class Rigidbody : Component {

        public Vector3 velocity;
        public Vector3 angularVelocity;

        public Vector3 position {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce (Vector3 force, ForceMode mode) {
            velocity = velocity + force;
        }
    }

    public class SphereCollider : Component {

        public float radius = 0.5f;
        // The colliders that this one overlaps since the last Physics.Simulate.
        internal readonly HashSet<SphereCollider> touching = new HashSet<SphereCollider> ();
    }

    public class Collision {

        public GameObject gameObject;
    }

    public struct RaycastHit {

        public float distance;
        public SphereCollider collider;
    }

    public static class Physics {

        // Moves each Rigidbody by its velocity, then reports each contact that has just begun.
        public static void Simulate (float step) {
            // There is no gravity, mass or drag, and overlapping spheres pass through each other.
            // Unlike Unity, any two sphere colliders report a contact, even when neither has a
            // Rigidbody.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody> ()) {
                body.position = body.position + body.velocity * step;
            }
            SphereCollider[] colliders = Object.FindObjectsOfType<SphereCollider> ();
            List<SphereCollider[]> begun = new List<SphereCollider[]> ();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    SphereCollider a = colliders[i];
                    SphereCollider b = colliders[j];
                    bool overlap = Vector3.Distance (a.transform.position, b.transform.position) < a.radius + b.radius;
                    if (overlap && a.touching.Add (b)) {
                        b.touching.Add (a);
                        begun.Add (new SphereCollider[] { a, b });
                    } else if (!overlap) {
                        a.touching.Remove (b);
                        b.touching.Remove (a);
                    }
                }
            }
            foreach (SphereCollider[] pair in begun) {
                pair[0].gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = pair[1].gameObject });
                pair[1].gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = pair[0].gameObject });
            }
        }

        // The nearest sphere that the ray enters within maxDistance; one that holds origin is left out.
        public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
            hit = new RaycastHit ();
            float nearest = maxDistance;
            Vector3 d = direction * (1f / Vector3.Distance (direction, Vector3.zero));
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider> ()) {
                Vector3 toCentre = sphere.transform.position - origin;
                float along = toCentre.x * d.x + toCentre.y * d.y + toCentre.z * d.z;
                float apart = Vector3.Distance (toCentre, d * along);
                if (Vector3.Distance (toCentre, Vector3.zero) <= sphere.radius || apart > sphere.radius) {
                    continue;
                }
                float distance = along - (float) Math.Sqrt (sphere.radius * sphere.radius - apart * apart);
                if (distance >= 0f && distance <= nearest) {
                    nearest = distance;
                    hit.distance = distance;
                    hit.collider = sphere;
                }
            }
            return hit.collider != null;
        }
    }

    public static class Random {

        static readonly System.Random random = new System.Random ();

        // Whole numbers from min to max, max left out.
        public static int Range (int min, int max) {
            return random.Next (min, max);
        }
    }

    public static class Mathf {

        public static int FloorToInt (float f) {
            return (int) Math.Floor (f);
        }
    }

    public static class Time {

        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode {
        A,
        D,
        S,
        W
    }

    public static class Input {

        // The keys typed for this step, set by the host.
        public static string inputString = "";

        public static bool GetKey (KeyCode key) {
            // This is true when the step's typed string contains the key's letter, so "wd" holds
            // both W and D, unlike Unity, which reports the keys held down.
            return inputString.ToLowerInvariant ().Contains (key.ToString ().ToLowerInvariant ());
        }
    }
}

namespace UnityEngine.UI {

    public class Text : MonoBehaviour {
    }
}
