// Stand-in for the Unity engine (UnityEngine): only the members that the game calls, with Unity's
// names and meaning, and the player loop (Engine) that the host program runs in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;
    string _name;
    public virtual string name { get { return _name; } set { _name = value; } }

    // Like Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) {
      return ReferenceEquals(a, b) || (ReferenceEquals(a, null) || a.destroyed) && (ReferenceEquals(b, null) || b.destroyed);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object o) { return base.Equals(o); }
    public override int GetHashCode() { return base.GetHashCode(); }

    // Copies the object's whole GameObject, children and components, into the scene and returns
    // the copy's counterpart of original.
    public static T Instantiate<T>(T original) where T : Object {
      var component = original as Component;
      GameObject source = component != null ? component.gameObject : (GameObject) (Object) original;
      // Each component is copied shallowly with MemberwiseClone, so a clone's field that pointed
      // at an object inside the original still points at the original's object, where Unity remaps
      // it to the clone's. No Awake or OnEnable is sent either.
      GameObject copy = source.Copy();
      copy.name = source.name + "(Clone)";
      Engine.roots.Add(copy);
      if (component == null) return (T) (Object) copy;
      int index = source.components.IndexOf(component);
      return (T) (Object) copy.components[index];
    }

    /// <summary>
    /// Only a GameObject is destroyed here, and a component passed in is left as it is, where Unity
    /// removes it. Destruction is also immediate rather than at the end of the frame, so later
    /// messages in the same frame already skip the object.
    /// </summary>
    public static void Destroy(Object obj) {
      var go = obj as GameObject;
      if (go == null) return;
      go.transform.Attach(null);
      go.Kill();
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    public Transform transform;
    public bool activeSelf = true;

    public GameObject() : this("New Game Object") { Engine.roots.Add(this); }

    internal GameObject(string name) {
      this.name = name;
      transform = new Transform { gameObject = this };
    }

    public bool activeInHierarchy {
      get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    internal bool inScene { get { return !destroyed && Engine.roots.Contains(transform.root.gameObject); } }

    /// <summary>
    /// No OnEnable or OnDisable is sent here, unlike Unity.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }

    public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

    internal Component AddComponent(Type type) {
      var c = (Component) Activator.CreateInstance(type);
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

    public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

    public T[] GetComponentsInChildren<T>() { return Tree(true).SelectMany(g => g.components.OfType<T>()).ToArray(); }

    /// <summary>
    /// Matches the plain name only, while Unity also reads a '/' in the name as a path.
    /// </summary>
    public static GameObject Find(string name) {
      return Engine.roots.ToArray().SelectMany(r => r.Tree(true)).FirstOrDefault(g => g.name == name);
    }

    // This object and its descendants, depth first; with activeOnly, inactive branches are skipped.
    internal IEnumerable<GameObject> Tree(bool activeOnly) {
      if (activeOnly && !activeSelf) yield break;
      yield return this;
      foreach (Transform child in transform.children.ToArray())
        foreach (GameObject g in child.gameObject.Tree(activeOnly)) yield return g;
    }

    internal GameObject Copy() {
      var copy = new GameObject(name) { activeSelf = activeSelf };
      copy.transform.localPosition = transform.localPosition;
      copy.transform.localRotation = transform.localRotation;
      foreach (Component c in components) copy.components.Add(c.CopyTo(copy));
      foreach (Transform child in transform.children) child.gameObject.Copy().transform.Attach(copy.transform);
      return copy;
    }

    internal void Kill() {
      destroyed = transform.destroyed = true;
      foreach (Component c in components) c.destroyed = true;
      foreach (Transform child in transform.children) child.gameObject.Kill();
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

    internal virtual Component CopyTo(GameObject owner) {
      var c = (Component) MemberwiseClone();
      c.gameObject = owner;
      return c;
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class Coroutine {
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal bool done;

    // A yielded Coroutine is waited for; anything else waits one frame.
    internal void Step() {
      var waitFor = routine.Current as Coroutine;
      // No WaitForSeconds or other yield instruction exists here: any yielded value other than a
      // Coroutine waits exactly one frame.
      if (waitFor != null && !waitFor.done) return;
      if (!routine.MoveNext()) done = true;
    }
  }

  public class MonoBehaviour : Behaviour {
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine) {
      var c = new Coroutine { routine = routine, owner = this };
      c.Step();
      if (!c.done) Engine.coroutines.Add(c);
      return c;
    }

    public void StopAllCoroutines() {
      foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) c.done = true;
    }

    internal override Component CopyTo(GameObject owner) {
      var c = (MonoBehaviour) base.CopyTo(owner);
      c.started = false;
      return c;
    }
  }

  public class Transform : Component {
    internal List<Transform> children = new List<Transform>();
    Transform _parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform root { get { return _parent == null ? this : _parent.root; } }

    // Like Unity, a new parent keeps the world position and rotation.
    public Transform parent {
      get { return _parent; }
      set {
        Vector3 p = position;
        Quaternion r = rotation;
        Attach(value);
        if (value == null) Engine.roots.Add(gameObject);
        position = p;
        rotation = r;
      }
    }

    internal void Attach(Transform value) {
      if (_parent != null) _parent.children.Remove(this);
      Engine.roots.Remove(gameObject);
      _parent = value;
      if (value != null) value.children.Add(this);
    }

    /// <summary>
    /// Only a direct child of exactly that name is found, while Unity's Find also takes a path such
    /// as "a/b".
    /// </summary>
    public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

    public Vector3 position {
      // No scale exists here, so the world position uses only the parent's position and rotation,
      // where Unity also applies scale.
      get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
      set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
    }

    public Quaternion rotation {
      get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
      set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public Vector3 up { get { return rotation * Vector3.up; } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0, 0); } }
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    /// <summary>
    /// t is not clamped here, unlike Unity's Vector3.Lerp, which clamps it to 0..1.
    /// </summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    static Quaternion Axis(float degrees, float ax, float ay, float az) {
      double h = degrees * Math.PI / 360;
      float s = (float) Math.Sin(h);
      return new Quaternion(ax * s, ay * s, az * s, (float) Math.Cos(h));
    }

    // Unity's order: around Z, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) { return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1); }

    public static Quaternion LookRotation(Vector3 forward) {
      // A zero vector gives NaN here, whereas Unity logs a message and returns the identity.
      double pitch = -Math.Asin(forward.y / forward.magnitude), yaw = Math.Atan2(forward.x, forward.z);
      return Euler((float) (pitch * 180 / Math.PI), (float) (yaw * 180 / Math.PI), 0);
    }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    /// <summary>
    /// As with Vector3.Lerp here, t is not clamped, while Unity's Quaternion.Lerp clamps it to
    /// 0..1.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
      float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
      var q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
      float n = (float) Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
      return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
      return new Vector3(r.x, r.y, r.z);
    }
  }

  public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", x, y, width, height); }
  }

  public static class Screen {
    public static int width = 1920, height = 1080;
  }

  public static class Time {
    public static float time, deltaTime, timeScale = 1;
  }

  public static class Mathf {
    public static int RoundToInt(float f) { return (int) Math.Round(f); }
    public static int FloorToInt(float f) { return (int) Math.Floor(f); }
    public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
  }

  public static class Random {
    static readonly System.Random random = new System.Random();
    public static int Range(int min, int max) { return random.Next(min, max); }
  }

  public enum KeyCode { Escape }

  public static class Input {
    public static bool simulateMouseWithTouches, compensateSensors;
    // Set by the host: keys pressed this frame, and whether the mouse button is held.
    public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    public static bool mouseHeld;
    public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    /// <summary>
    /// The button number is ignored, so every button reads the one held state.
    /// </summary>
    public static bool GetMouseButton(int button) { return mouseHeld; }
  }

  public class GUIStyle {
    public static GUIStyle none = new GUIStyle();
  }

  public static class GUI {
    // What GUI drew in the current frame, and the host's tap at a screen point for this frame.
    public static List<string> drawn = new List<string>();
    public static Vector2? tap;

    public static void DrawTexture(Rect position, Texture image) {
      if (image != null) drawn.Add("texture " + image.name + " at " + position);
    }

    public static void Label(Rect position, string text) { drawn.Add("label " + text + " at " + position); }

    /// <summary>
    /// Draws nothing and adds nothing to drawn; it only reports whether this frame's host tap falls
    /// in the rectangle, ignoring text and style.
    /// </summary>
    public static bool Button(Rect position, string text, GUIStyle style) { return tap.HasValue && position.Contains(tap.Value); }
  }

  public class Texture : Object {}

  public class AudioClip : Object {}

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1;
    public bool loop;

    /// <summary>
    /// Only prints a line, and no audio plays.
    /// </summary>
    public void Play() { Print(clip, volume, loop ? " (loop)" : string.Empty); }

    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Print(clip, volume, string.Empty); }

    static void Print(AudioClip clip, float volume, string how) {
      Debug.Log(string.Format(CultureInfo.InvariantCulture, "Sound {0} at volume {1}{2}", clip == null ? "(none)" : clip.name, volume, how));
    }
  }

  public enum FogMode { Linear, Exponential, ExponentialSquared }

  public static class RenderSettings {
    public static Color32 fogColor, ambientLight;
    public static FogMode fogMode;
    public static float fogDensity, fogStartDistance, fogEndDistance, haloStrength, flareStrength, flareFadeSpeed;
  }

  public static class Resources {
    static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    // A file of Resources with any extension: .tree is a placeholder object, .wav a sound, else a texture.
    public static Object Load(string path) {
      Object asset;
      if (!loaded.TryGetValue(path, out asset)) {
        string dir = Path.Combine(Engine.dataPath, "Resources", Path.GetDirectoryName(path));
        string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
        string ext = Path.GetExtension(file);
        if (file == null) asset = null;
        else if (ext == ".tree") asset = Engine.ReadTree(file)[0];
        else if (ext == ".wav") asset = new AudioClip { name = Path.GetFileName(path) };
        else asset = new Texture { name = Path.GetFileName(path) };
        loaded[path] = asset;
      }
      return asset;
    }

    public static T Load<T>(string path) where T : Object {
      Object asset = Load(path);
      var go = asset as GameObject;
      return go != null && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : asset as T;
    }

    public static T[] LoadAll<T>(string path) where T : Object {
      // A missing folder throws here, where Unity returns an empty array.
      return Directory.GetFiles(Path.Combine(Engine.dataPath, "Resources", path)).OrderBy(f => f)
        .Select(f => Load<T>(path + "/" + Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToArray();
    }
  }

  public static class PlayerPrefs {
    /// <summary>
    /// Values are kept in memory only and are lost when the program exits, unlike Unity, which
    /// saves them; only ints exist here.
    /// </summary>
    static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
    public static void SetInt(string key, int value) { ints[key] = value; }
  }

  public static class Application {
    public static void LoadLevelAdditive(string name) {
      Engine.roots.AddRange(Engine.ReadTree(Path.Combine(Engine.dataPath, "Scenes", name + ".tree")));
    }

    public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
  }

  public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
  }

  public class Camera : Behaviour {
    /// <summary>
    /// Returns the first Camera under any root with no check of tag or enabled, where Unity looks
    /// for an enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main { get { return Engine.roots.ToArray().Select(r => r.GetComponentInChildren<Camera>()).FirstOrDefault(c => c != null); } }
  }

  public class Rigidbody : Component {
    public bool isKinematic;
  }

  // A sphere trigger of radius 1.
  public class Collider : Component {
    /// <summary>
    /// Two colliders touch when their centres are closer than the sum of their radii. Unlike Unity,
    /// no Rigidbody or trigger flag is needed, and only OnTriggerEnter is ever sent.
    /// </summary>
    public float radius = 1;
  }

  public class ParticleSystem : Component {
    public bool playOnAwake = true, loop;
    public void Play() { Debug.Log("Particles " + name + " play" + (loop ? " (loop)" : string.Empty)); }
    /// <summary>
    /// The body is empty, so stopping does nothing here.
    /// </summary>
    public void Stop() {}
  }

  // The player loop, the host's part of the engine: loads a scene placeholder, then runs frames of 1/60 s.
  public static class Engine {
    public static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly string dataPath = AppContext.BaseDirectory;
    static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

    public static void LoadLevel(string name) {
      foreach (GameObject root in roots.ToArray()) Object.Destroy(root);
      coroutines.Clear();
      Application.LoadLevelAdditive(name);
    }

    public static void Frame() {
      GUI.drawn.Clear();
      Time.deltaTime = Time.timeScale / 60;
      Time.time += Time.deltaTime;
      List<MonoBehaviour> all = roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToList();
      foreach (MonoBehaviour b in all.Where(b => !b.started)) {
        b.started = true;
        Send(b, "Start");
      }
      foreach (MonoBehaviour b in all) Send(b, "Update");
      // FixedUpdate runs once per frame after Update here, while Unity runs it on its own fixed
      // step, before Update.
      foreach (MonoBehaviour b in all) Send(b, "FixedUpdate");
      Triggers();
      foreach (Coroutine c in coroutines.ToArray()) {
        // Like Unity, destroying the owner stops its coroutines.
        if (c.owner == null) c.done = true;
        if (c.done || !c.owner.gameObject.activeInHierarchy) continue;
        try {
          c.Step();
        } catch (Exception e) {
          c.done = true;
          Debug.Log(e);
        }
      }
      coroutines.RemoveAll(c => c.done);
      // OnGUI is sent once per frame here, while Unity can call it several times a frame, once per
      // GUI event.
      foreach (MonoBehaviour b in all) Send(b, "OnGUI");
      Input.keysDown.Clear();
      GUI.tap = null;
    }

    // Calls the message on a live, enabled behaviour of an active object; like Unity, an
    // exception is printed and the frame goes on.
    static void Send(MonoBehaviour b, string message, params object[] args) {
      if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy || !b.gameObject.inScene) return;
      MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, args.Select(a => a.GetType()).ToArray());
      try {
        if (m != null) m.Invoke(b, args);
      } catch (TargetInvocationException e) {
        Debug.Log(e.InnerException);
      }
    }

    // Sends OnTriggerEnter to both objects when two active colliders begin to overlap.
    static void Triggers() {
      Collider[] all = roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Collider>()).ToArray();
      var now = new HashSet<Tuple<Collider, Collider>>();
      for (int i = 0; i < all.Length; i++)
        for (int j = i + 1; j < all.Length; j++) {
          Collider a = all[i], c = all[j];
          if (Vector3.Distance(a.transform.position, c.transform.position) >= a.radius + c.radius) continue;
          var pair = Tuple.Create(a, c);
          now.Add(pair);
          if (touching.Contains(pair)) continue;
          foreach (MonoBehaviour b in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(b, "OnTriggerEnter", c);
          foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(b, "OnTriggerEnter", a);
        }
      touching = now;
    }

    // Reads a placeholder tree: "Name @x,y,z: Component, Component", two spaces of indent a level.
    internal static List<GameObject> ReadTree(string file) {
      var rootsRead = new List<GameObject>();
      var path = new List<GameObject>();
      foreach (string raw in File.ReadAllLines(file)) {
        string line = raw.Split('#')[0].TrimEnd();
        if (line.Trim().Length == 0) continue;
        int depth = (line.Length - line.TrimStart().Length) / 2;
        string[] parts = line.Trim().Split(':');
        string[] head = parts[0].Split('@');
        var go = new GameObject(head[0].Trim());
        if (head.Length > 1) {
          float[] v = head[1].Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
          go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
        }
        if (parts.Length > 1)
          foreach (string type in parts[1].Split(',')) go.AddComponent(FindType(type.Trim()));
        path.RemoveRange(depth, path.Count - depth);
        if (depth == 0) rootsRead.Add(go);
        else go.transform.Attach(path[depth - 1].transform);
        path.Add(go);
      }
      return rootsRead;
    }

    // Component classes come from the stand-ins or, like Unity's scripts assembly, from the game.
    static Type FindType(string name) {
      return typeof(Engine).Assembly.GetTypes().Concat(Assembly.Load("Game").GetTypes()).First(t => t.Name == name);
    }
  }
}
