// Stand-in for the HOTween tweening plug-in: tweens properties or fields of a target by reflection,
// advanced once a frame by UnityEngine.Engine.Ticking with Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only five of HOTween's many ease types exist in this stub.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseOutQuad,
        EaseInExpo,
        EaseOutExpo,
        EaseInOutBack
    }

    public class TweenParms
    {
        internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad; // HOTween's default ease
        internal float delay;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback function)
        {
            onComplete = function;
            return this;
        }
    }

    public class Tweener
    {
        internal object target;
        internal float duration;
        internal TweenParms parms;
        internal float elapsed;
        internal bool paused;
        private object[] startValues;
        private MemberInfo[] members;

        public bool destroyed { get; internal set; }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
            {
                destroyed = true;
                return;
            }
            elapsed += dt;
            if (elapsed < parms.delay)
            {
                return;
            }
            if (members == null)
            {
                members = new MemberInfo[parms.props.Count];
                startValues = new object[parms.props.Count];
                for (int i = 0; i < members.Length; i++)
                {
                    members[i] = Find(parms.props[i].Key);
                    startValues[i] = Get(members[i]);
                }
            }
            float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - parms.delay) / duration);
            float e = t >= 1f ? 1f : HOTween.Ease(parms.ease, t);
            for (int i = 0; i < members.Length; i++)
            {
                Set(members[i], t >= 1f ? parms.props[i].Value : Lerp(startValues[i], parms.props[i].Value, e));
            }
            if (t >= 1f)
            {
                destroyed = true;
                if (parms.onComplete != null)
                {
                    parms.onComplete();
                }
            }
        }

        private MemberInfo Find(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type type = target.GetType();
            MemberInfo m = (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
            if (m == null)
            {
                throw new ArgumentException("HOTween: " + type.Name + " has no property or field " + name);
            }
            return m;
        }

        private object Get(MemberInfo m)
        {
            return m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target);
        }

        private void Set(MemberInfo m, object value)
        {
            if (m is PropertyInfo p)
            {
                p.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)m).SetValue(target, value);
            }
        }

        private static float L(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        /// <summary>
        /// This stub can tween only float, Vector2, Vector3, Color and Quaternion values. Any other
        /// type, int included, throws once it is interpolated, whereas HOTween also tweens ints and
        /// other types.
        /// </summary>
        private static object Lerp(object a, object b, float e)
        {
            if (b is float fb)
            {
                return L((float)a, fb, e);
            }
            if (b is Vector3 v3)
            {
                Vector3 s = (Vector3)a;
                return new Vector3(L(s.x, v3.x, e), L(s.y, v3.y, e), L(s.z, v3.z, e));
            }
            if (b is Vector2 v2)
            {
                Vector2 s = (Vector2)a;
                return new Vector2(L(s.x, v2.x, e), L(s.y, v2.y, e));
            }
            if (b is Color c)
            {
                Color s = (Color)a;
                return new Color(L(s.r, c.r, e), L(s.g, c.g, e), L(s.b, c.b, e), L(s.a, c.a, e));
            }
            if (b is Quaternion q)
            {
                Quaternion s = (Quaternion)a;
                float k = s.x * q.x + s.y * q.y + s.z * q.z + s.w * q.w < 0f ? -1f : 1f; // shorter way round
                return new Quaternion(L(s.x, k * q.x, e), L(s.y, k * q.y, e), L(s.z, k * q.z, e), L(s.w, k * q.w, e));
            }
            throw new ArgumentException("HOTween: cannot tween a " + b.GetType().Name);
        }
    }

    public static class HOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        static HOTween()
        {
            // Tweens advance only while Engine.Ticking is raised. They start once this class is
            // first used, not from a component HOTween creates on a GameObject.
            Engine.Ticking += Update;
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener { target = target, duration = duration, parms = parms };
            tweens.Add(tweener);
            return tweener;
        }

        // Ends the target's tweens where they are, without OnComplete.
        public static void Kill(object target)
        {
            foreach (Tweener t in tweens)
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.destroyed = true;
                }
            }
        }

        public static void Pause()
        {
            foreach (Tweener t in tweens)
            {
                t.paused = true;
            }
        }

        public static void Play()
        {
            foreach (Tweener t in tweens)
            {
                t.paused = false;
            }
        }

        private static void Update()
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (!t.destroyed && !t.paused)
                {
                    t.Step(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => t.destroyed);
        }

        internal static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.Linear:
                    return t;
                case EaseType.EaseInExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case EaseType.EaseOutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.EaseInOutBack:
                    const float s = 1.70158f * 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                default: // EaseOutQuad
                    return -t * (t - 2f);
            }
        }
    }
}

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}
