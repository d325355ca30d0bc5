// Stand-in for Unity's built-in components and plain assets used by the scripts: Camera, Canvas,
// CanvasGroup, AudioListener, ParticleSystem, Animator (states with a length and the animation
// events a scene declares at their end, fired to the GameObject's scripts), Sprite, TextAsset
// and RenderTexture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        /// <summary>Canvases with a higher order are drawn, and hit by touches, above the others.</summary>
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        private class State
        {
            public string Name;
            public float Length;
            public List<string> EndEvents;
        }

        [SerializeField] private List<State> m_States = new List<State>();
        private State m_Current;
        private float m_StateTime;
        private bool m_EventsFired;
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        /// <summary>Declares a state (clip) of the controller, with the animation events at its end.</summary>
        public void AddState(string stateName, float length, params string[] endEvents)
        {
            m_States.Add(new State {Name = stateName, Length = length, EndEvents = new List<string>(endEvents)});
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int) 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void Play(int stateNameHash)
        {
            m_Current = m_States.Find(s => StringToHash(s.Name) == stateNameHash);
            if (m_Current == null) Debug.LogWarning("Animator.GotoState: State could not be found");
            m_StateTime = 0;
            m_EventsFired = false;
        }

        public void Rebind()
        {
            m_Current = null;
            m_Bools.Clear();
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        public bool GetBool(int id)
        {
            return m_Bools.TryGetValue(id, out bool value) && value;
        }

        internal void Tick(float deltaTime)
        {
            if (m_Current == null || m_EventsFired) return;
            m_StateTime += deltaTime;
            if (m_StateTime < m_Current.Length) return;
            m_EventsFired = true;
            foreach (string message in m_Current.EndEvents) Engine.SendMessage(gameObject, message);
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public void Release()
        {
        }
    }

    /// <summary>An image asset; the stand-in keeps only its name (the art is a blank placeholder).</summary>
    public sealed class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite {name = name};
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;

        public override string ToString()
        {
            return m_Text;
        }
    }
}
