// Stand-in for the Unity engine: colliders, physics queries, camera, screen, time, sprites,
// animators, sound and curves. Nothing is drawn or played: the state is kept for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius => radius * transform.localScale.x;

        public Bounds bounds => new Bounds { size = Vector3.one * (2 * worldRadius) };
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.Active<SphereCollider>()
                .Where(c => Vector3.Distance(c.transform.position, position) <= c.worldRadius + radius)
                .ToArray<Collider>();
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // Orthographic: the screen's height spans twice orthographicSize around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray { origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0)) };
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        public const float deltaTime = 1 / 60f;

        public static float time => (float)(Engine.frameCount / 60.0);
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Animator : Component
    {
        public float speed = 1;
        private readonly SortedDictionary<string, bool> bools = new SortedDictionary<string, bool>();

        public string lastTrigger { get; private set; }

        public void SetTrigger(string name) { lastTrigger = name; }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public IEnumerable<string> trueBools => bools.Where(b => b.Value).Select(b => b.Key);
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.sounds.Add(clip.name + (loop ? " (looping)" : ""));
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { Engine.sounds.Add(clip.name); }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Straight lines between the keys, held flat before the first and after the last.
        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    // Editor only: draws nothing here.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
