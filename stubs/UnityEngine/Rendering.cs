// Stand-in for the Unity engine (not the engine): GL draws nothing and keeps what was drawn this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
    }

    public class Shader : Object
    {
        public Shader(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader.name;
        }

        public bool SetPass(int pass)
        {
            // Always true here, while Unity returns false when the pass should not be rendered.
            return true;
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;

        /// <summary>
        /// One Begin..End: its mode, the colour last set and the vertices in world space.
        /// </summary>
        public class Primitive
        {
            public int mode;
            public Color color;
            public readonly List<Vector3> vertices = new List<Vector3>();
        }

        public static readonly List<Primitive> drawn = new List<Primitive>();
        private static readonly Stack<System.Numerics.Matrix4x4> saved = new Stack<System.Numerics.Matrix4x4>();
        private static System.Numerics.Matrix4x4 model = System.Numerics.Matrix4x4.Identity;
        private static Primitive current;
        private static Color color;

        public static void PushMatrix()
        {
            saved.Push(model);
        }

        public static void PopMatrix()
        {
            model = saved.Pop();
        }

        public static void MultMatrix(Matrix4x4 m)
        {
            model = m.value;
        }

        public static void Begin(int mode)
        {
            current = new Primitive { mode = mode };
        }

        public static void Color(Color c)
        {
            color = c;
        }

        public static void Vertex3(float x, float y, float z)
        {
            System.Numerics.Vector3 v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(x, y, z), model);
            current.vertices.Add(new Vector3(v.X, v.Y, v.Z));
        }

        public static void End()
        {
            // Each primitive keeps only the colour last set before End, while Unity colours each
            // vertex with the colour current at its Vertex3 call.
            current.color = color;
            drawn.Add(current);
        }
    }
}
