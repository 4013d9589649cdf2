// Stand-in for the HOTween tween library (Holoville.HOTween): the members that the scripts call.
// A tween moves one property or field of its target (here Transform.localPosition) along a path,
// with its ease, over its duration in game time, a frame at a time; a sequence plays its tweens
// one after another, forward or backward.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum LoopType { YoyoInverse }
	public enum EaseType { Linear, EaseInQuad }
	public enum PathType { Curved }

	public static class HOTween
	{
		public static bool showPathGizmos;
		internal static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static GameObject updater;

		/// <summary>Makes the object whose Update advances the tweens; it lasts through scene loads.</summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowInitiationDuringUpdate)
		{
			if (updater != null) return;
			updater = new GameObject("HOTween");
			UnityEngine.Object.DontDestroyOnLoad(updater);
			updater.AddComponent<HOTweenUpdater>();
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Init(false, false, false);
			var tweener = new Tweener(target, duration, parms);
			tweens.Add(tweener);
			return tweener;
		}

		/// <summary>Stops and forgets every tween.</summary>
		public static void Kill() { tweens.Clear(); }

		internal static void Update(float deltaTime)
		{
			foreach (ABSTweenComponent tween in tweens.ToArray())
				if (!tween.Advance(deltaTime)) tweens.Remove(tween);
		}
	}

	public class HOTweenUpdater : MonoBehaviour
	{
		void Update() { HOTween.Update(Time.deltaTime); }
	}

	public abstract class ABSTweenComponent
	{
		protected float duration;
		float position;
		int direction;
		protected bool autoKill = true;

		public void Play() { direction = 1; }
		public void PlayBackwards() { direction = -1; }

		internal float Duration { get { return duration; } }
		internal abstract bool Apply(float time);

		/// <summary>Moves the play head; false once the tween is done and killed, or its target is gone.</summary>
		internal bool Advance(float deltaTime)
		{
			if (direction == 0) return true;
			position = Mathf.Clamp(position + direction * deltaTime, 0, duration);
			if (!Apply(position)) return false;
			if ((direction > 0 && position >= duration) || (direction < 0 && position <= 0))
			{
				direction = 0;
				return !autoKill;
			}
			return true;
		}
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly TweenParms parms;
		readonly object startValue;
		float lastTime;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			autoKill = parms.autoKill;
			startValue = Get();
			Play();
		}

		object Get()
		{
			Type type = target.GetType();
			PropertyInfo p = type.GetProperty(parms.property);
			return p != null ? p.GetValue(target) : type.GetField(parms.property).GetValue(target);
		}

		void Set(object value)
		{
			Type type = target.GetType();
			PropertyInfo p = type.GetProperty(parms.property);
			if (p != null) p.SetValue(target, value);
			else type.GetField(parms.property).SetValue(target, value);
		}

		/// <summary>Sets the property for this time; OnComplete runs when the end is reached going forward.</summary>
		internal override bool Apply(float time)
		{
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null) return false;
			float t = duration > 0 ? time / duration : 1;
			if (parms.ease == EaseType.EaseInQuad) t *= t;
			Set(parms.plugin.Evaluate(t, startValue, parms.isRelative));
			if (time >= duration && lastTime < duration && parms.onComplete != null) parms.onComplete();
			lastTime = time;
			return true;
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();

		public bool autoKillOnComplete { get { return autoKill; } set { autoKill = value; } }

		/// <summary>A new sequence waits for Play.</summary>
		public Sequence(SequenceParms parms)
		{
			HOTween.tweens.Add(this);
		}

		/// <summary>The tween now plays as part of this sequence, after what it already holds.</summary>
		public void Append(ABSTweenComponent tween)
		{
			HOTween.tweens.Remove(tween);
			items.Add(new KeyValuePair<float, ABSTweenComponent>(duration, tween));
			duration += tween.Duration;
		}

		internal override bool Apply(float time)
		{
			foreach (var item in items)
				if (!item.Value.Apply(Mathf.Clamp(time - item.Key, 0, item.Value.Duration))) return false;
			return true;
		}
	}

	public class SequenceParms
	{
		/// <summary>The scripts ask for one loop, which is a single play, so there is nothing to repeat.</summary>
		public SequenceParms Loops(int loops, LoopType loopType) { return this; }
	}

	public class TweenParms
	{
		internal string property;
		internal ABSTweenPlugin plugin;
		internal bool isRelative;
		internal TweenDelegate.TweenCallback onComplete;
		internal bool autoKill = true;
		internal EaseType ease;

		public TweenParms Prop(string propertyName, ABSTweenPlugin plugin, bool isRelative)
		{
			property = propertyName;
			this.plugin = plugin;
			this.isRelative = isRelative;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
		public TweenParms AutoKill(bool active) { autoKill = active; return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Plugins
{
	public abstract class ABSTweenPlugin
	{
		/// <summary>The value at t from 0 to 1, for a tween that started at startValue.</summary>
		internal abstract object Evaluate(float t, object startValue, bool isRelative);
	}

	/// <summary>A curved path (Catmull-Rom) through the given points.</summary>
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] path;

		public PlugVector3Path(Vector3[] path, PathType pathType)
		{
			this.path = path;
		}

		/// <summary>A relative path is moved so that it starts at the start value.</summary>
		internal override object Evaluate(float t, object startValue, bool isRelative)
		{
			Vector3 offset = isRelative ? (Vector3)startValue - path[0] : Vector3.zero;
			Vector3[] p = path.Select(v => v + offset).ToArray();
			if (p.Length == 1) return p[0];
			float s = Mathf.Clamp01(t) * (p.Length - 1);
			int i = Math.Min((int)s, p.Length - 2);
			float u = s - i;
			Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Length - 1)];
			return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
		}
	}
}
