/*
 * Draws textured, coloured geometry with a GLSL 1.20 program, where each Vertex carries a
 * position, a packed RGBA colour, texture coordinates and an alpha multiplier. The constructor
 * resolves attribute and uniform locations once. UseProgram points each attribute at its byte
 * offset within the array buffer that is bound at the time, so the vertex buffer must be bound
 * first. The static Make* helpers append vertices to a VertexBuffer in the order a triangle strip
 * or fan needs. The fragment stage composites the texture over the vertex colour and scales the
 * result by the per-vertex alpha.
 */
using System;
using System.Runtime.InteropServices;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit.OpenGL
{
    public class BasicShader : ShaderProgram
    {
        public BasicShader() : base(SourceVertexShader, SourceFragmentShader)
        {
            attribPosition = GetAttribLocation("position");
            attribColor = GetAttribLocation("color");
            attribUv = GetAttribLocation("uv");
            attribAlpha = GetAttribLocation("alpha");

            uniformTransform = GetUniformLocation("transform");
            uniformTexture = GetUniformLocation("textureSampler");
        }

        /// <summary>
        /// Pack = 1 fixes the byte offsets below: position at 0, colour at 12, texture coordinates
        /// at 16 and alpha at 24. These offsets assume Vector3F holds three floats and VectorF two,
        /// so they must change together with the fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vertex
        {
            internal static int SizeOf = Marshal.SizeOf<Vertex>();
            internal static IntPtr OffsetPosition = IntPtr.Zero;
            internal static IntPtr OffsetColor = new IntPtr(3 * sizeof(float));
            internal static IntPtr OffsetTextureCoords = new IntPtr(4 * sizeof(float));
            internal static IntPtr OffsetAlpha = new IntPtr(6 * sizeof(float));

            public Vector3F Position;
            /// <summary>
            /// Read as four unsigned bytes normalised to 0..1, so the uint's bytes in memory order
            /// become r, g, b and a.
            /// </summary>
            public uint Color;
            public VectorF TextureCoords;
            public float Alpha;

            public Vertex(float x, float y, float u, float v, uint color, float alpha=1)
            {
                Position.X = x;
                Position.Y = y;
                Position.Z = 0;
                Color = color;
                TextureCoords.X = u;
                TextureCoords.Y = v;
                Alpha = alpha;
            }

            public Vertex(float x, float y, float z, float u, float v, uint color, float alpha)
            {
                Position.X = x;
                Position.Y = y;
                Position.Z = z;
                Color = color;
                TextureCoords.X = u;
                TextureCoords.Y = v;
                Alpha = alpha;
            }


            public Vertex(Vector3 position, Vector uv, uint color, float alpha = 1)
            {
                Position.X = (float)position.X;
                Position.Y = (float)position.Y;
                Position.Z = (float)position.Z;
                Color = color;
                TextureCoords.X = (float)uv.X;
                TextureCoords.Y = (float)uv.Y;
                Alpha = alpha;
            }

            public override string ToString()
            {
                return Position.ToString();
            }
        }

        /// <summary>
        /// glVertexAttribPointer records whatever buffer is bound to GL_ARRAY_BUFFER when it is
        /// called, so Bind the vertex buffer before this.
        /// </summary>
        public override void UseProgram()
        {
            Gl.EnableVertexAttribArray(attribColor);
            Gl.EnableVertexAttribArray(attribPosition);
            Gl.EnableVertexAttribArray(attribUv);
            Gl.EnableVertexAttribArray(attribAlpha);

            Gl.VertexAttribPointer(attribPosition, 3, VertexAttribType.Float, false, Vertex.SizeOf, Vertex.OffsetPosition);
            Gl.VertexAttribPointer(attribColor, 4, VertexAttribType.UnsignedByte, true, Vertex.SizeOf, Vertex.OffsetColor);
            Gl.VertexAttribPointer(attribUv, 2, VertexAttribType.Float, false, Vertex.SizeOf, Vertex.OffsetTextureCoords);
            Gl.VertexAttribPointer(attribAlpha, 1, VertexAttribType.Float, false, Vertex.SizeOf, Vertex.OffsetAlpha);
            
            base.UseProgram();
        }

        /// <summary>
        /// glUniform writes to the program currently in use, so set this after UseProgram. The
        /// getter returns the cached value.
        /// </summary>
        public Matrix4 Transform
        {
            get => _transform;
            set
            {
                _transform = value;
                Gl.UniformMatrix4f(uniformTransform, 1, false, value.ToFloat());
            }
        }

        /// <summary>
        /// The sampler takes a texture unit number, for example 0 for GL_TEXTURE0. The field starts
        /// at -1 until a unit is set.
        /// </summary>
        public int TextureUnit 
        { 
            get => _textureUnit;
            set
            {
                _textureUnit = value;
                Gl.Uniform1(uniformTexture, _textureUnit);
            }
        }


        /// <summary>
        /// tl, bl, tr, br is strip order: the triangles tl-bl-tr and bl-tr-br together cover the
        /// quad.
        /// </summary>
        public static void MakeStripQuad(VertexBuffer<Vertex> buf, Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Rectangle rectUV, uint color, float alpha=1)
        {
            var v = buf.Append(4);
            v[0] = new Vertex(tl, rectUV.TopLeft, color, alpha);
            v[1] = new Vertex(bl, rectUV.BottomLeft, color, alpha);
            v[2] = new Vertex(tr, rectUV.TopRight, color, alpha);
            v[3] = new Vertex(br, rectUV.BottomRight, color, alpha);
        }

        /// <summary>
        /// Goes round the rectangle from bottom-left through bottom-right and top-right to
        /// top-left, the perimeter order a triangle fan needs.
        /// </summary>
        public static void MakeFanQuad(VertexBuffer<Vertex> buf, Rectangle rectPosition, Rectangle rectUV, uint color, float alpha=1)
        {
            var v = buf.Append(4);
            v[0] = new Vertex((float)rectPosition.Left, (float)rectPosition.Bottom, (float)rectUV.Left, (float)rectUV.Bottom, color, alpha);
            v[1] = new Vertex((float)rectPosition.Right, (float)rectPosition.Bottom, (float)rectUV.Right, (float)rectUV.Bottom, color, alpha);
            v[2] = new Vertex((float)rectPosition.Right, (float)rectPosition.Top, (float)rectUV.Right, (float)rectUV.Top, color, alpha);
            v[3] = new Vertex((float)rectPosition.Left, (float)rectPosition.Top, (float)rectUV.Left, (float)rectUV.Top, color, alpha);
        }

        public static void MakeStripQuad(VertexBuffer<Vertex> buf, Rectangle rectPosition, Rectangle rectUV, uint color, float alpha=1)
        {
            var v = buf.Append(4);
            v[0] = new Vertex((float)rectPosition.Left, (float)rectPosition.Top, (float)rectUV.Left, (float)rectUV.Top, color, alpha);
            v[1] = new Vertex((float)rectPosition.Left, (float)rectPosition.Bottom, (float)rectUV.Left, (float)rectUV.Bottom, color, alpha);
            v[2] = new Vertex((float)rectPosition.Right, (float)rectPosition.Top, (float)rectUV.Right, (float)rectUV.Top, color, alpha);
            v[3] = new Vertex((float)rectPosition.Right, (float)rectPosition.Bottom, (float)rectUV.Right, (float)rectUV.Bottom, color, alpha);
        }

        /// <summary>
        /// Zig-zags between the two ends of the point list so that a convex polygon becomes a
        /// strip: for 5 points, i = 0..4 picks 0, 4, 1, 3, 2. Every vertex samples the top-left of
        /// rectUV.
        /// </summary>
        public static void MakeStripPoly(VertexBuffer<Vertex> buf, Polygon polygon, Rectangle rectUV, uint color, float alpha=1)
        {
            var v = buf.Append(polygon.Points.Length);
            for (int i=0; i<polygon.Points.Length; i++)
            {
                int ptIndex = i % 2 == 0 ? i / 2 : (polygon.Points.Length - i/2 - 1);
                v[i] = new Vertex((float)polygon.Points[ptIndex].X, (float)polygon.Points[ptIndex].Y, 
                                    (float)rectUV.Left, (float)rectUV.Top,
                                    color, alpha);
            }
        }


        /// <summary>
        /// polySrc is indexed like polyDest and needs at least as many points. Each source point
        /// maps linearly from rectSrc into rectUV: with rectSrc left 0 and width 100, and rectUV
        /// left 0.5 and width 0.25, x = 40 gives u = 0.5 + 40 × 0.25 / 100 = 0.6.
        /// </summary>
        public static void MakeStripPoly(VertexBuffer<Vertex> buf, Polygon polyDest, Polygon polySrc, Rectangle rectSrc, Rectangle rectUV, uint color, float alpha=1)
        {
            var v = buf.Append(polyDest.Points.Length);
            for (int i=0; i<polyDest.Points.Length; i++)
            {
                int ptIndex = i % 2 == 0 ? i / 2 : (polyDest.Points.Length - i/2 - 1);
                // The vertex colour is 0, so colorOut is all zero and the fragment shader outputs
                // only the texture times alpha.
                v[i] = new Vertex((float)polyDest.Points[ptIndex].X, (float)polyDest.Points[ptIndex].Y, 
                                    (float)(rectUV.Left + ((double)(polySrc.Points[ptIndex].X - rectSrc.Left) * rectUV.Width / rectSrc.Width)), 
                                    (float)(rectUV.Top + ((double)(polySrc.Points[ptIndex].Y - rectSrc.Top) * rectUV.Height / rectSrc.Height)), 
                                    0, alpha);
            }
        }

        /// <summary>
        /// Top vertices get colorA and bottom vertices get colorB, which GL interpolates down the
        /// quad.
        /// </summary>
        public static void MakeVerticalGradientQuad(VertexBuffer<Vertex> buf, Rectangle rectPosition, Rectangle rectUV, uint colorA, uint colorB, float alpha=1)
        {
            var v = buf.Append(4);
            v[0] = new Vertex((float)rectPosition.Left, (float)rectPosition.Top, (float)rectUV.Left, (float)rectUV.Top, colorA, alpha);
            v[1] = new Vertex((float)rectPosition.Left, (float)rectPosition.Bottom, (float)rectUV.Left, (float)rectUV.Bottom, colorB, alpha);
            v[2] = new Vertex((float)rectPosition.Right, (float)rectPosition.Top, (float)rectUV.Right, (float)rectUV.Top, colorA, alpha);
            v[3] = new Vertex((float)rectPosition.Right, (float)rectPosition.Bottom, (float)rectUV.Right, (float)rectUV.Bottom, colorB, alpha);
        }

        /// <summary>
        /// Left vertices get colorA and right vertices get colorB, which blends the colour from
        /// left to right.
        /// </summary>
        public static void MakeHorizontalGradientQuad(VertexBuffer<Vertex> buf, Rectangle rectPosition, Rectangle rectUV, uint colorA, uint colorB, float alpha=1)
        {
            var v = buf.Append(4);
            v[0] = new Vertex((float)rectPosition.Left, (float)rectPosition.Top, (float)rectUV.Left, (float)rectUV.Top, colorA, alpha);
            v[1] = new Vertex((float)rectPosition.Left, (float)rectPosition.Bottom, (float)rectUV.Left, (float)rectUV.Bottom, colorA, alpha);
            v[2] = new Vertex((float)rectPosition.Right, (float)rectPosition.Top, (float)rectUV.Right, (float)rectUV.Top, colorB, alpha);
            v[3] = new Vertex((float)rectPosition.Right, (float)rectPosition.Bottom, (float)rectUV.Right, (float)rectUV.Bottom, colorB, alpha);
        }

        /// <summary>
        /// tex.rgb is used as already premultiplied, while the vertex colour is multiplied by its
        /// own alpha, before both colour and alpha are scaled by alphaOut. A fully transparent
        /// texel over opaque red gives (1,0,0,1) times alpha, and an opaque texel hides the colour.
        /// </summary>
        const string SourceFragmentShader =
        @"
#version 120
uniform sampler2D textureSampler;

varying vec2 uvOut;
varying vec4 colorOut;
varying float alphaOut;

void main()
{
    vec4 tex = texture2D(textureSampler, uvOut);
    float Da = tex.a + colorOut.a * (1.0 - tex.a);
    gl_FragColor = vec4((tex.rgb + colorOut.rgb * colorOut.a * (1.0 - tex.a)) * alphaOut, Da * alphaOut);
}
";

        /// <summary>
        /// Transforms each position by the transform uniform and passes colour, uv and alpha
        /// through unchanged for interpolation.
        /// </summary>
        const string SourceVertexShader =
            @"
#version 120
uniform mat4 transform;

attribute vec3 position;
attribute vec2 uv;
attribute vec4 color;
attribute float alpha;

varying vec4 colorOut;
varying vec2 uvOut;
varying float alphaOut;

void main()
{
    gl_Position = transform * vec4(position,1.);
    colorOut = color;
    uvOut = uv;
    alphaOut = alpha;
}
";



        /// <summary>
        /// Attribute locations from GetAttribLocation, followed by the uniform locations that the
        /// Transform and TextureUnit setters pass to glUniform.
        /// </summary>
        uint attribPosition;
        uint attribColor;
        uint attribUv;
        uint attribAlpha;
        int uniformTransform;
        int uniformTexture;


        Matrix4 _transform;
        int _textureUnit = -1;
    }
}
