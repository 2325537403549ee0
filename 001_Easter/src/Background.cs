/*
 * Draws a scrolling, layered outdoor backdrop into an off-screen target each frame, then copies it
 * to the caller's target through a full-screen blur effect that also tints it. The constructor
 * builds all geometry once: flat six-vertex quads for clouds, mountains, hills and floor, plus
 * zigzag triangle strips of random-height blades for grass and trees. Render is the only entry
 * point; it scrolls the clouds, draws background, trees and grass in that order with depth testing
 * off, then composites. Because depth is disabled, draw order alone decides what covers what, so
 * reordering calls changes the picture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
namespace Easter
{
	/// <summary>
	/// Holds the prebuilt vertex arrays and the off-screen target; they are reused every frame and
	/// only the cloud texture coordinates change after construction.
	/// </summary>
	public class Background
	{
		private VertexPositionTexture[] BackVerts;
		private VertexPositionTexture[] Floor;
		private VertexPositionTexture[] DistantMountains;
		private VertexPositionTexture[] DistantHills;
		private VertexPositionTexture[] HorizonClouds;
		private VertexPositionTexture[] FarClouds;
		private int mnNumVerts, mnNumTreeVerts;
		private Game1 mGame;
		/// <summary>
		/// Overwritten on every Render with the texture of mRenderTarget, so the blank texture made
		/// in the constructor is only a placeholder until the first frame.
		/// </summary>
		private Texture2D mTexture;
		private RenderTarget2D mRenderTarget;
		/// <summary>
		/// Multiplies the blur effect's output colour; left at one it leaves the image untinted.
		/// </summary>
		public Vector4 mCol = Vector4.One;
		/// <summary>
		/// Counts Render calls; it drives the grass and tree wave time, advancing 1/60 per call.
		/// </summary>
		int mnUpdates = 0;
		private VertexPositionTexture[] GrassVerts;
		private VertexPositionTexture[] TreeVerts;
		private VertexDeclaration mDeclaration;
		public Background (Game1 lGame)
		{
			mGame = lGame;
			mTexture = new Texture2D (mGame.graphics.GraphicsDevice, mGame.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, mGame.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight);
			mRenderTarget = new RenderTarget2D (mGame.graphics.GraphicsDevice, mGame.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, mGame.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight, false, mGame.graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
			mnUpdates = 0;
			// Both counts must be even, since each loop step writes vertex i and i + 1.
			mnNumVerts = 4096;
			mnNumTreeVerts = 1024;
			GrassVerts = new VertexPositionTexture[mnNumVerts];
			TreeVerts = new VertexPositionTexture[mnNumTreeVerts];
			InitTreeVerts ();
			InitGrassVerts ();
			BackVerts = new VertexPositionTexture[6];
			SetupMountain ();
			SetupHill ();
			SetupCloud ();
			SetupFloor ();
		}
		/// <summary>
		/// Builds one long triangle strip that snakes left and right across the ground, each column
		/// a top vertex at random height and a bottom vertex at y = 0. fXAdvance is 2500 * 4 / 128
		/// = 78.125 and xOffs starts at 2500; since i steps by 2 and the sign flips when i is a
		/// multiple of 128, each row is 64 columns covering 5000 units, from 2500 to -2500 and
		/// back, giving 32 rows for 4096 vertices.
		/// </summary>
		void InitGrassVerts ()
		{
			Random rand = new Random ();
			GrassVerts = new VertexPositionTexture[mnNumVerts];
			int nSegments = 128;
			float fLength = 2500;
			float fXAdvance = fLength * 4 / nSegments;
			float xOffs = nSegments * (fXAdvance / 4f);
			float yOffs = -800;
			float fZ = yOffs;
			float temp = 0;
			for (int i = 0; i < mnNumVerts; i += 2)
			{
				// Random forward jitter of 0 to 7.5 units is added to the depth computed at the
				// end of the previous step.
				fZ += (float)rand.NextDouble () * 7.5f;
				float f = i;
				f /= (float)mnNumVerts;
				// U advances about 0.1025 per column and is wrapped back by one once it passes 1,
				// so the texture repeats along the strip.
				temp += 1.05f / (float)nSegments * 12.5f;
				if (temp > 1)
				{
					temp -= 1f;
				}
				// Upper bounds of Random.Next are exclusive, so heights are 38 to 179 and the
				// sideways jitter is -5 to 4.
				float yHeight = rand.Next (38, 180);
				float yHeight2 = 0;
				int Dist = rand.Next (-5, 5);
				GrassVerts[i] = new VertexPositionTexture (
					new Vector3 (xOffs + Dist, yHeight, fZ),
					new Vector2 (temp, 0f));
				GrassVerts[i + 1] = new VertexPositionTexture (
					new Vector3 (xOffs + Dist, yHeight2, fZ),
					new Vector2 (temp, 1f));
				if ((i % nSegments) == 0)
				{
					// Flipping at i = 0 makes the first row run from +2500 towards -2500.
					fXAdvance = -fXAdvance;
				}
				// Depth grows linearly with i: for the last pair, i = 4094, fZ is -800 + 0.9995 *
				// 2500 * 0.42, about 249.5, before the next step's jitter.
				fZ = yOffs + (f * fLength * 0.42f);
				xOffs += fXAdvance;
			}
			mDeclaration = new VertexDeclaration (VertexPositionTexture.VertexElements);
		}
		/// <summary>
		/// Same zigzag strip as the grass but shorter and further back: 1024 vertices make 8 rows
		/// of 64 columns, with U advancing about 0.0369 per column.
		/// </summary>
		void InitTreeVerts ()
		{
			Random rand = new Random ();
			TreeVerts = new VertexPositionTexture[mnNumTreeVerts];
			int nSegments = 128;
			float fLength = 2500;
			float fXAdvance = fLength * 4 / nSegments;
			float xOffs = nSegments * (fXAdvance / 4f);
			float yOffs = -1600f;
			float fZ = yOffs;
			float temp = 0;
			for (int i = 0; i < mnNumTreeVerts; i += 2)
			{
				fZ += (float)rand.NextDouble () * 7.5f;
				float f = i;
				// Dividing by the grass count of 4096 means f only reaches about 0.25, so for the
				// last pair, i = 1022, fZ is about -1600 + 0.2495 * 2500 * 1.4275, roughly -710.
				f /= (float)mnNumVerts;
				temp += 1.05f / (float)nSegments * 4.5f;
				if (temp > 1)
				{
					temp -= 1f;
				}
				float yHeight = rand.Next (250, 260);
				// Tops slope down along the strip: heights start at 250 to 259 and lose about 41
				// units by i = 1022.
				yHeight -= i / 25.0f;
				float yHeight2 = 0;
				int Dist = rand.Next (-5, 5);
				TreeVerts[i] = new VertexPositionTexture (
					new Vector3 (xOffs + Dist, yHeight, fZ),
					new Vector2 (temp, 0f));
				TreeVerts[i + 1] = new VertexPositionTexture (
					new Vector3 (xOffs + Dist, yHeight2, fZ),
					new Vector2 (temp, 1f));
				if ((i % nSegments) == 0)
				{
					fXAdvance = -fXAdvance;
				}
				fZ = yOffs + (f * fLength * 1.42750f);
				xOffs += fXAdvance;
			}
			mDeclaration = new VertexDeclaration (VertexPositionTexture.VertexElements);
		}
		/// <summary>
		/// Slides the two cloud layers in opposite directions by 0.0001 in U per Render call; the
		/// coordinates are never reset.
		/// </summary>
		void UpdateClouds ()
		{
			for (int i = 0; i < 6; i++)
			{
				HorizonClouds[i].TextureCoordinate.X += 0.0001f;
				FarClouds[i].TextureCoordinate.X -= 0.0001f;
			}
		}
		/// <summary>
		/// lRenderTarget is where the blurred result ends up; the scene itself is always drawn
		/// first into mRenderTarget.
		/// </summary>
		public void Render (Vector2 lCameraPos, RenderTarget2D lRenderTarget)
		{
			// Switch between the screen and the render target to composit the blur. 
			mnUpdates++;
			UpdateClouds ();
			mGame.GraphicsDevice.SetRenderTarget (0,mRenderTarget);
			mGame.GraphicsDevice.Clear (Color.DarkBlue);
			mGame.graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;
			RenderBackGround ();
			RenderTrees ();
			RenderGrass ();
			// The off-screen target must be unbound before its texture is read, so switching to
			// the caller's target comes before GetTexture.
			mGame.GraphicsDevice.SetRenderTarget(0, lRenderTarget);
			mTexture = mRenderTarget.GetTexture ();
			float fOffset = (float)Math.Sin (mnUpdates / 60f) * 0.002f;
			// The blur offset used is the constant 0.0032 scaled by (zoom - 0.5) * 2: zoom 1 gives
			// 0.0032, zoom 0.5 gives 0, and zooms below 0.5 make it negative.
			fOffset = 0.0032f;
			fOffset *= (mGame.mrGameZoomScale - 0.5f) * 2;
			
			mGame.mRenderObjects.mEffectFullscreenBlur.Parameters["xTime"].SetValue(fOffset);
			mGame.mRenderObjects.mEffectFullscreenBlur.Parameters["xCol"].SetValue (Vector4.One * mCol);
			// While the player is on fire the tint fades with two timers: mrEndGameTimer = 1 gives
			// fRed 0.5 (clamped to 0 from 2 on), and mrResultsTimer = 3 gives fGreen 0.5; fGreen
			// is not clamped and goes negative past 3.5.
			if (mGame.mPlayer.mbOnFire)
			{
				float fRed = 1.0f - mGame.mrEndGameTimer / 2.0f;
				if (fRed < 0)
				{
					fRed = 0;
				}
				float fGreen = 1;
				if (mGame.mrResultsTimer > 2.5f)
				{
					fGreen = 1f - (mGame.mrResultsTimer - 2.5f);
				}
				Vector4 yellow = new Vector4 (fGreen, fRed, fRed, 1f);
				mGame.mRenderObjects.mEffectFullscreenBlur.Parameters["xCol"].SetValue (yellow * mCol);
			}
			
			// With deferred sorting the sprite is only drawn at End, which falls inside the blur
			// pass, so the pass's shader applies to the full-screen copy.
			mGame.spriteBatch.Begin (SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
			mGame.mRenderObjects.mEffectFullscreenBlur.Begin ();
			mGame.mRenderObjects.mEffectFullscreenBlur.Techniques[0].Passes[0].Begin ();
			mGame.spriteBatch.Draw (mTexture, Vector2.Zero, Color.White);
			mGame.spriteBatch.End ();
			mGame.mRenderObjects.mEffectFullscreenBlur.Techniques[0].Passes[0].End ();
			mGame.mRenderObjects.mEffectFullscreenBlur.End ();
		}
		/// <summary>
		/// Draws five textured quads back to front with alpha blending and no depth test: far
		/// clouds at z -3600, horizon clouds at -2600, mountains at -2400, hills at -1600, then the
		/// floor, each later one painting over the earlier.
		/// </summary>
		void RenderBackGround ()
		{
			// These blend factors are not set again in RenderTrees or RenderGrass, which rely on
			// them still being in place.
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			Matrix world = Matrix.Identity;
			Effect effect = mGame.mRenderObjects.mEffectTexturedModel;
			effect.CurrentTechnique = effect.Techniques[0];
			effect.Parameters["xWorld"].SetValue (world);
			effect.Parameters["xColor"].SetValue (new Vector4 (1f, 1f, 1f, 1f));
			effect.Parameters["xView"].SetValue (mGame.mRenderProperties.mView);
			effect.Parameters["xProjection"].SetValue (mGame.mRenderProperties.mProjection);
			effect.Begin ();
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mHighCloud);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleList, FarClouds, 0, 2);
				pass.End ();
			}
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mHorizonSky);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleList, HorizonClouds, 0, 2);
				pass.End ();
			}
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mFarHills);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleList, DistantMountains, 0, 2);
				pass.End ();
			}
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mMediumHills);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleList, DistantHills, 0, 2);
				pass.End ();
			}
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mGrassFloor);
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleList, Floor, 0, 2);
				pass.End ();
			}
			effect.End ();
		}
		/// <summary>
		/// Each quad is two triangles, vertices 0-1-2 and 3-4-5; U runs from -1 at the left edge to
		/// 1 at the right, and V from 0 at the top edge to 1 at the bottom.
		/// </summary>
		void SetupMountain ()
		{
			DistantMountains = new VertexPositionTexture[6];
			float height = 550;
			float width = 3048;
			float zOffs = -2400;
			DistantMountains[0] = new VertexPositionTexture (new Vector3 (-width, height, zOffs), new Vector2 (-1f, 0f));
			// The mountain quad extends down to y = -500, below the floor plane at y = 0.
			DistantMountains[1] = new VertexPositionTexture (new Vector3 (-width, -500, zOffs), new Vector2 (-1f, 1f));
			DistantMountains[2] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
			DistantMountains[3] = new VertexPositionTexture (new Vector3 (-width, -500, zOffs), new Vector2 (-1f, 1f));
			DistantMountains[4] = new VertexPositionTexture (new Vector3 (width, -500, zOffs), new Vector2 (1f, 1f));
			DistantMountains[5] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
		}
		/// <summary>
		/// A horizontal quad at y = 0 from z = -1600 to z = 336 (1600 * 0.21), 4096 units wide.
		/// </summary>
		void SetupFloor ()
		{
			Floor = new VertexPositionTexture[6];
			float depth = 1600;
			float width = 2048;
			float height = 0;
			Floor[0] = new VertexPositionTexture (new Vector3 (-width, height, depth*.21f), new Vector2 (-1f, 0f));
			Floor[1] = new VertexPositionTexture (new Vector3 (-width, height, -depth), new Vector2 (-1f, 1f));
			Floor[2] = new VertexPositionTexture (new Vector3 (width, height, depth*.21f), new Vector2 (1f, 0f));
			Floor[3] = new VertexPositionTexture (new Vector3 (-width, height, -depth), new Vector2 (-1f, 1f));
			Floor[4] = new VertexPositionTexture (new Vector3 (width, height, -depth), new Vector2 (1f, 1f));
			Floor[5] = new VertexPositionTexture (new Vector3 (width, height, depth*.21f), new Vector2 (1f, 0f));
		}
		void SetupCloud ()
		{
			HorizonClouds = new VertexPositionTexture[6];
			float height = 950;
			float width = 4096;
			float zOffs = -2600;
			HorizonClouds[0] = new VertexPositionTexture (new Vector3 (-width, height, zOffs), new Vector2 (-1f, 0f));
			HorizonClouds[1] = new VertexPositionTexture (new Vector3 (-width, -500, zOffs), new Vector2 (-1f, 1f));
			HorizonClouds[2] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
			HorizonClouds[3] = new VertexPositionTexture (new Vector3 (-width, -500, zOffs), new Vector2 (-1f, 1f));
			HorizonClouds[4] = new VertexPositionTexture (new Vector3 (width, -500, zOffs), new Vector2 (1f, 1f));
			HorizonClouds[5] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
			FarClouds = new VertexPositionTexture[6];
			height = 1250;
			width = 4096;
			zOffs = -3600;
			FarClouds[0] = new VertexPositionTexture (new Vector3 (-width, height, zOffs), new Vector2 (-1f, 0f));
			// The far cloud band sits between y = 500 and 1250, above the horizon band, which
			// spans -500 to 950.
			FarClouds[1] = new VertexPositionTexture (new Vector3 (-width, 500, zOffs), new Vector2 (-1f, 1f));
			FarClouds[2] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
			FarClouds[3] = new VertexPositionTexture (new Vector3 (-width, 500, zOffs), new Vector2 (-1f, 1f));
			FarClouds[4] = new VertexPositionTexture (new Vector3 (width, 500, zOffs), new Vector2 (1f, 1f));
			FarClouds[5] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
		}
		void SetupHill ()
		{
			DistantHills = new VertexPositionTexture[6];
			float height = 550;
			float width = 3048;
			float zOffs = -1600;
			DistantHills[0] = new VertexPositionTexture (new Vector3 (-width, height, zOffs), new Vector2 (-1f, 0f));
			DistantHills[1] = new VertexPositionTexture (new Vector3 (-width, 0, zOffs), new Vector2 (-1f, 1f));
			DistantHills[2] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
			DistantHills[3] = new VertexPositionTexture (new Vector3 (-width, 0, zOffs), new Vector2 (-1f, 1f));
			DistantHills[4] = new VertexPositionTexture (new Vector3 (width, 0, zOffs), new Vector2 (1f, 1f));
			DistantHills[5] = new VertexPositionTexture (new Vector3 (width, height, zOffs), new Vector2 (1f, 0f));
		}
		/// <summary>
		/// Draws the grass strip last so it covers the trees and background; with 4096 vertices a
		/// triangle strip holds 4094 triangles.
		/// </summary>
		void RenderGrass ()
		{
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			Matrix world = Matrix.Identity;
			Effect effect = mGame.mRenderObjects.mWavingGrassEffect;
			effect.Parameters["xColor"].SetValue (new Vector4 (0.99255f, 1f, 0.9255f, 1f));
			effect.Parameters["View"].SetValue (mGame.mRenderProperties.mView);
			effect.Parameters["Projection"].SetValue (mGame.mRenderProperties.mProjection);
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mGrassTex);
			effect.Parameters["World"].SetValue (world);
			effect.Parameters["xTime"].SetValue (mnUpdates / 60.0f);
			// Full wave strength here versus 0.1 for the trees, so the shared effect moves grass
			// far more than tree tops.
			effect.Parameters["xWaveScale"].SetValue (1.0f);
			effect.Begin ();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleStrip, GrassVerts, 0, mnNumVerts - 2);
				pass.End ();
			}
			effect.End ();
		}
		/// <summary>
		/// Shares the waving effect with the grass, so every parameter is set again here before
		/// drawing; trees are drawn before grass so grass overlaps them.
		/// </summary>
		void RenderTrees ()
		{
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			mGame.mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			Matrix world = Matrix.Identity;
			Effect effect = mGame.mRenderObjects.mWavingGrassEffect;
			effect.Parameters["xColor"].SetValue (new Vector4 (0.8255f, 1f, 0.8255f, 1f));
			effect.Parameters["View"].SetValue (mGame.mRenderProperties.mView);
			effect.Parameters["Projection"].SetValue (mGame.mRenderProperties.mProjection);
			effect.Parameters["xTexture"].SetValue (mGame.mRenderObjects.mTrees);
			effect.Parameters["World"].SetValue (world);
			effect.Parameters["xTime"].SetValue (mnUpdates / 60.0f);
			effect.Parameters["xWaveScale"].SetValue (0.1f);
			effect.Begin ();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin ();
				mGame.GraphicsDevice.VertexDeclaration = mDeclaration;
				mGame.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture> (PrimitiveType.TriangleStrip, TreeVerts, 0, mnNumTreeVerts - 2);
				pass.End ();
			}
			effect.End ();
		}
	}
}
