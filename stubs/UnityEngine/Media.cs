// Stand-in of the Unity engine (the engine can't be had here): what a screen, speakers and the
// keyboard would do. Sounds print a line; art is a named blank; the camera maps screen points to
// the same world units.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1.0f;

        public void Play()
        {
            Console.WriteLine($"[sound] {clip.name} plays, volume {volume}");
        }

        public void Stop()
        {
            Console.WriteLine($"[sound] {clip.name} stops");
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine($"[sound] {clip.name}, volume {volume * volumeScale}");
        }
    }

    /// <summary>
    /// Keeps the parameters that scripts set; there is no animation to play.
    /// </summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The live camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Engine.Active<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, 0);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quit = true;
        }
    }

    public enum KeyCode
    {
        S,
        W,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }
}
