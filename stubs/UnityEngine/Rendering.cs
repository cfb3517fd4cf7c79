// Stand-in for the Unity engine: camera, renderers, text, animation, particles and sound. Nothing
// is drawn or played: each only holds its state, which the host prints.
// Written from Unity's documented behaviour for the members that src/ calls; no Unity source.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Orthographic, looking along +z: orthographicSize is half the view's height in world units.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get { return Engine.Components<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        private float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x / Screen.width - 0.5f) * 2 * HalfWidth, p.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(((position.x - p.x) / (2 * HalfWidth) + 0.5f) * Screen.width, ((position.y - p.y) / (2 * orthographicSize) + 0.5f) * Screen.height, position.z - p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    // A blank placeholder with a name.
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] points = new Vector3[0];

        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float widthMultiplier = 1;

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < Math.Min(positions.Length, points.Length); i++) points[i] = positions[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Canvas : Behaviour
    {
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    // Its states come from the host, each with a length and the method that its animation event
    // calls at its end. The first state is the default one and plays when the animator is enabled.
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length;
            public string eventMethod;
            // A renderer that the clip switches off at its end, as a clip's curve on its
            // enabled flag does.
            public Renderer switchesOff;
        }

        public List<State> states = new List<State>();
        public AnimatorUpdateMode updateMode;
        private int current;
        private float stateTime;
        private bool finished = true;

        public string CurrentState => states.Count > 0 ? states[current].name : "";
        public bool IsPlaying => !finished;

        public Animator AddState(string name, float length, string eventMethod = null)
        {
            states.Add(new State { name = name, length = length, eventMethod = eventMethod });
            return this;
        }

        internal override void OnEnabled()
        {
            Start(0);
        }

        private void Start(int index)
        {
            if (index < 0 || index >= states.Count) return;
            current = index;
            stateTime = 0;
            finished = false;
        }

        public void Play(string stateName)
        {
            Start(states.FindIndex(s => s.name == stateName));
        }

        // A hash of 0 replays the current state.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Start(current);
            stateTime = normalizedTime * states[current].length;
        }

        public void SetTrigger(string name)
        {
            Play(name);
        }

        public void ResetTrigger(string name)
        {
        }

        // Moves the state on; at its end the state's event is called on the object's scripts.
        internal void Advance()
        {
            if (finished || !isActiveAndEnabled || states.Count == 0) return;
            stateTime += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (stateTime < states[current].length) return;
            finished = true;
            if (states[current].switchesOff != null) states[current].switchesOff.enabled = false;
            string method = states[current].eventMethod;
            if (!string.IsNullOrEmpty(method))
                foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToList())
                    Engine.Send(mb, method);
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        private float startTime = float.NegativeInfinity;

        public void Play()
        {
            startTime = Time.time;
        }

        // Alive until its duration has passed.
        public bool IsAlive()
        {
            return Time.time - startTime < duration;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        // Records what it was asked to play, for the host's screen.
        public void PlayOneShot(AudioClip clip)
        {
            if (!mute && clip != null) Engine.Sounds.Add(clip.name);
        }
    }

    public struct AudioConfiguration
    {
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public static class AudioSettings
    {
        // Unity's default voice counts.
        public static AudioConfiguration GetConfiguration()
        {
            return new AudioConfiguration { numRealVoices = 32, numVirtualVoices = 512 };
        }
    }
}
