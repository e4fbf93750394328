// Stands in for the iTween tweening plug-in (global namespace): MoveTo, ScaleTo, ScaleFrom, RotateTo
// and ValueTo run as a component on the target over simulated time, with easing, delay and
// onstart/onupdate/oncomplete callbacks sent by method name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        /// <summary>
        /// iTween's quart, quint, circ, bounce, elastic, spring and punch curves are missing here,
        /// and a name outside this list, given as a string, keeps easeOutExpo.
        /// </summary>
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInBack, easeOutBack, easeInOutBack
    }

    string kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    bool local, started, done, isFloat;
    Vector3 from, to;

    // Keys are kept in lower case, so "easeType" and "easetype" mean the same.
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            h[args[i] is string s ? s.ToLowerInvariant() : args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scalefrom"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

    /// <summary>
    /// Gives an empty object, where iTween's own adds a full-screen fade texture to it.
    /// </summary>
    public static GameObject CameraFadeAdd() { return new GameObject("iTween Camera Fade"); }

    static void Launch(GameObject target, Hashtable args, string kind)
    {
        // A new move/scale/rotate tween replaces a running one of the same kind on that object.
        if (kind != "value")
            foreach (var old in target.GetComponents<iTween>())
                if (!old.done && old.kind.Replace("from", "") == kind.Replace("from", ""))
                {
                    old.done = true;
                    Destroy(old);
                }
        var tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = args;
        // Only time sets the length here: iTween's speed, looptype and ignoretimescale keys are
        // ignored, so each tween plays once on scaled time.
        if (args["time"] != null) tw.time = Convert.ToSingle(args["time"]);
        if (args["delay"] != null) tw.delay = Convert.ToSingle(args["delay"]);
        if (args["islocal"] is bool l) tw.local = l;
        object e = args["easetype"];
        if (e is EaseType et) tw.ease = et;
        else if (e != null && Enum.TryParse(e.ToString(), true, out EaseType pe)) tw.ease = pe;
        if (kind == "value")
        {
            // Only float and Vector3 ranges are handled here, while iTween's ValueTo also takes
            // Color, Vector2 and Rect.
            tw.isFloat = !(args["from"] is Vector3);
            tw.from = ToVector(args["from"]);
            tw.to = ToVector(args["to"]);
        }
        else if (kind == "scalefrom")
        {
            // The object jumps to the given scale now and grows back to its own scale.
            tw.to = target.transform.localScale;
            tw.from = Override(args["scale"] is Vector3 s ? s : tw.to, args);
            target.transform.localScale = tw.from;
        }
    }

    static Vector3 ToVector(object v) { return v is Vector3 w ? w : new Vector3(v == null ? 0f : Convert.ToSingle(v), 0f, 0f); }

    static Vector3 Override(Vector3 v, Hashtable args)
    {
        if (args["x"] != null) v.x = Convert.ToSingle(args["x"]);
        if (args["y"] != null) v.y = Convert.ToSingle(args["y"]);
        if (args["z"] != null) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    // Start values are read when the tween starts (after its delay).
    void Begin()
    {
        Transform t = transform;
        switch (kind)
        {
            // Targets must be Vector3 here: a Transform, which iTween also accepts for position,
            // scale and rotation, counts as absent, so only the x, y and z keys can change the
            // target.
            case "move":
                from = local ? t.localPosition : t.position;
                to = Override(args["position"] is Vector3 p ? p : from, args);
                break;
            case "scale":
                from = t.localScale;
                to = Override(args["scale"] is Vector3 s ? s : from, args);
                break;
            case "rotate":
                from = local ? t.localEulerAngles : t.eulerAngles;
                to = Override(args["rotation"] is Vector3 r ? r : from, args);
                to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
                break;
        }
    }

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!started)
        {
            started = true;
            Begin();
            Call("onstart", null);
        }
        float k = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
        Vector3 v = from + (to - from) * Ease(ease, k);
        switch (kind)
        {
            case "move": if (local) transform.localPosition = v; else transform.position = v; break;
            case "scale": case "scalefrom": transform.localScale = v; break;
            case "rotate": if (local) transform.localEulerAngles = v; else transform.eulerAngles = v; break;
        }
        Call("onupdate", kind == "value" ? (isFloat ? v.x : (object)v) : null);
        if (k >= 1f)
        {
            done = true;
            Call("oncomplete", null);
            Destroy(this);
        }
    }

    void Call(string key, object value)
    {
        if (!(args[key] is string method)) return;
        GameObject go = args[key + "target"] as GameObject ?? gameObject;
        object p = value ?? args[key + "params"];
        if (p != null) go.SendMessage(method, p, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    static float Ease(EaseType e, float t)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        switch (e)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo: return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case EaseType.easeInOutBack:
                t *= 2f;
                if (t < 1f) return t * t * ((s2 + 1f) * t - s2) / 2f;
                t -= 2f; return (t * t * ((s2 + 1f) * t + s2) + 2f) / 2f;
            default: return t;
        }
    }
}
