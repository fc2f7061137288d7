// The host's command loop: it starts scene 0, turns each typed command into touches, clicks,
// drags, contacts or waiting, runs the frames and prints one status line after each command.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GenieInBottle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public class Game
    {
        public const float Step = 1f / 60f;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The tk2d resolution override the camera reports ("iPhone X" zooms in).</summary>
        public static string ResolutionOverride = "Default";

        /// <summary>Starts the program at scene 0, keeping its saved data in the given folder.</summary>
        public Game(string dataPath = null, string resolutionOverride = null)
        {
            Host.Reset();
            if (dataPath != null) Application.persistentDataPath = dataPath;
            ResolutionOverride = resolutionOverride ?? "Default";
            ApplicationState.PlayThroughCount = 0;
            ApplicationState.LevelSelectScreenIndex = 0;
            ApplicationState.LevelToLoad = string.Empty;
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            Host.Frame(Step);
        }

        public bool Quitted { get; private set; }

        /// <summary>Runs one command and prints the status line; false after quit.</summary>
        public bool Execute(string line)
        {
            var words = Split(line);
            if (words.Length == 0) return true;
            string error = null;
            try { error = Run(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { error = "bad arguments for " + words[0]; }
            if (error != null) Host.Print(error);
            if (Quitted) return false;
            Host.Print(Status());
            return true;
        }

        string Run(string[] w)
        {
            switch (w[0])
            {
                case "tap":
                    Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                    Input.SetMouse(true, true, true);
                    Host.Frame(Step);
                    return null;
                case "space":
                    Input.SetKeyDown(KeyCode.Space);
                    Host.Frame(Step);
                    return null;
                case "wait":
                    Wait(float.Parse(w[1], Inv));
                    return null;
                case "click": return Click(w[1]);
                case "drag": return Drag(w[1], float.Parse(w[2], Inv));
                case "touch":
                case "leave":
                case "enter":
                case "exit": return Contact(w);
                case "show": return Show(w[1]);
                case "gizmos":
                    var go = Find(w[1]);
                    if (go == null) return "no object at " + w[1];
                    Host.DrawGizmos(go);
                    return null;
                case "quit":
                    Host.Quit();
                    Quitted = true;
                    return null;
                default: return "unknown command: " + w[0];
            }
        }

        public void Wait(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Step); i < n; i++) Host.Frame(Step);
        }

        string Click(string path)
        {
            var go = Find(path);
            if (go == null) return "no object at " + path;
            var selectable = go.GetComponent<Selectable>();
            if (selectable == null) return "nothing to click at " + path;
            if (!selectable.IsReachable()) return "the click does not reach " + path;
            try
            {
                if (selectable is Button button) button.onClick.Invoke();
                else if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
            }
            catch (Exception e) { Host.LogException(e); }
            Host.Frame(Step);
            return null;
        }

        string Drag(string path, float dx)
        {
            var go = Find(path);
            var scroll = go?.GetComponent<ScrollRect>();
            if (scroll == null) return "no scroll view at " + path;
            var press = new Vector2(Screen.width / 2, Screen.height / 2);
            var data = new PointerEventData(EventSystem.current) { position = press, pressPosition = press };
            foreach (var handler in go.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
            var viewport = ((RectTransform)scroll.transform).rect.width;
            var travel = scroll.content.rect.width - viewport;
            if (travel > 0) scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition - dx / travel);
            Host.Frame(Step);
            data.position = press + new Vector2(dx, 0);
            foreach (var handler in go.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
            Host.Frame(Step);
            return null;
        }

        string Contact(string[] w)
        {
            var a = Find(w[1]);
            var b = Find(w[2]);
            if (a == null || b == null) return "no object at " + (a == null ? w[1] : w[2]);
            bool reported;
            if (w[0] == "touch")
            {
                var normal = w.Length >= 5 ? new Vector2(float.Parse(w[3], Inv), float.Parse(w[4], Inv)) : Vector2.up;
                reported = Host.Touch(a, b, normal);
            }
            else if (w[0] == "enter") reported = Host.Overlap(a, b);
            else reported = Host.Separate(a, b, w[0] == "exit");
            Host.Frame(Step);
            return reported ? null : "no contact reported between " + w[1] + " and " + w[2];
        }

        /// <summary>The object at Root/Child/..., in any loaded scene, inactive ones included.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            foreach (var root in Host.RootObjects().Where(r => r.name == parts[0]))
            {
                if (parts.Length == 1) return root;
                var child = root.transform.Find(parts[1]);
                if (child != null) return child.gameObject;
            }
            return null;
        }

        public string Status()
        {
            var scenes = string.Join(",", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name));
            var s = string.Format(Inv, "[t={0:0.00}] scenes={1}", Time.unscaledTime, scenes);
            if (Genie.Instance != null) s += " genie=" + GenieState(Genie.Instance);
            if (JumpsCounter.Instance != null) s += " jumps=" + (JumpsCounter.Instance.JumpsCount == int.MaxValue ? "unlimited" : JumpsCounter.Instance.JumpsCount.ToString(Inv));
            if (Timer.Instance != null) s += " time=" + Timer.Instance.Time.ToString(Inv);
            if (JumpBar.Instance != null) s += " bar=" + JumpBar.Instance.Fill.ToString("0.00", Inv);
            return s + " stars=" + Settings.TotalStars.ToString(Inv);
        }

        /// <summary>The Genie's state as its state machine holds it.</summary>
        public static GenieState GenieState(Genie genie)
        {
            var field = typeof(Genie).GetField("stateMachine", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((Milavia.TinyStateMachine<GenieState, GenieEvent>)field.GetValue(genie)).State;
        }

        string Show(string path)
        {
            var go = Find(path);
            if (go == null) return "no object at " + path;
            Host.Print(string.Format("{0}: active={1} activeInHierarchy={2} position={3} rotation={4} layer={5} tag={6}", path, go.activeSelf, go.activeInHierarchy, go.transform.position, go.transform.rotation, go.layer, go.tag));
            foreach (var c in go.GetComponents<Component>())
            {
                var parts = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(UnityEngine.Object)).Select(f => Describe(f.Name, () => f.GetValue(c)))
                    .Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object) && p.GetIndexParameters().Length == 0)
                    .Select(p => Describe(p.Name, () => p.GetValue(c)))).Where(x => x != null);
                Host.Print("  " + c.GetType().Name + " " + string.Join(" ", parts));
            }
            return null;
        }

        static string Describe(string name, Func<object> read)
        {
            object v;
            try { v = read(); } catch (Exception) { return null; }
            string text;
            switch (v)
            {
                case null: return null;
                case float f: text = f.ToString("0.###", Inv); break;
                case string str: text = "\"" + str + "\""; break;
                case UnityEngine.Object o: text = o ? o.name : "null"; break;
                case tk2dSpriteAnimationClip clip: text = clip.name; break;
                case IEnumerable _: return null;
                default:
                    var t = v.GetType();
                    if (!(t.IsPrimitive || t.IsEnum || v is Vector2 || v is Vector3 || v is Color || v is Rect || v is Quaternion)) return null;
                    text = Convert.ToString(v, Inv);
                    break;
            }
            return name + "=" + text;
        }

        static string[] Split(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
