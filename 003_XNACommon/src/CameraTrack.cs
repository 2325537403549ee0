/*
 * Plays back and edits a camera path made of timed nodes, each with a position, a target and a
 * time, held in a CameraTrackData that is written to and read from XML in a storage container.
 * Init must run before Load, Update or Render: it stores the device, content manager and sprite
 * batch, fills the track with default nodes and places the camera on node 0. Each Update turns the
 * running track time into a fraction between the current node and the next, and UpdateCamera
 * blends position and target by it. Outside edit mode time advances and MoveToNextNode steps the
 * node pair; in edit mode the keyboard scrubs between nodes, nudges the current node and saves or
 * reloads, while Render draws a debug overlay and timeline.
 */
using System.Xml.Serialization;
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNACommon
{
	public class CameraTrack
	{
		/// <summary>
		/// Node count Init creates, and the count used for playback bounds and the timeline
		/// markers.
		/// </summary>
		const int V_MAX_CAMERA_NODES = 64;

		private CameraTrackData mTrackData;

		float mAspectRatio;
		ContentManager mContent;

		private bool mbInEditMode;

		/// <summary>
		/// Playback countdown in seconds; when it reaches zero Update calls MoveToNextNode, which
		/// reloads it with the gap to the following node.
		/// </summary>
		private float mrTimeUntilNextNode;
		/// <summary>
		/// Seconds since the start of the track, held between 0 and mrTotalTime.
		/// </summary>
		private float mrTrackTime;
		private int mnNextNode;
		private int mnNumNodes;
		/// <summary>
		/// Node the camera is leaving; Update sets mnNextNode to this plus one at the start of each
		/// call.
		/// </summary>
		private int mnCurrentNode;

		Vector3 mCameraPos;
		Vector3 mCameraTarget;

		SpriteFont mFont;
		SpriteBatch mSpriteBatch;

		/// <summary>
		/// Screen width and height in pixels, set by the caller; Render uses them to place the key
		/// help, the Saved banner and the timeline scale.
		/// </summary>
		public float mrGraphicsX;
		public float mrGraphicsY;

		/// <summary>
		/// Time of the last node, read in Init and not recomputed when LoadFromDisk replaces the
		/// nodes.
		/// </summary>
		public float mrTotalTime;
		/// <summary>
		/// Fraction between current and next node from the last Update, shown by Render.
		/// </summary>
		private float mrLerp;

		/// <summary>
		/// Set by NumPad9 or NumPad7 in edit mode and kept over many frames until the scrub reaches
		/// the neighbouring node's time.
		/// </summary>
		private bool mbMoveToNextNode;
		private bool mbMoveToPrevNode;
		/// <summary>
		/// Frames left to show the Saved banner; P sets it to 100 and each edit-mode Update lowers
		/// it by one.
		/// </summary>
		private int mnShowSaved;

		public string mCameraTrackFileName;

		private StorageDevice mDevice;

		public void SetEditMode(bool lbEditMode)
		{
			mbInEditMode = lbEditMode;
		}

		/// <summary>
		/// Returns playback to the pair node 0 and node 1; the countdown takes node 1's time, which
		/// is the gap between them when node 0 sits at time 0 as Init places it.
		/// </summary>
		public void Rewind()
		{
			mrTrackTime = 0;
			mnCurrentNode = 0;
			mnNextNode = 1;
			mrTimeUntilNextNode = mTrackData.maNodes[1].mTime;
		}

		public CameraTrack()
		{
			mTrackData = new CameraTrackData();
		}

		public Vector3 GetPos()
		{
			return mCameraPos;
		}

		public Vector3 GetTarget()
		{
			return mCameraTarget;
		}

		/// <summary>
		/// Calls AddNode with times 0, 10, 20 up to 630 seconds, each at (0,0,-200) aiming at the
		/// origin; Load may then replace these nodes from disk.
		/// </summary>
		public void Init(float aspectRatio, ContentManager Content, SpriteBatch lSpriteBatch, StorageDevice device)
		{
			mDevice = device;

			mAspectRatio = aspectRatio;
			mContent = Content;
			mSpriteBatch = lSpriteBatch;

			mnNumNodes = 2;

			Vector3 lPos = new Vector3(0f, 0f, -200f);
			Vector3 lTarg = new Vector3(0.0f, 0.0f, 0f);

			for (int a = 0; a < V_MAX_CAMERA_NODES; a++)
			{
				mTrackData.AddNode(lPos, lTarg, a * 10f);
			}

			mnNumNodes = V_MAX_CAMERA_NODES;

			mrTrackTime = 0f;
			mrTotalTime = mTrackData.maNodes[V_MAX_CAMERA_NODES - 1].mTime;

			mnCurrentNode = 0;
			mnNextNode = 1;

			mbMoveToNextNode = false;
			mbMoveToNextNode = false;

			mnShowSaved = 0;


			mrTimeUntilNextNode = mTrackData.maNodes[1].mTime;

			// Puts the camera exactly on node 0 so GetPos and GetTarget hold valid values before
			// the first Update.
			this.UpdateCamera(0f);
		}

		/// <summary>
		/// Linear blend: result = current + (next - current) * lrLerp, for position and target
		/// alike. Example: current Z -200, next Z -100 and lerp 0.25 give Z -175. With no next node
		/// the camera keeps its last values.
		/// </summary>
		private void UpdateCamera(float lrLerp)
		{
			if (mnNextNode == mnNumNodes)
			{
				return;
			}

			Vector3 lPosLerp = mTrackData.maNodes[mnNextNode].mPos - mTrackData.maNodes[mnCurrentNode].mPos;
			Vector3 lTargLerp = mTrackData.maNodes[mnNextNode].mTarget - mTrackData.maNodes[mnCurrentNode].mTarget;

			lPosLerp *= lrLerp;
			lTargLerp *= lrLerp;

			mCameraPos = mTrackData.maNodes[mnCurrentNode].mPos + lPosLerp;
			mCameraTarget = mTrackData.maNodes[mnCurrentNode].mTarget + lTargLerp;
		}

		/// <summary>
		/// Uses the content manager and device stored by Init; a saved track, if one exists,
		/// replaces the default nodes.
		/// </summary>
		public void Load()
		{
			mFont = mContent.Load<SpriteFont>("Courier New");

			LoadFromDisk();
		}

        /// <summary>
        /// Writes the whole node set as XML to mCameraTrackFileName inside the storage container;
        /// FileMode.Create replaces any earlier file.
        /// </summary>
        public void SaveToDisk()
        {
            using StorageContainer lContainer = mDevice.OpenContainer("X-Fighter");
			string filename = Path.Combine(lContainer.Path, mCameraTrackFileName);

			using FileStream stream = File.Open(filename, FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(CameraTrackData));

			serializer.Serialize(stream, mTrackData);
			stream.Close();
        }

        /// <summary>
        /// With no file the method returns and the current nodes stay in use. Only mTrackData is
        /// replaced; the node count and total time keep the values Init set.
        /// </summary>
        public void LoadFromDisk()
         {
             using StorageContainer lContainer = mDevice.OpenContainer("X-Fighter");
			string filename = Path.Combine(lContainer.Path, mCameraTrackFileName);

			if (!File.Exists(filename))
			{
				return;
			}

			using FileStream stream = File.Open(filename, FileMode.Open);
			XmlSerializer serializer = new XmlSerializer(typeof(CameraTrackData));
			
			mTrackData = (CameraTrackData) serializer.Deserialize(stream);
			stream.Close();
        }

		/// <summary>
		/// Edit mode draws time, lerp, camera position, current node, key help, the Saved banner
		/// and a timeline; otherwise only the time and lerp line is drawn.
		/// </summary>
		public void Render()
		{
			String Val;

			if (mbInEditMode)
			{
				mSpriteBatch.Begin();

				Val = "Current Time [" + mrTrackTime + "] - Lerp [" + mrLerp + "]";

				DrawString(Val, 0f, 0f, Color.LightGreen, 1f);

				DrawString("Camera Pos [" + mCameraPos.X + ":" + mCameraPos.Y + ":" + mCameraPos.Z + "]", 0f, 32f, Color.LightGreen, 1f);
				DrawString("Current Node [" + mnCurrentNode + "]", 0f, 64f, Color.LightGreen, 1f);

				DrawString("WASD    - Move Camera", mrGraphicsX - 300f, 0f, Color.LightGreen, 1f);
				DrawString("Cursors - Aim Camera", mrGraphicsX - 300f, 16f, Color.LightGreen, 1f);
				DrawString("P - Save Track", mrGraphicsX - 300f, 32f, Color.LightGreen, 1f);

				if (mnShowSaved > 0)
				{
					DrawString("Saved", 0f, mrGraphicsY / 4f, Color.Goldenrod, 4f);
				}

				// Pixels per second for the timeline: mrGraphicsX * 10 / mrTotalTime. With width
				// 1280 and a 630 s track that is about 20.3, so a node at 10 s lands near x 203
				// and only the first tenth of the track fits on screen.
				float lrConv = mrGraphicsX * 10f / mrTotalTime;

				int la;
				// 96 dashes 8 pixels apart form the timeline bar at y 500.
				for (la = 0; la < 96; la++)
				{
					DrawString("-", la * 8, 500, Color.DarkGray, 0.75f);
				}

				for (la = 0; la < mnNumNodes; la++)
				{
					DrawString("[" + la + "]", mTrackData.maNodes[la].mTime * lrConv, 500, Color.LightGoldenrodYellow, 1f);
				}

				DrawString(" |", mrTrackTime * lrConv, 492, Color.White, 2f);

				mSpriteBatch.End();

				return;
			}

			mSpriteBatch.Begin();

			Val = "Current Time [" + mrTrackTime + "] - Lerp [" + mrLerp + "]";

			DrawString(Val, 0f, 0f, Color.LightGreen, 1);
            mSpriteBatch.End();
		}

		/// <summary>
		/// Draws the text twice: in black offset 2 pixels down and right as a shadow, then in the
		/// chosen colour on top.
		/// </summary>
		void DrawString(String lString, float lrX, float lrY, Color lCol, float lrScale)
		{
			Vector2 OriginPos = new Vector2(0, 0);
			Vector2 StringPos = new Vector2(lrX, lrY);
			Vector2 Shadow = new Vector2(2, 2);

			mSpriteBatch.DrawString(mFont, lString, StringPos + Shadow, Color.Black, 0f, OriginPos, lrScale, SpriteEffects.None, 0.5f);
			mSpriteBatch.DrawString(mFont, lString, StringPos, lCol, 0f, OriginPos, lrScale, SpriteEffects.None, 0.5f);
		}

		/// <summary>
		/// Fraction for node 0 is track time over the next node's time, treating node 0 as starting
		/// at zero; otherwise (time - current node time) / (next time - current time). Example:
		/// nodes at 10 s and 20 s with time 12.5 give 0.25.
		/// </summary>
		public void Update(GameTime gameTime, Vector3 lCamPos, Vector3 lCamTarg)
		{
			mnNextNode = mnCurrentNode + 1;

			if (mnCurrentNode == 0)
			{
				mrLerp = mrTrackTime / mTrackData.maNodes[mnNextNode].mTime;
			}
			else
			{
				float lrDur = mTrackData.maNodes[mnNextNode].mTime - mTrackData.maNodes[mnCurrentNode].mTime;
				float lrSince = mrTrackTime - mTrackData.maNodes[mnCurrentNode].mTime;

				if (lrSince == 0f)
				{
					mrLerp = 0f;
				}
				else
				{
					mrLerp = lrSince / lrDur;
				}

				if (mrLerp < -0.1f)
				{
					int a = 0;
					int b = 1;
					b /= a;
				}

				if (mrLerp > 1.1f)
				{
					int a = 0;
					int b = 1;
					b /= a;
				}
			}

			this.UpdateCamera(mrLerp);

			// Countdown and track time both move by the frame's elapsed seconds; the camera was
			// blended with the time before this step.
			if (!mbInEditMode)
			{
				mrTimeUntilNextNode -= (float)gameTime.ElapsedGameTime.TotalSeconds;

				if (mrTimeUntilNextNode <= 0f)
				{
					MoveToNextNode();
				}

				mrTrackTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

				if (mrTrackTime >= mrTotalTime)
				{
					mrTrackTime = mrTotalTime;
				}
			}

			if (mbInEditMode)
			{
				KeyboardState ks;

				if (mnShowSaved > 0)
				{
					mnShowSaved--;

				}

				// Each scrub direction can only be armed while the other is idle, so NumPad7 and
				// NumPad9 never run together.
				if (!mbMoveToNextNode)
				{
					ks = Keyboard.GetState();
					if (ks.IsKeyDown(Keys.NumPad7))
					{
						mbMoveToPrevNode = true;
					}
				}

				if (!mbMoveToPrevNode)
				{
					ks = Keyboard.GetState();
					if (ks.IsKeyDown(Keys.NumPad9))
					{
						mbMoveToNextNode = true;
					}
				}

				// Scrubs back by 1/200 of the distance to the current node's time, at least 0.2 s
				// per frame; example: 100 s past the node moves 0.5 s. On arrival it snaps to that
				// time and steps the current node back one, stopping at 0.
				if (mbMoveToPrevNode)
				{
					if (mrTrackTime > mTrackData.maNodes[mnCurrentNode].mTime)
					{
						float lrMag = (mrTrackTime - mTrackData.maNodes[mnCurrentNode].mTime) / 200f;

						if (lrMag < 0.2f)
						{
							lrMag = 0.2f;
						}

						mrTrackTime -= lrMag;
					}
					else
					{
						mrTrackTime = mTrackData.maNodes[mnCurrentNode].mTime;

						if (mnCurrentNode > 0)
						{
							mnCurrentNode -= 1;

						}
						mbMoveToPrevNode = false;
					}
				}

				// Forward scrub uses the same step; on reaching the next node's time it snaps
				// there and advances, but not past the second-to-last node, so a next node always
				// exists.
				if (mbMoveToNextNode)
				{
					if (mrTrackTime < mTrackData.maNodes[mnNextNode].mTime)
					{
						float lrMag = (mTrackData.maNodes[mnNextNode].mTime - mrTrackTime) / 200f;

						if (lrMag < 0.2f)
						{
							lrMag = 0.2f;
						}

						mrTrackTime += lrMag;
					}
					else
					{
						mrTrackTime = mTrackData.maNodes[mnNextNode].mTime;

						if (mnCurrentNode < mnNumNodes - 2)
						{
							mnCurrentNode += 1;
						}

						mbMoveToNextNode = false;
					}
				}

				// Held keys nudge the current node one unit per frame: W/S along Z, A/D along X
				// with A positive, Q/E along Y.
				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.W))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.Z += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.S))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.Z -= 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.A))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.X += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.D))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.X -= 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.Q))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.Y += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.E))
				{
					mTrackData.maNodes[mnCurrentNode].mPos.Y -= 1f;
				}


				// Arrow keys and PageDown/PageUp move the current node's target the same way.
				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.Up))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.Z += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.Down))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.Z -= 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.Left))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.X += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.Right))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.X -= 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.PageDown))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.Y += 1f;
				}

				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.PageUp))
				{
					mTrackData.maNodes[mnCurrentNode].mTarget.Y -= 1f;
				}

				// Saves on every frame P is held and shows the banner for 100 frames.
				ks = Keyboard.GetState();
				if (ks.IsKeyDown(Keys.P))
				{
					mnShowSaved = 100;
					SaveToDisk();
				}

				if (Keyboard.GetState().IsKeyDown(Keys.L))
				{
					LoadFromDisk();
				}

				// Recomputed because scrubbing may have changed the current node; the track time
				// is then kept within 0 to mrTotalTime.
				mnNextNode = mnCurrentNode + 1;

				if (mrTrackTime <= 0)
				{
					mrTrackTime = 0f;
				}

				if (mrTrackTime >= mrTotalTime)
				{
					mrTrackTime = mrTotalTime;
				}
			}
		}

		/// <summary>
		/// Advances both indices by one unless the next node is already the last, reloads the
		/// countdown with the new pair's gap and snaps the camera to the new current node. Example:
		/// moving to nodes at 10 s and 20 s sets the countdown to 10.
		/// </summary>
		public void MoveToNextNode()
		{
			if (mnNextNode + 1 >= mnNumNodes)
			{
				return;
			}

			mnNextNode += 1;
			mnCurrentNode += 1;
			mrTimeUntilNextNode = mTrackData.maNodes[mnNextNode].mTime - mTrackData.maNodes[mnCurrentNode].mTime;
			this.UpdateCamera(0f);
		}



	}
}
