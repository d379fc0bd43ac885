// Stand-in for the Unity engine (not Unity itself): renderers, materials and sound, written from
// what the game's scripts call. Nothing is drawn; a sound played is printed in place of the speaker.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, unlike Unity, which returns null for a
        /// name it does not know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) => name = shader?.name;
    }

    public class Renderer : Component
    {
        public Material material;
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public bool useWorldSpace = true;
        public float startWidth, endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
        public float minVertexDistance = 0.1f;
        public bool emitting = true;
        public void Clear() { }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"sound: {clip.name} at pitch {pitch:0.00}");
    }
}
