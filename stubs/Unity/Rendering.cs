// Stand-in for the Unity engine (UnityEngine): renderers, cameras, textures and audio. They draw and
// play nothing; they keep what the game sets so that the start can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    /// <summary>
    /// Keeps its points, so that the start can show the aim line.
    /// </summary>
    public class LineRenderer : Renderer
    {
        public readonly List<Vector3> positions = new List<Vector3>();

        public void SetVertexCount(int count)
        {
            while (positions.Count < count)
                positions.Add(Vector3.zero);
            positions.RemoveRange(count, positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }

        public void SetPixels(Color[] colors) { }

        public void Apply() { }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }
}
