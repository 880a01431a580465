// Stand-in for the Unity engine's renderers, materials, legacy Animation, ParticleSystem and VFX Graph
// (UnityEngine, UnityEngine.VFX). Nothing is drawn: clips hold a name, a length, events and curves that set a
// Transform's local position or a script's field, and effects only record that they played. What a player
// would see is sent to Engine.Trace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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
            // The same Material is returned here, unlike Unity, which makes a copy of it for this
            // renderer when material is first read.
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

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        internal List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) =>
            curves.Add((relativePath, type, propertyName, curve));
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

        // Advances the clip by one frame, sets its curves' values at the new time and sends the events that
        // fall in the frame to the object's scripts. A looping clip wraps; any other stops at its end.
        internal void Tick()
        {
            if (playing == null) return;
            var c = playing;
            float from = clipTime;
            clipTime += Time.deltaTime;
            Sample(c, c.wrapMode == WrapMode.Loop ? clipTime % c.length : Math.Min(clipTime, c.length));
            foreach (var e in c.events.Where(e => e.time >= from && e.time < clipTime).ToList()) gameObject.SendMessage(e.functionName);
            if (clipTime >= c.length && c.wrapMode == WrapMode.Loop) clipTime %= c.length;
            else if (clipTime >= c.length && playing == c) playing = null;
        }

        void Sample(AnimationClip c, float t)
        {
            foreach (var (path, type, property, curve) in c.curves)
            {
                var target = path == "" ? transform : transform.Find(path);
                if (target == null) continue;
                float value = curve.Evaluate(t);
                // Of the Transform curves only localPosition.x, .y and .z take effect here, unlike
                // Unity, which also plays curves such as localScale or localRotation.
                if (type == typeof(Transform))
                {
                    var p = target.localPosition;
                    if (property == "localPosition.x") p.x = value;
                    else if (property == "localPosition.y") p.y = value;
                    else if (property == "localPosition.z") p.z = value;
                    target.localPosition = p;
                    continue;
                }
                var script = target.gameObject.components.FirstOrDefault(type.IsInstanceOfType);
                var field = type.GetField(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (script != null && field != null) field.SetValue(script, field.FieldType == typeof(int) ? Mathf.RoundToInt(value) : (object)value);
            }
        }
    }
}

namespace UnityEngine.VFX
{
    /// <summary>
    /// Nothing plays when the object is enabled here, unlike Unity, whose VisualEffect starts
    /// playing on enable by default.
    /// </summary>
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
