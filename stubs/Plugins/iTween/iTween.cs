// Replacement for iTween (the tweening library): MoveTo, RotateTo, ValueTo and LookTo add an iTween
// to the target object, which changes the value frame by frame over "time" seconds (1 by default, or
// a path's length over "speed"), eased by "easetype" (easeOutExpo by default). Each frame it sends
// "onupdate" to "onupdatetarget" (ValueTo with the current value, the others with "onupdateparams"),
// and at the end "oncomplete" to "oncompletetarget" with "oncompleteparams"; the targets default to
// the tweened object. With "looptype" loop it then starts again, otherwise it goes. A new tween of the
// same kind on an object replaces the one running there. Paths are followed in straight lines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutQuad,
		easeInQuart,
		easeOutExpo,
		linear,
		easeInBack,
	}

	public enum LoopType
	{
		none,
		loop,
	}

	string type;
	Hashtable args;
	bool running;
	bool paused;
	float duration;
	float elapsed;
	EaseType easeType;
	LoopType loopType;
	bool isLocal;
	List<Vector3> points;
	Quaternion fromRotation, toRotation;
	float fromValue, toValue, value;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, "rotate", args);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, "value", args);
	}

	public static void LookTo(GameObject target, Vector3 looktarget, float time)
	{
		Launch(target, "rotate", Hash("looktarget", looktarget, "time", time));
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Dispose();
		}
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.paused = true;
		}
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.paused = false;
		}
	}

	static void Launch(GameObject target, string type, Hashtable args)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.type == type)
			{
				running.Dispose();
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = args;
		tween.running = true;
	}

	void Dispose()
	{
		running = false;
		Destroy(this);
	}

	// The start and end values are taken when the tween begins, in its first frame.
	void Start()
	{
		if (!running)
		{
			return;
		}
		isLocal = args.Contains("islocal") && (bool)args["islocal"];
		easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		if (type == "move")
		{
			points = new List<Vector3>();
			points.Add(isLocal ? transform.localPosition : transform.position);
			if (args.Contains("path"))
			{
				foreach (object point in (IEnumerable)args["path"])
				{
					points.Add(point is Transform ? ((Transform)point).position : (Vector3)point);
				}
			}
			else
			{
				object position = args["position"];
				points.Add(position is Transform ? ((Transform)position).position : (Vector3)position);
			}
			if (args.Contains("speed"))
			{
				duration = PathLength() / Convert.ToSingle(args["speed"]);
			}
		}
		else if (type == "rotate")
		{
			fromRotation = isLocal ? transform.localRotation : transform.rotation;
			if (args.Contains("looktarget"))
			{
				toRotation = Quaternion.LookRotation(LookTarget() - transform.position);
			}
			else
			{
				object rotation = args["rotation"];
				toRotation = Quaternion.Euler(rotation is Transform ? ((Transform)rotation).eulerAngles : (Vector3)rotation);
			}
		}
		else
		{
			fromValue = Convert.ToSingle(args["from"]);
			toValue = Convert.ToSingle(args["to"]);
		}
	}

	void Update()
	{
		if (!running || paused)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		Apply(Ease(t));
		Callback("onupdate");
		if (t < 1f)
		{
			return;
		}
		Callback("oncomplete");
		if (loopType == LoopType.loop)
		{
			elapsed = 0f;
		}
		else
		{
			Dispose();
		}
	}

	void Apply(float t)
	{
		if (type == "move")
		{
			Vector3 before = transform.position;
			Vector3 position = PointAlongPath(t);
			if (isLocal)
			{
				transform.localPosition = position;
			}
			else
			{
				transform.position = position;
			}
			if (args.Contains("looktarget"))
			{
				transform.LookAt(LookTarget());
			}
			else if (args.Contains("orienttopath") && (bool)args["orienttopath"] && transform.position != before)
			{
				transform.LookAt(transform.position + (transform.position - before));
			}
		}
		else if (type == "rotate")
		{
			Quaternion rotation = Quaternion.Slerp(fromRotation, toRotation, t);
			if (isLocal)
			{
				transform.localRotation = rotation;
			}
			else
			{
				transform.rotation = rotation;
			}
		}
		else
		{
			value = fromValue + (toValue - fromValue) * t;
		}
	}

	Vector3 LookTarget()
	{
		object target = args["looktarget"];
		return target is Transform ? ((Transform)target).position : (Vector3)target;
	}

	float PathLength()
	{
		float length = 0f;
		for (int i = 1; i < points.Count; i++)
		{
			length += Vector3.Distance(points[i - 1], points[i]);
		}
		return length;
	}

	Vector3 PointAlongPath(float t)
	{
		float remaining = PathLength() * t;
		for (int i = 1; i < points.Count; i++)
		{
			float leg = Vector3.Distance(points[i - 1], points[i]);
			if (remaining <= leg && leg > 0f)
			{
				return Vector3.Lerp(points[i - 1], points[i], remaining / leg);
			}
			remaining -= leg;
		}
		return points[points.Count - 1];
	}

	// t (0 to 1) eased as the ease type says: quicker or slower at the start, or first backing off.
	float Ease(float t)
	{
		switch (easeType)
		{
		case EaseType.easeOutQuad:
			return t * (2f - t);
		case EaseType.easeInQuart:
			return t * t * t * t;
		case EaseType.easeOutExpo:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInBack:
			return t * t * (2.70158f * t - 1.70158f);
		default:
			return t;
		}
	}

	void Callback(string callback)
	{
		string method = args[callback] as string;
		if (method == null)
		{
			return;
		}
		GameObject target = args[callback + "target"] as GameObject;
		if (target == null)
		{
			target = gameObject;
		}
		object param = callback == "onupdate" && type == "value" ? value : args[callback + "params"];
		target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}
}
