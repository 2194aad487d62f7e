// Stand-in for iTween, the tweening script the project calls (not a package here). Written from
// the project's calls: MoveTo, MoveFrom, RotateTo, ScaleTo, ValueTo, Stop and Hash, with the keys
// and ease and loop types used. Each tween is a component on its object that runs over frames
// (scaled time) and calls onupdate / oncomplete by name on its object or on oncompletetarget.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutQuad,
		easeOutCubic,
		easeOutSine,
		easeOutExpo,
		linear
	}

	public enum LoopType
	{
		none,
		loop
	}

	private enum Kind { Move, MoveFrom, Rotate, Scale, Value }

	private Kind kind;
	private Hashtable args;
	private float time = 1f;
	private float delay;
	private float elapsed;
	private bool started;
	private EaseType ease = EaseType.easeOutExpo;
	private LoopType loop = LoopType.none;
	private bool isLocal;
	private Vector3 from, to;
	private object valueFrom, valueTo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// A lone last argument is dropped silently here, whereas iTween logs an error and returns
		// null when the count is odd.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveFrom); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	/// <summary>Stops every tween running on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	private static void Launch(GameObject target, Hashtable raw, Kind kind)
	{
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry entry in raw)
		{
			args[((string)entry.Key).ToLowerInvariant()] = entry.Value;
		}
		// iTween stops a tween of the same kind already running on the object when a new one
		// starts; this stub adds another component, so both run and write the same property.
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		if (args.Contains("time")) tween.time = System.Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.delay = System.Convert.ToSingle(args["delay"]);
		// A type given as a name string fails these casts here, whereas iTween also parses ease
		// and loop type names.
		if (args.Contains("easetype")) tween.ease = (EaseType)args["easetype"];
		if (args.Contains("looptype")) tween.loop = (LoopType)args["looptype"];
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		if (kind == Kind.MoveFrom)
		{
			// The object jumps to the given place at once and moves back to where it was.
			tween.to = tween.position;
			tween.from = tween.Target(tween.to);
			tween.position = tween.from;
			tween.started = true;
		}
	}

	private Vector3 position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	private Vector3 angles
	{
		get { return isLocal ? transform.localEulerAngles : transform.eulerAngles; }
		set { if (isLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; }
	}

	/// <summary>The end values: a whole vector under its own key, else x, y, z over the current ones.</summary>
	private Vector3 Target(Vector3 current)
	{
		string whole = kind == Kind.Rotate ? "rotation" : kind == Kind.Scale ? "scale" : "position";
		if (args.Contains(whole)) return (Vector3)args[whole];
		if (args.Contains("x")) current.x = System.Convert.ToSingle(args["x"]);
		if (args.Contains("y")) current.y = System.Convert.ToSingle(args["y"]);
		if (args.Contains("z")) current.z = System.Convert.ToSingle(args["z"]);
		return current;
	}

	private void Begin()
	{
		started = true;
		switch (kind)
		{
			case Kind.Move:
				from = position;
				to = Target(from);
				break;
			case Kind.Rotate:
				from = angles;
				to = Target(from);
				// The shortest way round on each axis.
				to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
				break;
			case Kind.Scale:
				from = transform.localScale;
				to = Target(from);
				break;
			case Kind.Value:
				valueFrom = args["from"];
				valueTo = args["to"];
				break;
		}
	}

	private void Update()
	{
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!started)
		{
			Begin();
		}

		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(Ease(t));

		if (t >= 1f)
		{
			if (loop == LoopType.loop)
			{
				elapsed = 0;
				Apply(0);
				return;
			}
			enabled = false;
			Destroy(this);
			// The message goes without an argument, since oncompleteparams is ignored here; iTween
			// sends that value with it.
			Call("oncomplete", args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject, null);
		}
	}

	private void Apply(float e)
	{
		switch (kind)
		{
			case Kind.Move:
			case Kind.MoveFrom:
				position = Vector3.LerpUnclamped(from, to, e);
				break;
			case Kind.Rotate:
				angles = Vector3.LerpUnclamped(from, to, e);
				break;
			case Kind.Scale:
				transform.localScale = Vector3.LerpUnclamped(from, to, e);
				break;
			case Kind.Value:
				object value;
				if (valueFrom is Color)
				{
					value = Color.Lerp((Color)valueFrom, (Color)valueTo, e);
				}
				else
				{
					value = Mathf.LerpUnclamped(System.Convert.ToSingle(valueFrom), System.Convert.ToSingle(valueTo), e);
				}
				// Only a value tween sends onupdate here, always to its own object; iTween sends
				// it each frame for every tween kind, and to onupdatetarget when that is given.
				Call("onupdate", gameObject, value);
				break;
		}
	}

	private void Call(string key, GameObject receiver, object value)
	{
		if (args.Contains(key) && receiver != null)
		{
			receiver.SendMessage((string)args[key], value, SendMessageOptions.DontRequireReceiver);
		}
	}

	private float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
