using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace AMG.Pipeline
{
    /// <summary>
    /// Turns a .glfx file into a MonoGame OpenGL effect (MGFX version 10, one technique with
    /// one pass), since there is no HLSL compiler to build .fx files here.
    ///
    /// A .glfx file is a header of declarations, then "@vertex" and the vertex shader, then
    /// "@pixel" and the pixel shader, both GLSL 1.10. Header lines ('#' starts a comment):
    ///   float|float3|float4|matrix NAME [vs|ps REGISTER[.x|.y|.z|.w]]
    ///       an effect parameter, stored at that register of the stage's
    ///       "uniform vec4 vs_uniforms_vec4[]" / "ps_uniforms_vec4[]"; without a register it
    ///       exists but no shader reads it. A matrix takes four registers, transposed, so the
    ///       GLSL multiplies "v * mat4(c0, c1, c2, c3)".
    ///   texture2D NAME SAMPLER
    ///       a texture parameter, read by the pixel shader's "uniform sampler2D SAMPLER";
    ///       units are given in order.
    ///   attribute NAME USAGE INDEX
    ///       a vertex shader attribute bound to a VertexElementUsage (e.g. Position 0).
    /// The vertex shader must end with MonoGame's posFixup lines.
    /// </summary>
    [ContentProcessor(DisplayName = "GLSL Effect - AvatarMazeGame")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        class Parameter
        {
            public string Name;
            public EffectParameterClass Class;
            public EffectParameterType Type;
            public int Rows, Columns;
        }

        class Shader
        {
            public StringBuilder Code = new StringBuilder();
            public List<int[]> Constants = new List<int[]>();   // parameter index, byte offset
            public List<string[]> Attributes = new List<string[]>();   // name, usage, index
            public List<string[]> Samplers = new List<string[]>();   // name, parameter index
        }

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            List<Parameter> parameters = new List<Parameter>();
            Shader vertex = new Shader(), pixel = new Shader();
            Shader current = null;

            string[] lines = input.EffectCode.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line == "@vertex") { current = vertex; continue; }
                if (line == "@pixel") { current = pixel; continue; }
                if (current != null) { current.Code.Append(lines[i]).Append('\n'); continue; }
                if (line.Length == 0 || line.StartsWith("#")) continue;

                string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Parameter p = new Parameter { Name = t.Length > 1 ? t[1] : "", Class = EffectParameterClass.Scalar, Type = EffectParameterType.Single, Rows = 1, Columns = 1 };
                switch (t[0])
                {
                    case "attribute":
                        if (t.Length != 4 || !Enum.IsDefined(typeof(VertexElementUsage), t[2]))
                            throw Error(input, i, "expected: attribute NAME USAGE INDEX");
                        vertex.Attributes.Add(new[] { t[1], t[2], t[3] });
                        continue;
                    case "texture2D":
                        if (t.Length != 3)
                            throw Error(input, i, "expected: texture2D NAME SAMPLER");
                        pixel.Samplers.Add(new[] { t[2], parameters.Count.ToString() });
                        parameters.Add(new Parameter { Name = t[1], Class = EffectParameterClass.Object, Type = EffectParameterType.Texture2D });
                        continue;
                    case "float": break;
                    case "float3": p.Class = EffectParameterClass.Vector; p.Columns = 3; break;
                    case "float4": p.Class = EffectParameterClass.Vector; p.Columns = 4; break;
                    case "matrix": p.Class = EffectParameterClass.Matrix; p.Rows = p.Columns = 4; break;
                    default: throw Error(input, i, "unknown declaration '" + t[0] + "'");
                }
                if (t.Length == 4)
                {
                    string[] reg = t[3].Split('.');
                    int register, component = reg.Length > 1 ? "xyzw".IndexOf(reg[1]) : 0;
                    if ((t[2] != "vs" && t[2] != "ps") || !int.TryParse(reg[0], out register) || component < 0)
                        throw Error(input, i, "expected a stage (vs or ps) and a register such as 12 or 12.y");
                    (t[2] == "vs" ? vertex : pixel).Constants.Add(new[] { parameters.Count, register * 16 + component * 4 });
                }
                else if (t.Length != 2)
                {
                    throw Error(input, i, "expected: TYPE NAME [vs|ps REGISTER]");
                }
                parameters.Add(p);
            }

            if (vertex.Code.Length == 0 || pixel.Code.Length == 0)
                throw new InvalidContentException("A .glfx file needs an @vertex and a @pixel section.", input.Identity);

            return new CompiledEffectContent(WriteMgfx(parameters, vertex, pixel));
        }

        static InvalidContentException Error(EffectContent input, int line, string message)
        {
            return new InvalidContentException(message, new ContentIdentity(input.Identity.SourceFilename, null, (line + 1).ToString()));
        }

        /// <summary>
        /// MGFX as read by MonoGame 3.8's Effect(GraphicsDevice, byte[]) with the OpenGL profile.
        /// </summary>
        static byte[] WriteMgfx(List<Parameter> parameters, Shader vertex, Shader pixel)
        {
            Shader[] shaders = { vertex, pixel };
            int[] buffers = new[] { 0, 1 }.Where(s => shaders[s].Constants.Count > 0).ToArray();

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);

            w.Write(buffers.Length);
            foreach (int s in buffers)
            {
                w.Write(s == 0 ? "vs_uniforms_vec4" : "ps_uniforms_vec4");
                w.Write((short)shaders[s].Constants.Max(c => (c[1] & ~15) + 16 * parameters[c[0]].Rows));
                w.Write(shaders[s].Constants.Count);
                foreach (int[] c in shaders[s].Constants)
                {
                    w.Write(c[0]);
                    w.Write((ushort)c[1]);
                }
            }

            w.Write(2);
            for (int s = 0; s < 2; s++)
            {
                byte[] code = Encoding.ASCII.GetBytes(shaders[s].Code.ToString());
                w.Write(s == 0);
                w.Write(code.Length);
                w.Write(code);

                // Samplers: 2D, texture unit = sampler unit, no sampler state, GLSL name, parameter.
                w.Write((byte)shaders[s].Samplers.Count);
                for (int i = 0; i < shaders[s].Samplers.Count; i++)
                {
                    w.Write((byte)0);
                    w.Write((byte)i);
                    w.Write((byte)i);
                    w.Write(false);
                    w.Write(shaders[s].Samplers[i][0]);
                    w.Write(byte.Parse(shaders[s].Samplers[i][1]));
                }

                int buffer = Array.IndexOf(buffers, s);
                w.Write((byte)(buffer < 0 ? 0 : 1));
                if (buffer >= 0)
                    w.Write((byte)buffer);

                w.Write((byte)shaders[s].Attributes.Count);
                foreach (string[] a in shaders[s].Attributes)
                {
                    w.Write(a[0]);
                    w.Write((byte)(VertexElementUsage)Enum.Parse(typeof(VertexElementUsage), a[1]));
                    w.Write(byte.Parse(a[2]));
                    w.Write((short)0);
                }
            }

            w.Write(parameters.Count);
            foreach (Parameter p in parameters)
            {
                w.Write((byte)p.Class);
                w.Write((byte)p.Type);
                w.Write(p.Name);
                w.Write("");            // semantic
                w.Write(0);             // annotations
                w.Write((byte)p.Rows);
                w.Write((byte)p.Columns);
                w.Write(0);             // elements
                w.Write(0);             // struct members
                if (p.Type == EffectParameterType.Single)
                    w.Write(new byte[4 * p.Rows * p.Columns]);
            }

            // One technique "Main" with one pass "P0": vertex shader 0, pixel shader 1, no states.
            w.Write(1);
            w.Write("Main");
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(false);
            w.Write(false);

            byte[] bytes = body.ToArray();
            MemoryStream result = new MemoryStream();
            BinaryWriter h = new BinaryWriter(result);
            h.Write(Encoding.ASCII.GetBytes("MGFX"));
            h.Write((byte)10);          // version
            h.Write((byte)0);           // profile: OpenGL
            // The effect key is the device's effect cache key, so each effect needs its own.
            h.Write(bytes.Aggregate(17, (k, b) => unchecked(k * 31 + b)));
            h.Write(bytes);
            h.Write(Encoding.ASCII.GetBytes("MGFX"));
            return result.ToArray();
        }
    }
}
