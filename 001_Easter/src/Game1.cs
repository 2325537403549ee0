/*
 * Runs an XNA game through four states: Loading, Title, Choose and Level. Loading polls content
 * loading and map parsing each frame until both report done, then fills the tile lookup tables and
 * opens the title menu. Starting or loading a game goes to Choose, where Progression picks a
 * level; EnterLevel then builds the player, enemies and physics parts from map layer 1.
 * UpdateLevel recounts eggs every frame, ends play when none remain or the player is on fire, and
 * after a 2 second end timer and 4 seconds of results reports to Progression and returns to
 * Choose. Parts live in maParts and are reused by GetFreePart, so DisposeLevel runs before every
 * rebuild.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using XNACommon;
#endregion

namespace Easter
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public delegate void VoidCallback();
        public delegate void SetIntegerValue(int lnValue);
        /// <summary>
        /// Loading lasts until textures and maps are ready; Title shows the title menu; Choose runs
        /// Progression's level picker; Level is play.
        /// </summary>
        public enum eGameState { Loading, Title, Choose, Level };

        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public RenderObjects mRenderObjects;
        public PhysicsSimulator mPhysics;
        public CollisionHandler mCollisionHandler;
        public PG2DParticleSystem mParticleSystem;
        public XNARenderProperties mRenderProperties;
        public Random mRand = new Random();
        public Player mPlayer;
        public HighScores mHighScores;
        public StorageDevice mStorageDevice;
        public PlayerIndex mActivePlayerIndex = PlayerIndex.One;
        public string mPlayerName = "Player";
        public bool mbGamerServicesActive = true;
        public bool mbCreditsLevel;
        /// <summary>
        /// Raised outside this class and handed to the player at the start of the next UpdateLevel,
        /// then cleared.
        /// </summary>
        public bool mbPlayerHitEnemy;
        /// <summary>
        /// Seconds of results shown after the end timer; any value above zero makes RenderLevel
        /// draw the results text.
        /// </summary>
        public float mrResultsTimer;
        /// <summary>
        /// Counts up to 2 seconds once a level ends; while it is nonzero the pause menu cannot be
        /// toggled.
        /// </summary>
        public float mrEndGameTimer;
        /// <summary>
        /// Divides the camera's centring offset and scales parts and particles when drawn.
        /// </summary>
        public float mrGameZoomScale = 1.0f;
        public List<string> mHints;
        public XNAMappyLoader mMappyLoader;
        public Texture2D mLevelTex;

        public eGameState meState;
        public Progression mProgression;
        public Menu mTitleMenu;
        public Menu mPauseMenu;
        public List<BasicPart> maParts = new List<BasicPart>();
        public List<Enemy> maEnemies = new List<Enemy>();
        public RockManager mRockManager;
        public Vector2 mCamera;
        /// <summary>
        /// Seconds counted while eggs remain and the player is not on fire; zero also marks a level
        /// that has not started yet.
        /// </summary>
        public float mrLevelTime;
        public int mnEggsTotal;
        public int mnEggsLeft;
        public int mnScore;
        Background mBackground;
        XNAMappyRenderer mMappyRenderer = new XNAMappyRenderer();
        /// <summary>
        /// Both tables are indexed by layer 1 tile value and filled by SetTiles once loading
        /// finishes.
        /// </summary>
        Texture2D[] maTileTex = new Texture2D[256];
        BasicPart.eBasicType[] maTileType = new BasicPart.eBasicType[256];
        /// <summary>
        /// Latches true so ParseMaps is not called again after it succeeds.
        /// </summary>
        bool mbMapsParsed;
        /// <summary>
        /// Previous frame's input, used to catch presses on the frame a button goes down.
        /// </summary>
        KeyboardState mLastKeys;
        GamePadState mLastPad;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = XGraphics.mnScreenWidth;
            graphics.PreferredBackBufferHeight = XGraphics.mnScreenHeight;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            mRenderObjects = new RenderObjects(this);
            mRenderObjects.PreLoad();
            // Tile sheet for map layer 0, handed to the map renderer in EnterLevel.
            mLevelTex = Content.Load<Texture2D>("LevelParts//LevelTiles");
            mProgression = new Progression(this);
            // One hint per line of Hints.txt in the title's Content folder; File.ReadAllLines
            // throws if the file is missing.
            mHints = new List<string>(File.ReadAllLines(Path.Combine(StorageContainer.TitleLocation, "Content", "Hints.txt")));
            // Calling End straight after Begin blocks until the storage device selection
            // completes.
            mStorageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(mActivePlayerIndex, null, null));
            mHighScores = new HighScores(this, "Easter", 2);
            mHighScores.mDevice = mStorageDevice;
            mHighScores.mbSafeToAccessDisk = true;
            mHighScores.requestLoad();
            mParticleSystem = new PG2DParticleSystem();
            mParticleSystem.Init(1280f / 720f, Content, spriteBatch, 2048);
            mRenderProperties = new XNARenderProperties(1280f / 720f, Content, graphics);
            mPhysics = new PhysicsSimulator();
            // Positive Y points down the screen, so gravity pulls parts downward at 600 units per
            // second squared.
            mPhysics.Gravity = new Vector2(0, 600);
            mCollisionHandler = new CollisionHandler();
            mRockManager = new RockManager(this);
            mBackground = new Background(this);

            mTitleMenu = new Menu(this, "", false);
            mTitleMenu.mYOffset = 120;
            mTitleMenu.addStartGameCallbackButton("Start New Game");
            mTitleMenu.addLoadGameCallbackButton("Load Game");
            mTitleMenu.addQuitGameCallbackButton("Quit");
            mTitleMenu.LoadContent();
            mPauseMenu = new Menu(this, "Paused", false);
            mPauseMenu.mbAllowedToCloseSelf = true;
            mPauseMenu.addResetLevelCallBackButton("Restart Level");
            mPauseMenu.addQuitLevelCallBackButton("Quit Level");
            mPauseMenu.addReturnToTitleScreen("Return to Title");
            mPauseMenu.LoadContent();
            // Title music starts while the game is still in Loading, which draws the same title
            // screen.
            PlaySong(mRenderObjects.mTitleMusic);
        }

        // Layer 1 of a map, by file value v (LevelData.CountEggs counts t = v - 1):
        //   0        empty                         1        player start
        //   2        egg target (jar)              3-38     brick walls, bevels, corners, ramps, slopes
        //   40-45    ice walls and ramps           50-53    NoBunny, NoEnemy, NoObject, NoEgg filters
        //   93-98    fire (hot coals)              112      rock: RockManager only, no part
        //   113-121  physics objects               123-125  left conveyor, 126-128 right conveyor
        //   129-144  eggs                          146-154  physics objects (boxes, plank)
        //   161-163  PusherTurtle, SpikerTurtle, Bouncer         any other  brick wall
        // Parts sit on the bottom of their cell. Layer 0 is drawn from mLevelTex behind the parts; RockManager
        // takes layer 1's 112-128 as rocks, which fall until layer 0 holds a tile under them.
        void SetTiles()
        {
            // The first call makes every value a brick wall, and later calls overwrite their
            // ranges, so the order of these calls matters.
            RenderObjects lR = mRenderObjects;
            SetTiles(0, 255, BasicPart.eBasicType.Wall, lR.mWall1);
            SetTiles(2, 2, BasicPart.eBasicType.EggTarget, lR.mEggJar);
            SetTiles(3, 38, BasicPart.eBasicType.Wall, lR.mWall1, lR.mWall2, lR.mWall3, lR.mWall4, lR.mWall5, lR.mWall6, lR.mWall8, lR.mWall9,
                lR.mWall10, lR.mWall11, lR.mWall12, lR.mWallLeftBevel, lR.mWallRightBevel, lR.mWallDoubleBevel, lR.mWallCornerL, lR.mWallCornerR,
                lR.mLeftRamp, lR.mRightRamp, lR.mSlope1, lR.mSlope2, lR.mSlope3, lR.mSlope4, lR.mSlope5, lR.mSlope6, lR.mSlope7, lR.mSlope8,
                lR.mSlopeFull, lR.mSlope45_R, lR.mSlope45_L, lR.mSlope225_L_1, lR.mSlope225_L_2, lR.mSlope225_R_1, lR.mSlope225_R_2,
                lR.mChocolate_Left_Ramp, lR.mChocolate_Right_Ramp, lR.mChocolate_Wall);
            SetTiles(40, 45, BasicPart.eBasicType.Ice, lR.mIceWall, lR.mIceLeftRamp, lR.mIceRightRamp, lR.mChocolate_Left_Ramp_Ice,
                lR.mChocolate_Right_Ramp_Ice, lR.mChocolate_Ice);
            // Relies on the four filter types following NoBunny in the enum: 50 maps to NoBunny
            // and 53 to NoBunny + 3.
            for (int lI = 0; lI < 4; lI++)
            {
                SetTiles(50 + lI, 50 + lI, BasicPart.eBasicType.NoBunny + lI, lR.mWall1);
            }
            SetTiles(93, 98, BasicPart.eBasicType.OnFire, lR.mHotCoals);
            SetTiles(113, 121, BasicPart.eBasicType.Rock, lR.mRock, lR.mRockRound, lR.mCupCake, lR.mDonut, lR.mSwissRoll1, lR.mSwissRoll2,
                lR.mSwissRoll3, lR.mPlank2_Horiz, lR.mPlank4_Horiz);
            SetTiles(123, 125, BasicPart.eBasicType.LeftConveyor, lR.mWall1);
            SetTiles(126, 128, BasicPart.eBasicType.RightConveyor, lR.mWall1);
            // Sixteen values share seven textures in a cycle: 129 gets mEgg, 135 mEggSmallGold,
            // and 136 wraps back to mEgg.
            SetTiles(129, 144, BasicPart.eBasicType.Egg, lR.mEgg, lR.mEggSmall, lR.mEggBig, lR.mEggSilver, lR.mEggSmallSilver, lR.mEggGold, lR.mEggSmallGold);
            SetTiles(146, 154, BasicPart.eBasicType.Rock, lR.mBox_Ice_Small, lR.mBox_Ice_Big, lR.mBox_Rubber_Small, lR.mBox_Rubber_Big,
                lR.mBox_Wood_Small, lR.mBox_Wood_Big, lR.mBox_Metal_Small, lR.mBox_Metal_Big, lR.mPlank2_Vert);
        }

        /// <summary>
        /// Assigns one type to values lnFrom..lnTo and cycles through laTex by offset modulo its
        /// length, so laTex must hold at least one texture and the range must stay within 0..255.
        /// </summary>
        void SetTiles(int lnFrom, int lnTo, BasicPart.eBasicType leType, params Texture2D[] laTex)
        {
            for (int lV = lnFrom; lV <= lnTo; lV++)
            {
                maTileTex[lV] = laTex[(lV - lnFrom) % laTex.Length];
                maTileType[lV] = leType;
            }
        }

        /// <summary>
        /// Map cells are 128 pixels square; cell (2, 3) has its centre at (320, 448).
        /// </summary>
        void BuildTile(int lnX, int lnY, int lnV)
        {
            Vector2 lCentre = new Vector2(lnX * 128 + 64, lnY * 128 + 64);
            if (lnV == 1)
            {
                // Each value 1 creates a new Player, so with several starts the last one scanned
                // (highest column, then highest row) wins.
                mPlayer = new Player(this, lCentre);
                return;
            }
            if (lnV >= 161 && lnV <= 163)
            {
                Enemy lEnemy = new Enemy(this);
                // Enemy ids start at 1, and the enemy type is the value minus 161, so 161 gives
                // the first enum member.
                lEnemy.Create(lCentre, maEnemies.Count + 1, (Enemy.eEnemyType)(lnV - 161));
                maEnemies.Add(lEnemy);
                return;
            }
            // These values build no part; 112 is turned into a rock by RockManager.ConfigFromMap.
            if (lnV == 0 || lnV == 112)
            {
                return;
            }
            // Values above 255 fall back to entry 255, which keeps the default brick wall.
            lnV = Math.Min(lnV, 255);
            BasicPart.eBasicType leType = maTileType[lnV];
            Texture2D lTex = maTileTex[lnV];
            if (mbCreditsLevel && leType == BasicPart.eBasicType.Rock)
            {
                Texture2D[] laCredits = { mRenderObjects.mCredits_LordaFen, mRenderObjects.mCredits_Brirelio, mRenderObjects.mCredits_Node,
                    mRenderObjects.mCredits_Snacks, mRenderObjects.mCredits_Evvanex };
                // On the credits level, rock tiles take one of five credit textures by (x + y) %
                // 5; cell (3, 4) uses index 2.
                lTex = laCredits[(lnX + lnY) % 5];
            }
            BasicPart lPart = GetFreePart();
            lPart.GeneratePart(lTex);
            lPart.meType = leType;
            // Centres the texture horizontally in the cell and rests its bottom on the cell's
            // bottom edge, then shifts by the part's origin; a 128x64 texture in cell (0, 0) gets
            // its top-left at (0, 64) before the origin is added.
            lPart.mBody.Position = lCentre + new Vector2(-lTex.Width / 2, 64 - lTex.Height) + lPart.mOrigin;
            // Only eggs and rocks move; every other part is fixed in place.
            lPart.mBody.IsStatic = leType != BasicPart.eBasicType.Egg && leType != BasicPart.eBasicType.Rock;
            // Every type ordered at or after NoBunny in the enum is drawn at alpha 64.
            if (leType >= BasicPart.eBasicType.NoBunny)
            {
                lPart.mCol = new Color(255, 255, 255, 64);
            }
            if (leType == BasicPart.eBasicType.Egg)
            {
                // Counted only while building; UpdateParts recounts eggs left every frame.
                mnEggsTotal++;
            }
        }

        /// <summary>
        /// Reuses the first part whose body is null, else grows the pool by one; the caller must
        /// still call GeneratePart to give it a body.
        /// </summary>
        public BasicPart GetFreePart()
        {
            // Linear search, so building a level costs time proportional to the pool size for each
            // tile.
            BasicPart lPart = maParts.Find(lP => lP.mBody == null);
            if (lPart == null)
            {
                lPart = new BasicPart(this);
                maParts.Add(lPart);
            }
            lPart.mGame = this;
            lPart.mbAutoRender = true;
            lPart.meType = BasicPart.eBasicType.Unassigned;
            lPart.mbReadyForDeletion = false;
            return lPart;
        }

        void PlaySong(Song lSong)
        {
            // Each call restarts playback of the given song and loops it.
            MediaPlayer.Volume = 1.0f;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(lSong);
        }

        /// <summary>
        /// Parts stay in maParts after Dispose so later levels can reuse them, while enemies are
        /// dropped; closing the pause menu here means a restart from it resumes play.
        /// </summary>
        void DisposeLevel()
        {
            foreach (Enemy lEnemy in maEnemies)
            {
                lEnemy.Dispose();
            }
            maEnemies.Clear();
            foreach (BasicPart lPart in maParts)
            {
                lPart.Dispose();
            }
            mPhysics.Clear();
            mParticleSystem.reset();
            mPauseMenu.enable(false);
        }

        void EnterChoose()
        {
            DisposeLevel();
            meState = eGameState.Choose;
            mTitleMenu.enable(false);
            // Clearing the current level makes Update wait until Progression chooses a new one
            // before entering it.
            mProgression.mCurrentLevel = null;
            mProgression.EnteringChoose();
            PlaySong(mRenderObjects.mProgressionMusic);
        }

        // Builds the current level of the tower from its map.
        public void EnterLevel()
        {
            // Needs mProgression.mCurrentLevel to be set; Update checks it before calling here.
            DisposeLevel();
            meState = eGameState.Level;
            mMappyLoader = mProgression.mCurrentLevel.mLevelData;
            mbCreditsLevel = mProgression.mCurrentLevel.mName == "Credits";
            mnEggsTotal = 0;
            // Scans column by column, top to bottom within each column.
            for (int lX = 0; lX < mMappyLoader.GetMapX(); lX++)
            {
                for (int lY = 0; lY < mMappyLoader.GetMapY(); lY++)
                {
                    BuildTile(lX, lY, mMappyLoader.GetTileIndex(lX, lY, 1));
                }
            }
            // Starts equal to the total; UpdateParts replaces it with a live count each frame.
            mnEggsLeft = mnEggsTotal;
            mRockManager.ConfigFromMap();
            mMappyRenderer.Init(mMappyLoader, spriteBatch, mLevelTex);
            // Puts the player at the centre of the 1280x720 screen, so the map must hold a player
            // start.
            mCamera = mPlayer.mPart.mBody.Position - new Vector2(640, 360);
            // Zeroing mrLevelTime also re-arms the hold-Space check in UpdateLevel.
            mrLevelTime = mrEndGameTimer = mrResultsTimer = 0;
            mbPlayerHitEnemy = false;
            mRenderObjects.LoadInGameMusic();
            Song[] laSongs = { mRenderObjects.mLevel1Music, mRenderObjects.mLevel2Music, mRenderObjects.mLevel3Music,
                mRenderObjects.mLevel4Music, mRenderObjects.mLevel5Music };
            // Music cycles by tower height: height 7 gives index 2, the third level track.
            PlaySong(laSongs[mProgression.mnLevelHeight % 5]);
            mProgression.EnteringGame();
        }

        public void startNewGame()
        {
            mProgression.ResetLevelStats();
            EnterChoose();
        }

        public void loadExistingGame()
        {
            // On success the status line is cleared and the picker opens; otherwise the message
            // appears on the title screen.
            if (mProgression.Load())
            {
                mRenderObjects.mStatusString = "";
                EnterChoose();
                return;
            }
            mRenderObjects.mStatusString = "No saved game found";
            PlaySong(mRenderObjects.mTitleMusic);
        }

        public void quitGame()
        {
            Exit();
        }

        public void RestartLevel()
        {
            EnterLevel();
        }

        public void QuitLevel()
        {
            mProgression.LevelComplete(-1, 0, 0);
            EnterChoose();
        }

        public void ReturnToTitleScreen()
        {
            DisposeLevel();
            meState = eGameState.Title;
            mTitleMenu.enable(true);
            PlaySong(mRenderObjects.mTitleMusic);
        }

        protected override void Update(GameTime gameTime)
        {
            float lrStep = (float)gameTime.ElapsedGameTime.TotalSeconds;
            KeyboardState lKeys = Keyboard.GetState();
            GamePadState lPad = GamePad.GetState(mActivePlayerIndex);
            // True only on the frame Escape or Start goes down, so holding either toggles pause
            // once.
            bool lbBack = (lKeys.IsKeyDown(Keys.Escape) && mLastKeys.IsKeyUp(Keys.Escape)) ||
                (lPad.IsButtonDown(Buttons.Start) && mLastPad.IsButtonUp(Buttons.Start));
            // Stored before the state branches, so UpdateLevel's check of mLastKeys sees this
            // frame's keys.
            mLastKeys = lKeys;
            mLastPad = lPad;

            if (meState == eGameState.Loading)
            {
                bool lbLoaded = mRenderObjects.Load();
                // Short-circuits once true, so map parsing is not repeated while textures finish
                // loading.
                mbMapsParsed = mbMapsParsed || mProgression.ParseMaps();
                if (lbLoaded && mbMapsParsed)
                {
                    // Runs only after loading, since the tile tables hold loaded textures.
                    SetTiles();
                    mRenderObjects.mStatusString = "";
                    meState = eGameState.Title;
                    mTitleMenu.enable(true);
                }
            }
            else if (meState == eGameState.Choose && lbBack)
            {
                ReturnToTitleScreen();
            }
            else if (meState == eGameState.Choose)
            {
                // Parts keep simulating in the picker, and any falling below Y 2000 are disposed
                // by UpdateParts.
                UpdateParts(lrStep);
                mParticleSystem.Update(lrStep, Vector2.Zero);
                if (mProgression.Update(lrStep) && mProgression.mCurrentLevel != null)
                {
                    EnterLevel();
                }
            }
            else if (meState == eGameState.Level)
            {
                // Pausing is locked once the end timer starts, so the finish sequence cannot be
                // interrupted.
                if (lbBack && mrEndGameTimer == 0)
                {
                    mPauseMenu.enable(!mPauseMenu.mEnabled);
                }
                if (!mPauseMenu.mEnabled)
                {
                    UpdateLevel(lrStep);
                }
            }
            // Both menus are updated in every state; their enabled flags decide whether they
            // react.
            mTitleMenu.Update(lrStep);
            mPauseMenu.Update(lrStep);
            base.Update(gameTime);
        }

        void UpdateParts(float lrStep)
        {
            // Physics steps before parts update, so each part reads this frame's body positions.
            mPhysics.Update(lrStep);
            // Counts parts that still have a body and whose type is still Egg.
            mnEggsLeft = 0;
            foreach (BasicPart lPart in maParts)
            {
                if (lPart.mBody != null)
                {
                    lPart.Update(lrStep);
                    if (lPart.meType == BasicPart.eBasicType.Egg)
                    {
                        mnEggsLeft++;
                    }
                    if (meState == eGameState.Choose && lPart.mBody.Position.Y > 2000)
                    {
                        lPart.Dispose();
                    }
                }
            }
        }

        void UpdateLevel(float lrStep)
        {
            if (mrLevelTime == 0 && mLastKeys.IsKeyDown(Keys.Space))
            {
                return; // the level starts once the key that picked it is let go
            }
            UpdateParts(lrStep);
            // Passed to the player before its Update so the hit is handled this frame.
            if (mbPlayerHitEnemy)
            {
                mPlayer.mbEnemyHitUs = true;
                mbPlayerHitEnemy = false;
            }
            mPlayer.Update(lrStep);
            foreach (Enemy lEnemy in maEnemies)
            {
                lEnemy.Update(lrStep);
            }
            mRockManager.Update(lrStep);
            // Aims to centre the player plus mCameraMod; at zoom 2 the centring offset halves to
            // (320, 180).
            Vector2 lTarget = mPlayer.mPart.mBody.Position + mPlayer.mCameraMod - new Vector2(640, 360) / mrGameZoomScale;
            // Eases a tenth of the remaining gap per frame: a camera 100 pixels off is 90 off
            // after one frame.
            mCamera += (lTarget - mCamera) * 0.1f;
            mParticleSystem.Update(lrStep, -mCamera);

            mPlayer.mbAllEggsCollected = mnEggsLeft == 0;
            // While eggs remain and the player is not burning, only the level clock advances;
            // otherwise the end sequence below runs.
            if (mnEggsLeft > 0 && !mPlayer.mbOnFire)
            {
                mrLevelTime += lrStep;
                return;
            }
            // Runs once, on the first frame after the last egg goes; 5 eggs in 40.7 seconds give
            // 500 + (300 - 40) = 760 before GetCurrentLevelScore, and any time past 300 seconds
            // adds nothing.
            if (mrEndGameTimer == 0 && mnEggsLeft == 0)
            {
                mRenderObjects.mSFXWinLevel.Play();
                mRenderObjects.mSFXPlayerYippee.Play();
                mnScore = mProgression.GetCurrentLevelScore(mnEggsTotal * 100 + Math.Max(0, 300 - (int)mrLevelTime));
            }
            // Holds 2 seconds before the results appear.
            if (mrEndGameTimer < 2)
            {
                mrEndGameTimer += lrStep;
                return;
            }
            mrResultsTimer += lrStep;
            // After 4 seconds of results, a burnt level reports a score of 0.
            if (mrResultsTimer > 4)
            {
                mProgression.LevelComplete(mnEggsLeft, (int)mrLevelTime, mnEggsLeft == 0 ? mnScore : 0);
                EnterChoose();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Loading and Title share the title screen; Loading adds Progression's status line
            // below.
            if (meState == eGameState.Loading || meState == eGameState.Title)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(mRenderObjects.mTitle, new Rectangle(0, 0, XGraphics.mnScreenWidth, XGraphics.mnScreenHeight), Color.White);
                spriteBatch.Draw(mRenderObjects.mTitleLogo, new Vector2(640 - mRenderObjects.mTitleLogo.Width / 2, 140), Color.White);
                DrawStringWithShadow(mRenderObjects.mFont, new Vector2(640, 600), mRenderObjects.mStatusString, Color.White, 1.0f);
                if (meState == eGameState.Loading)
                {
                    DrawStringWithShadow(mRenderObjects.mFont, new Vector2(640, 650), mProgression.mStatusString, Color.White, 1.0f);
                }
                spriteBatch.End();
            }
            else if (meState == eGameState.Choose)
            {
                mProgression.RenderBackground();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                // The picker draws parts with no camera offset.
                RenderParts(Vector2.Zero);
                mProgression.Render();
                spriteBatch.End();
                mParticleSystem.Render(SpriteBlendMode.Additive, 1.0f);
            }
            else
            {
                RenderLevel();
            }
            mTitleMenu.Draw();
            mPauseMenu.Draw();
            base.Draw(gameTime);
        }

        void RenderParts(Vector2 lCamera)
        {
            foreach (BasicPart lPart in maParts)
            {
                lPart.Render(lCamera, mrGameZoomScale);
            }
        }

        void RenderLevel()
        {
            // The 3D background camera follows the 2D camera at a fifth of its X and a tenth of
            // its Y, with Y flipped because 3D up is +Y while screen Y grows downward.
            mRenderProperties.SetCameraPos(new Vector3(mCamera.X * 0.2f, 300 - mCamera.Y * 0.1f, 900));
            mRenderProperties.SetCameraTarget(new Vector3(mCamera.X * 0.2f, 250 - mCamera.Y * 0.1f, 0));
            mRenderProperties.UpdateViewAndProjectionWithoutLerp();
            mBackground.Render(mCamera, null);
            // Map layer 0 is drawn gray behind everything below.
            mMappyRenderer.RenderColor(mCamera.X, mCamera.Y, 0, Color.Gray);
            // Draw order sets layering: rocks, parts, enemies, player, then the text on top.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            mRockManager.Render(mCamera);
            RenderParts(mCamera);
            foreach (Enemy lEnemy in maEnemies)
            {
                lEnemy.Render(mCamera);
            }
            mPlayer.Render(mCamera);
            SpriteFont lFont = mRenderObjects.mFont;
            DrawStringWithBoxShadow(lFont, new Vector2(640, 40), mProgression.mCurrentLevel.mName + "   Eggs " + (mnEggsTotal - mnEggsLeft) +
                " / " + mnEggsTotal + "   Time " + (int)mrLevelTime, Color.White, 0.8f);
            if (mrResultsTimer > 0)
            {
                // Eggs left at this point means the level ended by fire.
                DrawStringWithBoxShadow(lFont, new Vector2(640, 300), mnEggsLeft == 0 ? "Level Complete!" : "Burnt!", Color.Yellow, 1.5f);
                DrawStringWithBoxShadow(lFont, new Vector2(640, 380), "Eggs " + (mnEggsTotal - mnEggsLeft) + " / " + mnEggsTotal +
                    "   Time " + (int)mrLevelTime + "   Score " + (mnEggsLeft == 0 ? mnScore : 0), Color.White, 1.0f);
            }
            spriteBatch.End();
            mParticleSystem.Render(SpriteBlendMode.Additive, mrGameZoomScale);
        }

        /// <summary>
        /// Centres the text on lPos by using half its measured size as origin, and draws a black
        /// copy 2 pixels down-right with the text's alpha underneath.
        /// </summary>
        public void DrawStringWithShadow(SpriteFont lFont, Vector2 lPos, string lText, Color lCol, float lrScale)
        {
            if (lText == null)
            {
                return;
            }
            Vector2 lOrigin = lFont.MeasureString(lText) / 2;
            spriteBatch.DrawString(lFont, lText, lPos + new Vector2(2), new Color((byte)0, (byte)0, (byte)0, lCol.A), 0, lOrigin, lrScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(lFont, lText, lPos, lCol, 0, lOrigin, lrScale, SpriteEffects.None, 0);
        }

        public void DrawStringWithBoxShadow(SpriteFont lFont, Vector2 lPos, string lText, Color lCol, float lrScale)
        {
            // The backing box is 16 pixels wider and 8 taller than the scaled text, drawn
            // half-transparent black and centred on the same point.
            Vector2 lSize = lFont.MeasureString(lText) * lrScale;
            spriteBatch.Draw(mRenderObjects.mWall, new Rectangle((int)(lPos.X - lSize.X / 2 - 8), (int)(lPos.Y - lSize.Y / 2 - 4),
                (int)lSize.X + 16, (int)lSize.Y + 8), new Color(0, 0, 0, 128));
            DrawStringWithShadow(lFont, lPos, lText, lCol, lrScale);
        }
    }
}
