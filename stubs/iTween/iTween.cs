// Stand-in for iTween: each tween is an iTween component on the object it moves, run by the
// engine's frames. After its delay it calls onstart, then moves the position or scale (or a value)
// from where it stands to the target over its time, calling onupdate each frame and oncomplete at
// the end, each by method name on its target object (SendMessage). Every ease type is linear here,
// and a path runs straight from point to point.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInOutCirc,
        easeOutBack,
        easeOutCubic,
        easeOutElastic,
        easeOutExpo,
        easeOutQuart,
        easeInQuint
    }

    public enum LoopType
    {
        pingPong
    }

    private const string Move = "move";
    private const string Scale = "scale";
    private const string Value = "value";

    private Hashtable _args;
    private string _type;
    private bool _isLocal;
    private float _time;
    private float _delayLeft;
    private float _elapsed;
    private bool _isRunning;
    private bool _isPaused;
    private bool _isReversed;
    private bool _pingPong;
    private Vector3? _moveFromOrigin;
    private Vector3[] _points;
    private float _fromValue;
    private float _toValue;

    /// <summary>Moves the object to "position", "path" or the "x"/"y"/"z" values.</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Move);

    /// <summary>Puts the object at the given values at once and moves it back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        var tween = Launch(target, args, Move);
        tween._moveFromOrigin = tween.Current();
        tween.SetCurrent(tween.Destination(tween.Current()));
    }

    /// <summary>Scales the object to "scale" or the "x"/"y"/"z" values.</summary>
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Scale);

    /// <summary>Runs a float from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Value);

    /// <summary>A table of arguments from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (var i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Halts the object's running tweens until Resume.</summary>
    public static void Pause(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>().Where(t => t.enabled))
        {
            tween._isPaused = true;
            tween.enabled = false;
        }
    }

    public static void Resume(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>().Where(t => t._isPaused))
        {
            tween._isPaused = false;
            tween.enabled = true;
        }
    }

    /// <summary>Ends the object's tweens of one type ("move", "scale", "value") where they stand.</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (var tween in target.GetComponents<iTween>().Where(t => string.Equals(t._type, type, StringComparison.OrdinalIgnoreCase)))
            tween.Dispose();
    }

    private static iTween Launch(GameObject target, Hashtable args, string type)
    {
        var tween = target.AddComponent<iTween>();
        tween._args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        tween._type = type;
        tween._isLocal = tween._args["islocal"] != null && Convert.ToBoolean(tween._args["islocal"]);
        tween._time = tween.GetFloat("time", 1f);
        tween._delayLeft = tween.GetFloat("delay", 0f);
        tween._pingPong = tween._args["looptype"] is LoopType loopType && loopType == LoopType.pingPong;
        return tween;
    }

    private void Update()
    {
        if (!_isRunning)
        {
            _delayLeft -= Time.deltaTime;
            if (_delayLeft > 0f) return;
            BeginTween();
        }
        _elapsed += Time.deltaTime;
        var percentage = _time > 0f ? Math.Min(_elapsed / _time, 1f) : 1f;
        Apply(_isReversed ? 1f - percentage : percentage);
        if (percentage < 1f) return;
        if (_pingPong)
        {
            _isReversed = !_isReversed;
            _elapsed = 0f;
            return;
        }
        Callback("oncomplete", _args["oncompleteparams"]);
        Dispose();
    }

    /// <summary>Calls onstart, then takes the start values, so onstart may set where it starts.</summary>
    private void BeginTween()
    {
        _isRunning = true;
        Callback("onstart", _args["onstartparams"]);
        foreach (var other in GetComponents<iTween>().Where(t => t != this && t._isRunning && t._type == _type))
            other.Dispose();
        if (_type == Value)
        {
            _fromValue = GetFloat("from", 0f);
            _toValue = GetFloat("to", 0f);
            return;
        }
        var start = Current();
        var path = _type == Move ? _args["path"] as Vector3[] : null;
        _points = path != null
                      ? new[] { start }.Concat(path).ToArray()
                      : new[] { start, _moveFromOrigin ?? Destination(start) };
    }

    private void Apply(float percentage)
    {
        if (_type == Value)
        {
            Callback("onupdate", _fromValue + (_toValue - _fromValue) * percentage);
            return;
        }
        SetCurrent(PointAt(percentage));
        Callback("onupdate", _args["onupdateparams"]);
    }

    /// <summary>The point a share of the way along the points, by length.</summary>
    private Vector3 PointAt(float percentage)
    {
        var lengths = _points.Skip(1).Select((p, i) => (p - _points[i]).magnitude).ToArray();
        var distance = lengths.Sum() * percentage;
        for (var i = 0; i < lengths.Length; i++)
        {
            if (distance <= lengths[i] && lengths[i] > 0f)
                return _points[i] + (_points[i + 1] - _points[i]) * (distance / lengths[i]);
            distance -= lengths[i];
        }
        return _points[_points.Length - 1];
    }

    /// <summary>The target: "position" or "scale" as given, else start with "x"/"y"/"z" replaced.</summary>
    private Vector3 Destination(Vector3 start)
    {
        if (_args[_type == Move ? "position" : "scale"] is Vector3 given) return given;
        return new Vector3(GetFloat("x", start.x), GetFloat("y", start.y), GetFloat("z", start.z));
    }

    private Vector3 Current()
    {
        if (_type == Scale) return transform.localScale;
        return _isLocal ? transform.localPosition : transform.position;
    }

    private void SetCurrent(Vector3 value)
    {
        if (_type == Scale) transform.localScale = value;
        else if (_isLocal) transform.localPosition = value;
        else transform.position = value;
    }

    private float GetFloat(string key, float defaultValue) => _args[key] != null ? Convert.ToSingle(_args[key]) : defaultValue;

    /// <summary>Sends the named method to the callback's target object, by default the tweened one.</summary>
    private void Callback(string key, object argument)
    {
        var method = _args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        var target = _args[key + "target"] as GameObject ?? gameObject;
        if (target != null) target.SendMessage(method, argument);
    }

    private void Dispose()
    {
        _isRunning = false;
        _isPaused = false;
        enabled = false;
        Destroy(this);
    }
}
