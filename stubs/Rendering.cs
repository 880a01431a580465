// Stand-in for the Unity engine's renderers, materials, legacy Animation, ParticleSystem and VFX Graph
// (UnityEngine, UnityEngine.VFX). Nothing is drawn: clips are blank placeholders with a name, a length and
// events, and effects only record that they played. What a player would see is sent to Engine.Trace.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureScale = new Vector2(1, 1);
        public Vector2 mainTextureOffset;
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material current;
        public Material material
        {
            get => current;
            set
            {
                if (current != value && gameObject.inScene && !Engine.loading) Engine.Note(Engine.Label(gameObject) + " material: " + value?.name);
                current = value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public int plays;
        internal override void Enabled() { if (playOnAwake) Play(); }
        public void Play()
        {
            plays++;
            Engine.Note("[particles] " + Engine.Label(gameObject));
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float clipTime;

        internal override Component Copy(GameObject owner)
        {
            var a = (Animation)base.Copy(owner);
            a.playing = null;
            return a;
        }

        public void AddClip(AnimationClip newClip, string newName)
        {
            newClip.name = newName;
            clips[newName] = newClip;
        }

        public bool isPlaying => playing != null;
        public bool Play() => Begin(clip);
        public bool Play(string animation) => Begin(clips.TryGetValue(animation, out var c) ? c : null);
        public void Stop() => playing = null;

        bool Begin(AnimationClip c)
        {
            if (c == null) return false;
            playing = c;
            clipTime = 0;
            Engine.Note("[animation] " + Engine.Label(gameObject) + ": " + c.name);
            return true;
        }

        internal override void Enabled() { if (playAutomatically) Play(); }

        // Advances the clip by one frame and sends the events that fall in it to the object's scripts.
        internal void Tick()
        {
            if (playing == null) return;
            var c = playing;
            float from = clipTime;
            clipTime += Time.deltaTime;
            foreach (var e in c.events.Where(e => e.time >= from && e.time < clipTime).ToList()) gameObject.SendMessage(e.functionName);
            if (clipTime >= c.length && playing == c) playing = null;
        }
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public bool playing;
        public void Play()
        {
            playing = true;
            Engine.Note("[effect on] " + Engine.Label(gameObject));
        }
        public void Stop()
        {
            playing = false;
            Engine.Note("[effect off] " + Engine.Label(gameObject));
        }
    }
}
