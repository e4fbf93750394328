// Stands in for Unity's player host: builds scenes and feeds input to the engine stand-in from
// command lines. Not part of the app. A line is words split at spaces (quote
// a word that holds spaces: "/Main Camera"); '#' starts a comment line. Besides the commands of
// the README: `active PATH`, `key NAME down|up`, `slider PATH TARGET Method` (a Slider sending Method(value)), and
// `button` with several arguments calls the method with them (a Unity button can pass one); a
// button may also call a GameObject method (SetActive) of its target.
// While a scene file loads, its new root objects stay inactive; they wake (Awake, OnEnable) at the
// end of the file, after its settings, as Unity's scene loading does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public class Shell
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        const BindingFlags Pub = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Assembly[] Asms = { typeof(GameObject).Assembly, typeof(GUIController).Assembly };
        readonly string scenesDir;
        readonly List<GameObject> roots = new List<GameObject>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        List<GameObject> loading;            // roots made by the scene being loaded: activated at its end
        Touch[] touches = new Touch[0];
        object last;                         // what the last `call` returned (`call $ ...`)
        public bool Quit;                    // `quit` was given

        public Shell(string scenesDir)
        {
            this.scenesDir = scenesDir;
            // Application.LoadLevel: the engine has destroyed the old scene's objects; load the new one.
            Host.LoadLevel = name =>
            {
                if (File.Exists(Path.Combine(scenesDir, name + ".txt"))) Load(Path.Combine(scenesDir, name + ".txt"));
                else Out("Player: no scene " + name);
            };
        }

        static void Out(string s) => Host.Log(s);

        public void Load(string file)
        {
            var path = File.Exists(file) ? file : Path.Combine(scenesDir, file);
            if (!File.Exists(path)) path += ".txt";
            var outer = loading;
            loading = new List<GameObject>();
            // Objects and buttons first, so that settings may refer to objects made further down.
            var lines = File.ReadAllLines(path);
            bool Makes(string l) => Regex.IsMatch(l, @"^\s*(object|button|toggle)\s");
            foreach (var line in lines.Where(Makes).Concat(lines.Where(l => !Makes(l)))) Exec(line);
            foreach (var go in loading) if (go) go.SetActive(true);
            loading = outer;
        }

        public void Exec(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line[0] == '#') return;
            try { Run(Split(line)); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Out("ERROR: " + line + ": " + e.Message);
            }
        }

        static string[] Split(string line)
        {
            var r = new List<string>();
            for (int i = 0; i < line.Length;)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                int j;
                if (line[i] == '"') { j = line.IndexOf('"', i + 1); if (j < 0) j = line.Length; r.Add(line.Substring(i + 1, j - i - 1)); i = j + 1; continue; }
                for (j = i; j < line.Length && !char.IsWhiteSpace(line[j]); j++) { }
                r.Add(line.Substring(i, j - i)); i = j;
            }
            return r.ToArray();
        }

        void Run(string[] a)
        {
            string Rest(int i) => string.Join(" ", a.Skip(i));
            float F(int i) => float.Parse(a[i], Inv);
            Vector2 V(int i) => new Vector2(F(i), F(i + 1));
            switch (a[0])
            {
                case "object":
                    var made = Make(a[1]);
                    foreach (var t in a.Skip(2)) made.AddComponent(T(t));
                    break;
                case "inactive":
                    var ia = Find(a[1]);
                    if (loading != null && loading.Remove(ia)) break;   // a scene root stays inactive
                    ia.SetActive(false);
                    break;
                case "active": Find(a[1]).SetActive(true); break;
                case "tag": Find(a[1]).tag = a[2]; break;
                case "layer": Find(a[1]).layer = int.TryParse(a[2], out var l) ? l : LayerMask.NameToLayer(a[2]); break;
                case "set": Set(a[1], a[2], Rest(3)); break;
                case "call": Call(a[1], a[2], a.Skip(3).ToArray()); break;
                case "send": Send(Find(a[1]), a[2], a.Skip(3).ToArray()); break;
                case "button":
                    {
                        var go = Make(a[1]);
                        var b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
                        string target = a[2], m = a[3]; var args = a.Skip(4).ToArray();
                        b.onClick.AddListener(() => Send(Find(target), m, args));
                        break;
                    }
                case "toggle":
                    {
                        var go = Make(a[1]);
                        var t = go.GetComponent<Toggle>() ?? go.AddComponent<Toggle>();
                        string target = a[2], m = a[3];
                        t.onValueChanged.AddListener(v => Send(Find(target), m, new[] { v.ToString() }));
                        break;
                    }
                case "slider":
                    {
                        var go = Make(a[1]);
                        var s = go.GetComponent<Slider>() ?? go.AddComponent<Slider>();
                        string target = a[2], m = a[3];
                        s.onValueChanged.AddListener(v => Send(Find(target), m, new[] { v.ToString(Inv) }));
                        break;
                    }
                case "press": Press(a[1]); break;
                case "key":
                    var k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                    // `key NAME down` holds it, `key NAME up` releases it
                    if (a.Length < 3 || a[2] == "down") { Host.SetKey(k, true); Frames(1); }
                    if (a.Length < 3 || a[2] == "up") { Host.SetKey(k, false); Frames(1); }
                    break;
                case "tap": Tap(V(1)); break;
                case "doubletap": Tap(V(1)); Frames(4); Tap(V(1)); break;
                case "drag":
                    Host.SetMouse(V(1), true); Frames(1);
                    for (int i = 1; i <= 10; i++) { Host.SetMouse(Vector2.Lerp(V(1), V(3), i / 10f), true); Frames(1); }
                    Host.SetMouse(V(3), false); Frames(1);
                    break;
                case "scroll": Host.Scroll(F(1)); Frames(1); break;
                case "touch": Touch(a.Skip(1).Select(x => float.Parse(x, Inv)).ToArray()); break;
                case "click": Host.Click(Rest(1)); Frames(1); break;
                case "slide": Host.Slide(int.Parse(a[1]), F(2)); Frames(1); break;
                case "gui": foreach (var c in Host.Controls) Out(c.Kind + " \"" + c.Text + "\" " + Fmt(c.Value)); break;
                case "answer": MobileNativeDialog.Answer(a[1] == "yes"); break;
                case "wait": Frames((int)Math.Ceiling(F(1) * 60 - 1e-3)); break;
                case "frames": Frames(int.Parse(a[1])); break;
                case "print": Print(Find(a[1])); break;
                case "ls": foreach (var r in a.Length > 1 ? new List<GameObject> { Find(a[1]) } : Roots()) Ls(r, ""); break;
                case "load": Load(a[1]); break;
                case "quit": Quit = true; break;
                default: throw new Exception("unknown command");
            }
        }

        // Runs n frames, fewer when the app quits.
        public void Frames(int n)
        {
            for (int i = 0; i < n && !Host.QuitRequested; i++) Host.Frame();
        }

        void Tap(Vector2 p) { Host.SetMouse(p, true); Frames(1); Host.SetMouse(p, false); Frames(1); }

        // touch X Y [X Y ...]: fingers at these points for one frame (Began, then Moved); `touch`
        // alone lifts them (Ended).
        void Touch(float[] p)
        {
            int n = p.Length / 2;
            if (n == 0)
            {
                for (int i = 0; i < touches.Length; i++) { touches[i].phase = TouchPhase.Ended; touches[i].deltaPosition = Vector2.zero; }
                Host.SetTouches(touches); Frames(1);
                Host.SetTouches(touches = new Touch[0]);
                return;
            }
            var t = new Touch[n];
            for (int i = 0; i < n; i++)
            {
                var pos = new Vector2(p[2 * i], p[2 * i + 1]);
                bool had = i < touches.Length;
                t[i] = new Touch { fingerId = i, position = pos, deltaPosition = had ? pos - touches[i].position : Vector2.zero, phase = had ? TouchPhase.Moved : TouchPhase.Began };
            }
            Host.SetTouches(t); Frames(1);
            for (int i = 0; i < n; i++) { t[i].phase = TouchPhase.Stationary; t[i].deltaPosition = Vector2.zero; }
            Host.SetTouches(touches = t);
        }

        // A click on a UI element: its click handlers (Button, Toggle) run as Unity's event system runs
        // them, with the pointer over the UI, then a frame.
        void Press(string path)
        {
            var go = Find(path);
            if (!go.activeInHierarchy) { Out(path + " is not active"); return; }
            if (go.GetComponents<Selectable>().Any(x => !x.IsInteractable())) { Out(path + " is not interactable"); return; }
            Host.PointerOverUI = true;
            try
            {
                // Unlike Unity's event system, which raycasts from the pointer to find the object
                // under it and fills in the pointer position, this calls the named object's own
                // click handlers directly with pointer data given no position, so an element
                // covered by another still receives the click.
                foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
                Frames(1);
            }
            finally { Host.PointerOverUI = false; }
        }

        // --- objects and paths ---

        // Roots made here (found also when inactive), then the app's active ones.
        List<GameObject> Roots() => roots.Where(r => r && r.transform.parent == null)
            .Concat(Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)).Distinct().ToList();

        public GameObject Find(string path, bool must = true)
        {
            var parts = path.Trim('/').Split('/');
            var go = Roots().FirstOrDefault(r => r.name == parts[0]);
            for (int i = 1; go && i < parts.Length; i++)
                go = go.transform.Find(parts[i])?.gameObject;
            if (!go && must) throw new Exception("no object " + path);
            return go ? go : null;
        }

        GameObject Make(string path)
        {
            var go = Find(path, false);
            if (go) return go;
            path = path.TrimEnd('/');
            int i = path.LastIndexOf('/');
            var parent = i > 0 ? Make(path.Substring(0, i)) : null;
            go = new GameObject(path.Substring(i + 1));
            if (parent) go.transform.parent = parent.transform;
            else
            {
                roots.Add(go);
                if (loading != null) { go.SetActive(false); loading.Add(go); }
            }
            return go;
        }

        static string PathOf(GameObject go) => (go.transform.parent ? PathOf(go.transform.parent.gameObject) : "") + "/" + go.name;

        static Type T(string name)
        {
            foreach (var asm in Asms)
            {
                var t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName.Replace('+', '.') == name);
                if (t != null) return t;
            }
            throw new Exception("no type " + name);
        }

        // "Type.member" (the type may hold dots: the member is after the last one)
        static (Type, string) Spec(string spec)
        {
            int i = spec.LastIndexOf('.');
            return (T(spec.Substring(0, i)), spec.Substring(i + 1));
        }

        static object Target(GameObject go, Type t)
        {
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            var c = go.GetComponent(t);
            if (!c) throw new Exception("no " + t.Name + " on " + PathOf(go));
            return c;
        }

        // --- members ---

        // Public members only; `-` sets a device setting (a static member of a stand-in), never the app's own state.
        void Set(string path, string spec, string value)
        {
            var (t, name) = Spec(spec);
            if (path == "-" && t.Assembly == typeof(GUIController).Assembly) throw new Exception("not a device setting: " + spec);
            var target = path == "-" ? null : Target(Find(path), t);
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var f = t.GetField(name, flags);
            if (f != null) { f.SetValue(target, Conv(value, f.FieldType)); return; }
            var p = t.GetProperty(name, flags);
            if (p?.GetSetMethod() != null) { p.SetValue(target, Conv(value, p.PropertyType)); return; }
            throw new Exception("no member " + spec);
        }

        static MethodInfo Method(Type t, string name, int n, BindingFlags flags = Any)
        {
            for (var k = t; k != null; k = k.BaseType)
            {
                var m = k.GetMethods(flags | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && !x.IsSpecialName && x.GetParameters().Length == n);
                if (m != null) return m;
            }
            return null;
        }

        object[] Args(MethodInfo m, string[] args) => m.GetParameters().Select((p, i) => Conv(args[i], p.ParameterType)).ToArray();

        // A public method of the object at PATH, a static one (`-`), one of a plain object of the app made
        // from JSON (`{...}`) or of the last value returned (`$`). A coroutine runs on its behaviour,
        // or on one of the running scene, as the app starts its static coroutines.
        void Call(string path, string spec, string[] args)
        {
            var (t, name) = Spec(spec);
            var target = path == "-" ? null : path == "$" ? last : path.StartsWith("{") ? FromJson(path, t) : Target(Find(path), t);
            if (path == "$" && !t.IsInstanceOfType(target)) throw new Exception("the last value is no " + t.Name);
            var m = Method(t, name, args.Length, BindingFlags.Public | (path == "-" ? BindingFlags.Static : BindingFlags.Instance)) ?? throw new Exception("no method " + spec);
            var r = m.Invoke(target, Args(m, args));
            if (r is IEnumerator e) (target as MonoBehaviour ?? Object.FindObjectOfType<MonoBehaviour>() ?? throw new Exception("no behaviour to run it on")).StartCoroutine(e);
            else if (m.ReturnType != typeof(void)) Out(spec + " = " + Fmt(last = r));
        }

        static object FromJson(string json, Type t)
        {
            if (t.Assembly != typeof(GUIController).Assembly || typeof(Object).IsAssignableFrom(t)) throw new Exception("not a plain object of the app: " + t.Name);
            return System.Text.Json.JsonSerializer.Deserialize(json, t, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
        }

        // SendMessage, the argument typed after the receiving method; more than one argument calls
        // a public method directly (a Unity button can pass only one).
        void Send(GameObject go, string name, string[] args)
        {
            if (args.Length == 0) { go.SendMessage(name); return; }
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var m = Method(c.GetType(), name, args.Length, args.Length == 1 ? Any : Pub);
                if (m == null) continue;
                var v = Args(m, args);
                if (args.Length == 1) go.SendMessage(name, v[0]);
                else if (m.Invoke(c, v) is IEnumerator e) c.StartCoroutine(e);
                return;
            }
            var g = Method(typeof(GameObject), name, args.Length, Pub);     // e.g. SetActive, as Unity's buttons may call
            if (g != null) g.Invoke(go, Args(g, args));
            else go.SendMessage(name, args[0]);
        }

        // --- values ---

        object Conv(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (s == "null") return null;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, Inv);
            if (typeof(Delegate).IsAssignableFrom(t))   // a delegate argument (e.g. `print`): prints the arguments it is called with
            {
                var ps = t.GetMethod("Invoke").GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
                var all = System.Linq.Expressions.Expression.NewArrayInit(typeof(object), ps.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
                return System.Linq.Expressions.Expression.Lambda(t, System.Linq.Expressions.Expression.Call(((Action<object[]>)PrintArgs).Method, all), ps).Compile();
            }
            var items = s.Length == 0 ? new string[0] : s.Split(',');
            if (t.IsArray)
            {
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Conv(items[i], t.GetElementType()), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(Conv(x, t.GetGenericArguments()[0]));
                return list;
            }
            if (s.StartsWith("@"))
            {
                var p = s.Substring(1).Split(':');
                var go = Find(p[0]);
                return p.Length > 1 ? Target(go, T(p[1])) : t == typeof(GameObject) ? go : Target(go, t);
            }
            if (typeof(Object).IsAssignableFrom(t)) return Asset(s, t);
            var f = items.Select(x => float.Parse(x, Inv)).ToArray();
            if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
            if (t == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
            throw new Exception("cannot make a " + t.Name + " of " + s);
        }

        static void PrintArgs(object[] a) => Out(string.Join(" ", a.Select(x => Fmt(x))));

        // A blank placeholder asset (material, clip, sprite, texture...) of that name; the same name
        // gives the same asset.
        Object Asset(string name, Type t)
        {
            if (assets.TryGetValue(t.Name + ":" + name, out var o)) return o;
            if (t == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else
            {
                var c = t.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(x => x.GetParameters().All(p => p.ParameterType == typeof(int) || p.ParameterType == typeof(string)))
                    .OrderBy(x => x.GetParameters().Length).First();
                o = (Object)c.Invoke(c.GetParameters().Select(p => p.ParameterType == typeof(int) ? (object)2 : name).ToArray());
            }
            o.name = name;
            return assets[t.Name + ":" + name] = o;
        }

        static string Fmt(object v, bool inner = false, int depth = 0)
        {
            switch (v)
            {
                case null: return "null";
                case Object o when o == null: return "null";
                case GameObject g: return PathOf(g);
                case Component c: return PathOf(c.gameObject) + ":" + c.GetType().Name;
                case Material m: return "Material(" + m + ")";
                case Object o: return o.GetType().Name + "(" + o.name + ")";
                case string s: return "\"" + s.Replace("\n", "\\n") + "\"";
                case float f: return f.ToString("0.####", Inv);
                case Vector2 w: return "(" + Fmt(w.x) + ", " + Fmt(w.y) + ")";
                case Vector3 w: return "(" + Fmt(w.x) + ", " + Fmt(w.y) + ", " + Fmt(w.z) + ")";
                case double d: return d.ToString("0.####", Inv);
                case Delegate d: return string.Join("+", d.GetInvocationList().Select(x => x.Method.Name));
                case IDictionary d when !inner: return "{" + string.Join(", ", d.Keys.Cast<object>().Take(8).Select(x => Fmt(x, true, depth) + ": " + Fmt(d[x], true, depth))) + (d.Count > 8 ? ", ... " + d.Count : "") + "}";
                case IEnumerable e when !inner:
                    var l = e.Cast<object>().ToList();
                    return "[" + string.Join(", ", l.Take(8).Select(x => Fmt(x, true, depth))) + (l.Count > 8 ? ", ... " + l.Count : "") + "]";
                case IFormattable x: return x.ToString(null, Inv);
                case var o when o.GetType().Assembly == typeof(GUIController).Assembly && depth < 4:
                    // a plain object of the app: its public fields and properties, with the plain objects and arrays they hold
                    var t = o.GetType();
                    var ms = t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Fmt(f.GetValue(o), false, depth + 1))
                        .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Fmt(p.GetValue(o), false, depth + 1)));
                    return t.Name + " {" + string.Join(", ", ms) + "}";
                default: return v.ToString();
            }
        }

        // --- listings ---

        void Print(GameObject go)
        {
            var t = go.transform;
            Out(PathOf(go) + " active=" + go.activeSelf + " inHierarchy=" + go.activeInHierarchy + " tag=" + go.tag + " layer=" + go.layer);
            Out("  position=" + Fmt(t.localPosition) + " world=" + Fmt(t.position) + " euler=" + Fmt(t.localEulerAngles) + " scale=" + Fmt(t.localScale));
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                Out("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
                for (var k = c.GetType(); k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                {
                    foreach (var f in k.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        if (!f.Name.Contains('<')) Out("    " + f.Name + " = " + Fmt(f.GetValue(c)));
                    foreach (var p in k.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // (a renderer's material(s) and a mesh filter's mesh would make their own copy when read)
                        if (!p.CanRead || p.GetIndexParameters().Length > 0 || (c is Renderer || c is MeshFilter) && p.Name is "material" or "materials" or "mesh") continue;
                        string s;
                        try { s = Fmt(p.GetValue(c)); } catch (Exception e) { s = "!" + (e.InnerException ?? e).GetType().Name; }
                        Out("    " + p.Name + " = " + s);
                    }
                }
            }
        }

        void Ls(GameObject go, string indent)
        {
            var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
            Out(indent + go.name + (go.activeSelf ? "" : " (inactive)") + (comps.Any() ? " [" + string.Join(", ", comps) + "]" : ""));
            foreach (Transform c in go.transform) Ls(c.gameObject, indent + "  ");
        }
    }
}
