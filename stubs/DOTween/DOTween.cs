// Stands in for DOTween (DG.Tweening): float tweens and sequences that interpolate linearly over
// the engine's frames, advanced by the Update of a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object id;

        internal float m_Position;
        internal bool m_Complete;

        internal abstract float Duration { get; }

        // Moves the tween to `position` seconds from its start; completes it once it reaches its end.
        internal void GoTo(float position)
        {
            if (m_Complete)
                return;
            m_Position = position;
            bool end = position >= Duration;
            Apply(end ? Duration : position);
            if (end)
            {
                m_Complete = true;
                OnEnd();
            }
        }

        internal abstract void Apply(float position);

        internal virtual void OnEnd()
        {
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class FloatTweener : Tweener
    {
        private DOSetter<float> m_Setter;
        private float m_Start;
        private float m_End;
        private float m_Duration;

        internal FloatTweener(DOSetter<float> setter, float start, float end, float duration)
        {
            m_Setter = setter;
            m_Start = start;
            m_End = end;
            m_Duration = Math.Max(0f, duration);
        }

        internal override float Duration
        {
            get { return m_Duration; }
        }

        internal override void Apply(float position)
        {
            // DOTween gives such tweens an OutQuad ease by default, so mid-tween values there
            // differ from these linear ones.
            m_Setter(position >= m_Duration ? m_End : m_Start + (m_End - m_Start) * (position / m_Duration));
        }
    }

    public sealed class Sequence : Tween
    {
        private List<Tween> m_Children = new List<Tween>();
        private List<float> m_Starts = new List<float>();
        private float m_Duration;
        private TweenCallback m_OnComplete;

        internal override float Duration
        {
            get { return m_Duration; }
        }

        public Sequence Append(Tween t)
        {
            // The tween now plays as part of this sequence, after what is already in it.
            DOTween.s_Playing.Remove(t);
            m_Children.Add(t);
            m_Starts.Add(m_Duration);
            m_Duration += t.Duration;
            return this;
        }

        /// <summary>
        /// In DOTween, OnComplete is an extension that every tween takes; in this stub only a
        /// Sequence has one.
        /// </summary>
        public Sequence OnComplete(TweenCallback action)
        {
            m_OnComplete = action;
            return this;
        }

        internal override void Apply(float position)
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                float local = position - m_Starts[i];
                if (local < 0f)
                    break;
                m_Children[i].GoTo(local);
            }
        }

        internal override void OnEnd()
        {
            if (m_OnComplete != null)
                m_OnComplete();
        }
    }

    public class DOTween
    {
        internal static List<Tween> s_Playing = new List<Tween>();
        private static DOTweenComponent s_Component;

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            FloatTweener t = new FloatTweener(setter, startValue, endValue, duration);
            Play(t);
            return t;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Play(s);
            return s;
        }

        private static void Play(Tween t)
        {
            if (s_Component == null)
            {
                // First tween, or the old object went with the world it belonged to: so did its tweens.
                s_Playing.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
            s_Playing.Add(t);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in s_Playing.ToArray())
            {
                if (!s_Playing.Contains(t))
                    continue;
                try
                {
                    t.GoTo(t.m_Position + deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError("DOTween: tween " + t.id + " stopped: " + e);
                    t.m_Complete = true;
                }
                if (t.m_Complete)
                    s_Playing.Remove(t);
            }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
