/*
 * Describes a 40-byte particle vertex with position, point size, RGBA colour and a row/column
 * pair.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace XNACommon.Particles
{
	public struct particlevertex
	{
		const int lnFloatSize = 4;
		
		public float x;
		public float y;
		public float z;

		public float size;

		public float r;
		public float g;
		public float b;
		public float a;

		public float row;
		public float col;
		
	
		/// <summary>
		/// Ten floats of four bytes each give 40 bytes, which matches the ten float fields.
		/// </summary>
		public static int elementsize = 10*lnFloatSize;

		public static int SizeInBytes
		{
			get { return elementsize; }
		}

   		/// <summary>
   		/// The offsets follow the field order: position 0, size 12, colour 16, and row/col at 32 as
   		/// a second position channel.
   		/// </summary>
   		public static VertexElement[] elements =
   		{
    		new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position,  0),
    		new VertexElement( 12, VertexElementFormat.Single,  VertexElementUsage.PointSize, 0),
            new VertexElement( 16, VertexElementFormat.Vector4, VertexElementUsage.Color,     0),
         	new VertexElement( 32, VertexElementFormat.Vector2, VertexElementUsage.Position,  1),
		};

	}
}
