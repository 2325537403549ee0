/*
 * Holds shared render settings and a camera that eases toward a target, and builds the view,
 * projection and combined WVPMatrix from them. Callers set target position and look-at with
 * SetCameraPos and SetCameraTarget. Each UpdateViewAndProjection call then moves the current
 * camera part of the way there and rebuilds the matrices, while the WithoutLerp variant jumps
 * straight to the target. Store and Restore snapshot both camera pairs. It also has helpers to
 * measure and recentre model vertex data and to convert between angles and 2D vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;



namespace XNACommon
{
    public class XNARenderProperties
    {
        #region Defined Fields
        public float			        mAspectRatio;
        public ContentManager	        mContent;
        
        public Vector3				    mUpVector;

        public Matrix				    mProjection;
		public Matrix				    mView;
		public Matrix				    WVPMatrix;

		public Matrix				    mReflectionProjection;
		public Matrix				    mReflectionView;
		
		public Vector3				    mTargCameraPos;
		public Vector3				    mTargCameraTarget;
		public Vector3				    mCurrCameraPos;
		public Vector3                  mCurrCameraTarget;

        /// <summary>
        /// Snapshot written by StoreCameraState and read back by RestoreCameraState.
        /// </summary>
        private Vector3                 mTargCameraPosStore;
        private Vector3                 mTargCameraTargetStore;
        private Vector3                 mCurrCameraPosStore;
        private Vector3                 mCurrCameraTargetStore;

        /// <summary>
        /// Vertical field of view in degrees, converted to radians only when the projection is
        /// built.
        /// </summary>
        public float                    mFov;

        public Vector3			        mCameraRight;

        /// <summary>
        /// Divisor for camera easing. A larger value means slower tracking, and 1 snaps to the
        /// target.
        /// </summary>
        public float			        mrTrackRate;
        
        public GraphicsDeviceManager	mGraphics;

        public float                    mNearClip;
        public float                    mFarClip;
        #endregion
        #region Constructors

        public XNARenderProperties( float lAspectRatio, ContentManager lContent, GraphicsDeviceManager lGraphicsDeviceManager )	{
			mUpVector = Vector3.Up;
			
			mAspectRatio		= lAspectRatio;
			mContent			= lContent;
			mGraphics			= lGraphicsDeviceManager;
			
			mTargCameraPos.X=0.0F;
			mTargCameraPos.Y=0.0F;
			mTargCameraPos.Z=0.0F;

			mrTrackRate = 25.0F;

			mFov = 45.0F;
			
			mCurrCameraPos = new Vector3(0.0F,0.0F,0.0F);
			mCurrCameraTarget = new Vector3(0.0F,0.0F,0.0F);
			
			mNearClip = 1.0f;
            mFarClip = 40000.0f;
		}
        #endregion

		public void				SetCameraTarget(Vector3 lTarg)	{
			mTargCameraTarget = lTarg;
		}


		public void 			SetCameraPos(Vector3 lPos)	{
			mTargCameraPos=lPos;
		}


		public void				FreezeCamera()
		{
			mTargCameraPos=mCurrCameraPos;
			mTargCameraTarget=mCurrCameraTarget;
		}
		
        public void            StoreCameraState()
        { 
            mTargCameraPosStore = mTargCameraPos;
            mTargCameraTargetStore = mTargCameraTarget;
            mCurrCameraPosStore = mCurrCameraPos;
            mCurrCameraTargetStore = mCurrCameraTarget;
        }
        
        /// <summary>
        /// Rebuilds the matrices at once, with no easing, so the restored camera takes effect on
        /// the next draw.
        /// </summary>
        public void            RestoreCameraState()
        {
            mTargCameraPos = mTargCameraPosStore;
            mTargCameraTarget = mTargCameraTargetStore;
            mCurrCameraPos = mCurrCameraPosStore;
            mCurrCameraTarget = mCurrCameraTargetStore;
            
            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFov), mAspectRatio, mNearClip, mFarClip);
            mView = Matrix.CreateLookAt( mCurrCameraPos, mCurrCameraTarget, mUpVector );
				
			WVPMatrix			=	Matrix.Identity * mView * mProjection;
        }
        
		/// <summary>
		/// Each call closes 1/mrTrackRate of the remaining gap. The step is per call, not scaled by
		/// time. With rate 25, current 0 and target 100, the camera moves to 4 and then to 7.84.
		/// The field of view is clamped to 179 degrees only here.
		/// </summary>
		public void					UpdateViewAndProjection()
		{
            if (mGraphics == null)
                throw new Exception("Set mGraphics in your RenderProperties!");

			if ( mFov > 179 )
				mFov = 179;

			
			Vector3 displac;

			
		    float rate = mrTrackRate;


			displac = (mCurrCameraPos - mTargCameraPos)/rate;
			mCurrCameraPos -= displac;
			
			
			displac = (mCurrCameraTarget - mTargCameraTarget)/rate;
			mCurrCameraTarget -= displac;
			
			
			// This is neither normalised nor sign-checked, so its length grows with the distance
			// between camera and target.
			mCameraRight = Vector3.Cross(mCurrCameraTarget - mCurrCameraPos, mUpVector);



            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFov), mAspectRatio, mNearClip, mFarClip);
            mView = Matrix.CreateLookAt( mCurrCameraPos, mCurrCameraTarget, mUpVector );
				
			WVPMatrix			=	Matrix.Identity * mView * mProjection;
		}


		public void					UpdateViewAndProjectionWithoutLerp()
		{
			mCurrCameraPos=mTargCameraPos;
			mCurrCameraTarget=mTargCameraTarget;
			
            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFov), mAspectRatio, mNearClip, mFarClip);
            mView = Matrix.CreateLookAt( mCurrCameraPos, mCurrCameraTarget, mUpVector );
            WVPMatrix	=	Matrix.Identity * mView * mProjection;
		}
		
		
		/// <summary>
		/// Post-multiplies the existing view, so repeated calls build on one another until an
		/// Update* method rebuilds mView.
		/// </summary>
		public void					UpdateViewAndProjectionWithRotation(Matrix lRotation)
		{
  			mView *= lRotation;			
			WVPMatrix	=	Matrix.Identity * mView * mProjection;
		}
		
		
		
		
		
		/// <summary>
		/// Shifts every vertex by the centre of the model's bounding box, (Max+Min)/2, so the box
		/// ends up centred on the origin. The change is written back into each mesh's vertex
		/// buffer, so it persists for every later user of the model.
		/// </summary>
		public void CentreModel(Model lModel)
		{
            BoundingBox bbox = GetBoundingBox(lModel);
            Vector3 axis = bbox.Max + bbox.Min;
  		
  			// foreach mesh tex
            for (int i = 0; i < lModel.Meshes.Count; i++)
            {
                ModelMesh mesh = lModel.Meshes[i];

                // Reads the whole buffer as VertexPositionNormalTexture, so the vertex count is
                // the buffer size divided by that stride.
                VertexPositionNormalTexture[] verts = new VertexPositionNormalTexture[mesh.VertexBuffer.SizeInBytes / VertexPositionNormalTexture.SizeInBytes];

                mesh.VertexBuffer.GetData<VertexPositionNormalTexture>(verts);

                for (int j = 0; j < verts.Length; j++)
                {
                    verts[j].Position -= axis / 2;
                }

                mesh.VertexBuffer.SetData<VertexPositionNormalTexture>(verts);
            }

            bbox = GetBoundingBox(lModel);
            axis = bbox.Max + bbox.Min;
		}
		 
		 
  		/// <summary>
  		/// Merges one box per mesh. A model with no meshes returns a default, all-zero box.
  		/// </summary>
  		public BoundingBox GetBoundingBox(Model model)
  		{
  			BoundingBox bounds = new BoundingBox();

            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];

                VertexPositionNormalTexture[] verts = new VertexPositionNormalTexture[mesh.VertexBuffer.SizeInBytes / VertexPositionNormalTexture.SizeInBytes];
                mesh.VertexBuffer.GetData<VertexPositionNormalTexture>(verts);
                Vector3[] points = new Vector3[verts.Length];
                for (int j = 0; j < points.Length; j++)
                {
                    points[j] = verts[j].Position;
                }

                BoundingBox meshBounds = BoundingBox.CreateFromPoints(points);

                if (i == 0)
                    bounds = meshBounds;
                else
                    bounds = BoundingBox.CreateMerged(bounds, meshBounds);
            }

  			return bounds;
  		}



		/// <summary>
		/// Returns radians in the range (-pi/2, 3pi/2). For example, (-1,0) gives atan(0) + pi =
		/// pi. When X is 0, a positive Y gives pi/2, and any other Y, including zero, gives 3pi/2.
		/// </summary>
		public float VectorToAngle(Vector2 lVector)
		{
			float lrAngle = 0f;
			
    		if (lVector.X != 0f) {
      			lrAngle = (float)System.Math.Atan(lVector.Y / lVector.X);
      			if (lVector.X < 0f)
	  				lrAngle += (float) System.Math.PI;
    		} else {
      			if (lVector.Y > 0f)
	  				lrAngle = (float)System.Math.PI / 2f;
      			else
	  				lrAngle = (float)System.Math.PI + (float)System.Math.PI/2.0f;
    		}			
    		return lrAngle;
		}		 
		 
		 
		/// <summary>
		/// Angle 0 maps to (0,1) and pi/2 maps to (-1,0). It uses a different zero direction from
		/// VectorToAngle, so the two do not undo each other.
		/// </summary>
		public Vector2	    AngleToVector(float lrAngle)
		{
			return new Vector2(
				-(float)System.Math.Sin(lrAngle), 
				(float)System.Math.Cos(lrAngle));
		}
	}
}
