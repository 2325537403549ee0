/*
 * Keeps a fixed pool of point-sprite particles, advances them each frame and draws the live ones
 * as one point list. Init must run first: it allocates the pool and vertex buffer and marks every
 * slot inactive. AddParticle claims the first free slot and records its index, and the Set* calls
 * then tweak only that slot, so they must follow the AddParticle they are meant for. Update moves
 * particles through their delay, hidden start, fade, growth, bounce, friction, gravity and colour
 * drift, and retires them. Render copies the visible ones into the vertex array and draws them
 * with the "PointSprite" or "PointSpriteAdditive" technique.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace XNACommon.Particles
{
	public enum ParticleTypes
	{
		Explosion,
		Smoke,
		Bullet,
	   	Num
	}


	/// <summary>
	/// Per-slot state. Colour channels stay in 0..1, alpha runs from 0 to 255, and lifetime is an
	/// elapsed counter that is compared against lifeleft.
	/// </summary>
	public struct particle
	{
  		public bool active;

  		public Vector3 pos;
  		public Vector3 posdelta;

  		public float r;
  		public float g;
  		public float b;
  		public uint rendercolor;

  		public float size;
  		public float sizedelta;
  		public float maxsize;

  		public float alpha;
  		public float alphadelta;

        public float minY;

  		public float lifetime;
  		public int lifeleft;
  		public Vector3 colourDelta;

		public float mrDelay;		// seconds till activation.

		public float 	row;
		public float 	col;

		public float mrFriction;

		public Vector3 mGravity;
	}




	public class ParticleRenderer
	{


		// -- Basic. Use in game.
    	public void						Init( XNARenderProperties lRenderProperties, Texture2D lTexture, Effect lEffect )
        {
			mRenderProperties	= lRenderProperties;
			mbAdditive			= false;

			mTexture			= lTexture;
			mEffect				= lEffect;

		
			particlevertices = new particlevertex[MAX_PARTICLES];
			// Only the first MAX_PARTICLES slots are scanned by Add, Update and Render.
			particles = new particle[MAX_PARTICLES + 1];	// one spare, never updated or drawn: setters after a failed add go there

			try
			{
				vertexdecl = new VertexDeclaration( particlevertex.elements );
			}
			catch ( InvalidOperationException e )
			{
				XNALog.debug(e.Message);
				throw new Exception("Failed to create VertexDeclaration resource on the graphics device.");
			}

        	InitParticles();
		}

		protected void							InitParticles()
        {
			for (int lnParticle = 0; lnParticle < ParticleRenderer.MAX_PARTICLES; lnParticle++)
			{
				particles[lnParticle].active=false;
			}
		}
		
		


		public void						Close()
        {
		}








		/// <summary>
		/// Picks one cell of the 2x2 texture atlas, whose cells are half the texture wide and high
		/// (COLSIZE, ROWSIZE). Types 0 to 3 map to cells (0,0), (0,1), (1,0) and (1,1). Any other
		/// value leaves row and col as they were in that slot.
		/// </summary>
		void				ConfigRowCol(int Particle, int type)
		{
			switch (type)
			{
				case 0:
				{
					particles[Particle].row = 0F;
					particles[Particle].col = 0F;
					break;
				}

				case 1:
				{
					particles[Particle].row = 0F;
					particles[Particle].col = 1F;
					break;
				}

				case 2:
				{
					particles[Particle].row = 1F;
					particles[Particle].col = 0F;
					break;
				}

				case 3:
				{
					particles[Particle].row = 1F;
					particles[Particle].col = 1F;
					break;
				}
			}
		}


		public void			SetManagerAdditive()
		{
			mbAdditive = true;
		}

		
		public void			SetManagerNonAdditive()
		{
			mbAdditive = false;
		}
		
		
		
		/// <summary>
		/// Multiplies the velocity once per Update call, not per second, so 1 means no slowdown and
		/// 0.9 keeps 90% of the speed each frame.
		/// </summary>
		public void			SetFriction(float lrFriction)
		{
			particles[mnLastParticleMade].mrFriction = lrFriction;
		}		
		
		
		public void			SetGravity(float lrY)
		{
			particles[mnLastParticleMade].mGravity.Y = lrY;
		}
		
		
		public void			SetGravity(Vector3 lGravity)
		{
			particles[mnLastParticleMade].mGravity = lGravity;
		}
		
		
		
		
		
		
		public void			SetAlpha(float lrAlpha)
		{
			particles[mnLastParticleMade].alpha = lrAlpha;
		}
		
		
		/// <summary>
		/// Turns on the floor bounce. The default minY of 999999 means no floor.
		/// </summary>
		public void			SetBounceAt(float lrMinHeight)
		{
			particles[mnLastParticleMade].minY = lrMinHeight;
		}
		
		
		public void			SetMaxSize(float lrMaxSize)
		{
			particles[mnLastParticleMade].maxsize = lrMaxSize;
		}

		
		public void			SetColourDelta(Vector3 lDelta)
		{
			particles[mnLastParticleMade].colourDelta=lDelta;
		}


		public void			SetDelay(float lrDelay)
		{
			particles[mnLastParticleMade].mrDelay=lrDelay;
		}		


		/// <summary>
		/// Linear scan for the first inactive slot, so adding costs up to MAX_PARTICLES checks.
		/// lifestart and lifetime are scaled by 100 to match Update's 100-per-second clock. For
		/// example, lifestart -1 and lifetime 2 give a counter of -100 and a limit of 200: the
		/// particle is hidden and frozen for 1 second, then it lives until about 3 seconds after
		/// creation. Every optional field is reset here, because the slot still holds values from
		/// whatever used it before.
		/// </summary>
		public void			AddParticle(int type, 
                                        Vector3 pos,
                                        Vector3 speed,
                                        Vector3 lCol,
                                        
                                        float size, 
                                        float sizedelta, 
                                        int lifetime,
                                        int lifestart,
                                        float alphadelta)
		{
			int				lnParticle;
			
			for (lnParticle = 0; lnParticle < MAX_PARTICLES; lnParticle++) {
				if (particles[lnParticle].active == false) {
					particles[lnParticle].active = true;
					particles[lnParticle].pos = pos;
					particles[lnParticle].posdelta = speed;
					particles[lnParticle].size = size;
					particles[lnParticle].sizedelta = sizedelta;
                    
					particles[lnParticle].lifetime = lifestart * 100;
					particles[lnParticle].lifeleft = lifetime * 100;

					particles[lnParticle].r = lCol.X;
					particles[lnParticle].g = lCol.Y;
					particles[lnParticle].b = lCol.Z;

					particles[lnParticle].alpha = 255f;
					particles[lnParticle].alphadelta = alphadelta;

					particles[lnParticle].mrFriction = 1F;

					particles[lnParticle].mGravity = new Vector3(0F);

					particles[lnParticle].maxsize = 9999.9f;

					particles[lnParticle].colourDelta = new Vector3 (0F);

					particles[lnParticle].mrDelay = 0F;

					ConfigRowCol(lnParticle, type);



					mnLastParticleMade = lnParticle;
					
					particles[lnParticle].minY = 999999F;
					return;
				}
			}

			// When the pool is full, nothing is added and the index points at the spare slot.
			mnLastParticleMade = MAX_PARTICLES;
		}




		/// <summary>
		/// lrStep is the frame time. Every rate (alphadelta, sizedelta, speed, gravity,
		/// colourDelta) is per unit of lrStep, except friction.
		/// </summary>
		public void Update( float lrStep )
		{
  			int i;

			// Update the particles...
  			for (i = 0; i < MAX_PARTICLES; i++) {
      			// Delay is counted down before the active check, and while it runs the lifetime
      			// clock does not advance.
      			if (particles[i].mrDelay>0F) {
        			particles[i].mrDelay-=lrStep;
                    continue;
      			}
      			




      			if (particles[i].active) {
    				particles[i].lifetime += 100 * lrStep;
					// A negative counter means the particle has not started yet, so it does not
					// move, fade or grow.
					if ( particles[i].lifetime >= 0) {
						particles[i].alpha += particles[i].alphadelta*lrStep;
						// Alpha is capped at 255. Reaching zero or below retires the particle at
						// once.
						if (particles[i].alpha > 255f)
							particles[i].alpha = 255f;
						else if (particles[i].alpha <= 0f)
						{
							particles[i].active = false;
							continue;
						}

						// Growth stops only once size reaches maxsize, so it can overshoot by one
						// step.
						if (particles[i].size < particles[i].maxsize)
							particles[i].size += particles[i].sizedelta*lrStep;
						if (particles[i].size <= 0f)
							particles[i].active = false;
						else {
						// Check for floor bounce.
						if (particles[i].minY<999999F) {
							// This uses the position from before this step's movement. On contact
							// the particle is snapped to the floor and its vertical speed is
							// reversed and halved: -10 becomes 5.
							if (particles[i].pos.Y<particles[i].minY) {
								particles[i].pos.Y = particles[i].minY;
								particles[i].posdelta.Y = -particles[i].posdelta.Y;
								particles[i].posdelta.Y *= 0.5f;
							}
						}
							
							
       						// The order is friction, then gravity, then position, so the gravity
       						// added this step is not damped until the next call.
       						particles[i].posdelta *= particles[i].mrFriction;
       						
							particles[i].posdelta += particles[i].mGravity * lrStep;
							
            				particles[i].pos += particles[i].posdelta * lrStep;

            				particles[i].r += particles[i].colourDelta.X * lrStep;
            				particles[i].g += particles[i].colourDelta.Y * lrStep;
            				particles[i].b += particles[i].colourDelta.Z * lrStep;
            				if (particles[i].r < 0f)
            				    particles[i].r = 0f;
            				if (particles[i].g < 0f)
            				    particles[i].g = 0f;
            				if (particles[i].b < 0f)
            				    particles[i].b = 0f;
            				if (particles[i].r > 1f)
            				    particles[i].r = 1f;
            				if (particles[i].g > 1f)
            				    particles[i].g = 1f;
            				if (particles[i].b > 1f)
            				    particles[i].b = 1f;

                            // Expiry is checked only after a full update, so the particle still
                            // moves on its last step.
                            if (particles[i].lifetime > particles[i].lifeleft )
                                particles[i].active = false;
						}
					}
      			}
  			}
 		}



		// Render
		public void Render()
		{
			mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			mRenderProperties.mGraphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
			mRenderProperties.mGraphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
			mRenderProperties.mGraphics.GraphicsDevice.RenderState.PointSize = 64;

  	  		int lnParticle;
			int lnCountActiveParticles = 0;
 	  		// Compacts the visible particles to the front of the vertex array. The count can't
 	  		// exceed MAX_PARTICLES, which is the array's length.
 	  		for (lnParticle = 0; lnParticle < MAX_PARTICLES; lnParticle++) {
      			if (particles[lnParticle].active && particles[lnParticle].lifetime >= 0 
      				&& particles[lnParticle].mrDelay<=0F ) {
  				particlevertices[lnCountActiveParticles].x = particles[lnParticle].pos.X;
  				particlevertices[lnCountActiveParticles].y = particles[lnParticle].pos.Y;
  				particlevertices[lnCountActiveParticles].z = particles[lnParticle].pos.Z;

  				particlevertices[lnCountActiveParticles].size = particles[lnParticle].size;

  				particlevertices[lnCountActiveParticles].r = particles[lnParticle].r;
  				particlevertices[lnCountActiveParticles].g = particles[lnParticle].g;
  				particlevertices[lnCountActiveParticles].b = particles[lnParticle].b;

					// Converts the 0..255 alpha into the 0..1 range used for the vertex colour.
					particlevertices[lnCountActiveParticles].a = (particles[lnParticle].alpha)/255;

					particlevertices[lnCountActiveParticles].row = particles[lnParticle].row;
					particlevertices[lnCountActiveParticles].col = particles[lnParticle].col;


  				lnCountActiveParticles++;
      			}
  			}
  			mnActiveParticles = lnCountActiveParticles;

  			// With no visible particles, the effect and device are left untouched for the draw.
  			if (lnCountActiveParticles>0) {
      		// Draw the particles
      			mEffect.Parameters["FOV"].SetValue(mRenderProperties.mFov);
  				// The matrix is whatever XNARenderProperties last computed, so its Update* method
  				// should run before Render.
  				mEffect.Parameters["WorldViewProjection"].SetValue(mRenderProperties.WVPMatrix);
      			mEffect.Parameters["Texture"].SetValue(mTexture);
      			mEffect.Parameters["MinPointSpriteSize"].SetValue(1f);
  				mEffect.Parameters["MaxPointSpriteSize"].SetValue(1500f);
  				mEffect.Parameters["ColumnHeight"].SetValue(ROWSIZE);
  				mEffect.Parameters["RowWidth"].SetValue(COLSIZE);
  				

   				mRenderProperties.mGraphics.GraphicsDevice.VertexDeclaration = vertexdecl;
  				
  				if (mbAdditive)
	      			mEffect.CurrentTechnique = mEffect.Techniques["PointSpriteAdditive"];
	      		else
	      			mEffect.CurrentTechnique = mEffect.Techniques["PointSprite"];



	
	      		mEffect.Begin();
	      		foreach (EffectPass pass in mEffect.CurrentTechnique.Passes) {
	      			pass.Begin();
	      			mRenderProperties.mGraphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, particlevertices, 0, lnCountActiveParticles);
       				pass.End();
       			}
	   			mEffect.End();
  			}
 		}
		
		
		
		
		



		private XNARenderProperties		mRenderProperties;
		private Effect 					mEffect;
		private Texture2D 				mTexture;
				

    	private bool 					mbAdditive;
    	
    	
		private particle[] 				particles;
		private VertexDeclaration 		vertexdecl;
		private particlevertex[] 		particlevertices;

       	public int 						mnActiveParticles;
		
        private int 					mnLastParticleMade;



    	public const int 				MAX_PARTICLES = 2000;
    	public const float				COLSIZE		= 1F/2F;
    	public const float				ROWSIZE		= 1F/2F;
	}
	
}
