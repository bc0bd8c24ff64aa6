// Part of the engine stand-in: renderers, materials, shaders, textures, sprites and meshes; they keep their values and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Every name gives a shader of that name; the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        /// <summary>The renderer whose own copy this is, if any.</summary>
        internal Renderer m_Owner;

        private readonly Shader m_Shader;

        /// <summary>A blank material (a placeholder).</summary>
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
            if (shader != null)
            {
                name = shader.name;
            }
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> property in source.m_Colors)
            {
                m_Colors[property.Key] = property.Value;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            m_Colors[propertyName] = value;
        }

        /// <summary>A colour never set reads as clear black (0,0,0,0).</summary>
        public Color GetColor(string propertyName)
        {
            Color value;
            return m_Colors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        /// <summary>Nothing is drawn and nothing reads textures back, so the texture is not kept.</summary>
        public void SetTexture(string propertyName, Texture value)
        {
        }

        /// <summary>Nothing is drawn, so the scale is not kept.</summary>
        public void SetTextureScale(string propertyName, Vector2 scale)
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Texture
    {
        /// <summary>A blank texture of no size (a placeholder).</summary>
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_Format = format;
        }

        private readonly TextureFormat m_Format;

        /// <summary>Nothing is drawn, so the screen read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>A PNG of the texture's size with every pixel black (nothing is ever drawn into it).</summary>
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(width, 1);
            int h = Math.Max(height, 1);
            bool alpha = m_Format != TextureFormat.RGB24;
            int stride = w * (alpha ? 4 : 3) + 1;
            byte[] raw = new byte[stride * h];

            var output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(output, "IHDR", header);
            var packed = new MemoryStream();
            using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            WriteChunk(output, "IDAT", packed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            WriteBigEndian(chunk, data.Length + 8, ~crc);
            output.Write(chunk, 0, chunk.Length);
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        private Vector2[] m_Uv = new Vector2[0];

        /// <summary>The filter whose own copy this is, if any.</summary>
        internal MeshFilter m_Owner;

        /// <summary>Reads and writes copies, as the engine does.</summary>
        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        /// <summary>Replaces this mesh's data with the meshes given, one after the other.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var uvs = new List<Vector2>();
            foreach (CombineInstance instance in combine)
            {
                if (instance.mesh != null)
                {
                    uvs.AddRange(instance.mesh.m_Uv);
                }
            }
            m_Uv = uvs.ToArray();
        }

        internal Mesh Copy()
        {
            var copy = new Mesh();
            copy.name = name;
            copy.m_Uv = (Vector2[])m_Uv.Clone();
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>The filter's own copy of its mesh, made on first use (a new empty mesh if it had none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || m_Mesh.m_Owner != this)
                {
                    m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                    m_Mesh.m_Owner = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null)
                {
                    value.m_Owner = this;
                }
            }
        }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
        }

        /// <summary>
        /// The renderer's own copy of its first material, named "name (Instance)" and made on first
        /// use, so changing it leaves the shared material alone.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    return null;
                }
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
        }

        private Material Instance(int index)
        {
            Material current = m_Materials[index];
            if (current != null && current.m_Owner != this)
            {
                var copy = new Material(current);
                copy.name = current.name + " (Instance)";
                copy.m_Owner = this;
                m_Materials[index] = copy;
            }
            return m_Materials[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, Math.Max(count, 0));
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        /// <summary>Nothing is drawn, so the colours are not kept.</summary>
        public void SetColors(Color start, Color end)
        {
        }

        /// <summary>Nothing is drawn, so the widths are not kept.</summary>
        public void SetWidth(float start, float end)
        {
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
