/*
 * Holds the game's textures, shader effects, font, songs and sound effects as public fields and
 * fills them from the game's ContentManager. PreLoad fills a few fields in one call. Load is
 * called repeatedly: each call raises mnLoadCount by one, and at each multiple of 90 one private
 * loader runs and mStatusString changes, so eleven batches run at calls 90 through 990. Load
 * reports completion from call 1171 on. Level songs are not part of these batches; LoadInGameMusic
 * loads them once, on demand. Each field stays null until the step that assigns it has run, so
 * readers depend on how far loading has got.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Easter
{
    /// <summary>
    /// Other code reads the public fields directly, so a field's value depends on how far the
    /// staged loading has progressed.
    /// </summary>
    public class RenderObjects
    {
        /// <summary>
        /// PreLoad sets the first text, and each Load batch replaces it only after its assets have
        /// loaded. The text therefore stays unchanged for the 90 calls until the next batch, and
        /// after the batch at call 990 it keeps its last value.
        /// </summary>
        public string mStatusString;

        /// <summary>
        /// Every load goes through this game's Content. The constructor only stores it, so a null
        /// game fails at the first load, not at construction.
        /// </summary>
        private Game1 mGame;
        /// <summary>
        /// The plain, silver and gold egg textures below are all filled by LoadEggs at the second
        /// batch (Load call 180).
        /// </summary>
        public Texture2D mEgg;
        public Texture2D mEggSmall;
        public Texture2D mEggTiny;
        public Texture2D mEggBig;

        public Texture2D mEggSilver;
        public Texture2D mEggSmallSilver;
        public Texture2D mEggTinySilver;

        public Texture2D mEggGold;
        public Texture2D mEggSmallGold;
        public Texture2D mEggTinyGold;

        /// <summary>
        /// Filled by LoadObjects at the fifth batch (call 450).
        /// </summary>
        public Texture2D mRock;
        public Texture2D mRockRound;
        public Texture2D mCupCake;
        public Texture2D mDonut;
        public Texture2D mSwissRoll1;
        public Texture2D mSwissRoll2;
        public Texture2D mSwissRoll3;

        /// <summary>
        /// The credit images are filled by LoadLevelObjects at the third batch (call 270), together
        /// with the conveyor sheet and mini-egg icons below.
        /// </summary>
        public Texture2D mCredits_LordaFen;
        public Texture2D mCredits_Brirelio;
        public Texture2D mCredits_Node;
        public Texture2D mCredits_Snacks;
        public Texture2D mCredits_Evvanex;

        public Texture2D mHamsterSheet;

        public Texture2D mMiniEggOutline;
        public Texture2D mMiniEggCollected;
        public Texture2D mMiniEggGold;

        /// <summary>
        /// Loaded early by PreLoad rather than in a numbered batch.
        /// </summary>
        public Texture2D mWall;

        /// <summary>
        /// LoadLevelObjects fills the two ramps and the three ice parts at call 270, while
        /// mUnlockedArrow comes later from LoadMisc at call 630.
        /// </summary>
        public Texture2D mLeftRamp;
        public Texture2D mRightRamp;
        public Texture2D mUnlockedArrow;
        public Texture2D mIceWall;
        public Texture2D mIceLeftRamp;
        public Texture2D mIceRightRamp;

        /// <summary>
        /// The collision, hand and face textures in this and the next group are filled by LoadBunny
        /// at the fourth batch (call 360).
        /// </summary>
        public Texture2D mPlayerCollision;
        public Texture2D mPlayerHands;
        public Texture2D mPlayerRenderHands;

        public Texture2D mPlayerFace;
        public Texture2D mPlayerBody;
        public Texture2D mPlayerFoot;
        public Texture2D mPlayerFace_Left;

        public Texture2D mPlayerFace_Right;
        public Texture2D mPlayerFace_Happy;
        public Texture2D mPlayerFace_Smile;
        public Texture2D mPlayerFace_Collision;

        /// <summary>
        /// Filled by LoadMisc at the seventh batch (call 630).
        /// </summary>
        public Texture2D mEggJar;
        public Texture2D mEggJar2;

        /// <summary>
        /// Horizontal and vertical plank textures, along with the red arrows below, are filled by
        /// LoadObjects2 at the tenth batch (call 900).
        /// </summary>
        public Texture2D mPlank2_Horiz;
        public Texture2D mPlank4_Horiz;
        public Texture2D mPlank8_Horiz;

        public Texture2D mPlank2_Vert;
        public Texture2D mPlank4_Vert;
        public Texture2D mPlank8_Vert;

        public Texture2D mArrowRightRed;
        public Texture2D mArrowLeftRed;

        public Texture2D mLevelLocked;
        public Texture2D mLevelAttempted;
        public Texture2D mLevelAced;
        public Texture2D mLevelUnlocked;

        /// <summary>
        /// The middle, left and right level tiles in these three groups are filled by LoadObjects
        /// at call 450. Each group has four states, and the Attempted and Unlocked fields load the
        /// Partial and Unattempted assets.
        /// </summary>
        public Texture2D mMiddleLevelLocked;
        public Texture2D mMiddleLevelAttempted;
        public Texture2D mMiddleLevelAced;
        public Texture2D mMiddleLevelUnlocked;

        public Texture2D mLeftLevelLocked;
        public Texture2D mLeftLevelAttempted;
        public Texture2D mLeftLevelAced;
        public Texture2D mLeftLevelUnlocked;

        public Texture2D mRightLevelLocked;
        public Texture2D mRightLevelAttempted;
        public Texture2D mRightLevelAced;
        public Texture2D mRightLevelUnlocked;

        /// <summary>
        /// mWall1 is loaded in LoadLevelObjects from the same asset name that PreLoad uses for
        /// mWall.
        /// </summary>
        public Texture2D mWall1;
        public Texture2D mWall2;
        public Texture2D mWall3;
        public Texture2D mWall4;
        public Texture2D mWall5;
        public Texture2D mWall6;
        public Texture2D mWall7;
        public Texture2D mWall8;
        public Texture2D mWall9;
        public Texture2D mWall10;
        public Texture2D mWall11;
        public Texture2D mWall12;

        /// <summary>
        /// The bevel, corner and chocolate textures below are filled by LoadLevelObjects at call
        /// 270.
        /// </summary>
        public Texture2D mWallLeftBevel;
        public Texture2D mWallRightBevel;
        public Texture2D mWallDoubleBevel;

        public Texture2D mWallCornerL;
        public Texture2D mWallCornerR;

        public Texture2D mChocolate_Left_Ramp;
        public Texture2D mChocolate_Right_Ramp;
        public Texture2D mChocolate_Left_Ramp_Ice;
        public Texture2D mChocolate_Right_Ramp_Ice;

        public Texture2D mChocolate_Ice;
        public Texture2D mChocolate_Wall;

        /// <summary>
        /// The box textures, in small and big versions of four materials, are filled by LoadObjects
        /// at call 450.
        /// </summary>
        public Texture2D mBox_Ice_Small;
        public Texture2D mBox_Ice_Big;
        public Texture2D mBox_Rubber_Small;
        public Texture2D mBox_Rubber_Big;
        public Texture2D mBox_Wood_Small;
        public Texture2D mBox_Wood_Big;
        public Texture2D mBox_Metal_Small;
        public Texture2D mBox_Metal_Big;

        /// <summary>
        /// The hot coals and all slope textures are filled by LoadLevelObjects at call 270.
        /// </summary>
        public Texture2D mHotCoals;
        public Texture2D mSlope1;
        public Texture2D mSlope2;
        public Texture2D mSlope3;
        public Texture2D mSlope4;
        public Texture2D mSlope5;
        public Texture2D mSlope6;
        public Texture2D mSlope7;
        public Texture2D mSlope8;
        public Texture2D mSlopeFull;
        public Texture2D mSlope45_R;
        public Texture2D mSlope45_L;
        public Texture2D mSlope225_L_1;
        public Texture2D mSlope225_L_2;
        public Texture2D mSlope225_R_1;
        public Texture2D mSlope225_R_2;

        /// <summary>
        /// Filled by LoadBunny at call 360, next to the other player parts.
        /// </summary>
        public Texture2D mPlayerEarStart;
        public Texture2D mPlayerEarEnd;
        public Texture2D mPlayerPomPom;

        /// <summary>
        /// The enemy parts are filled by LoadEnemies at the eighth batch (call 720).
        /// </summary>
        public Texture2D mTurtleBody;
        public Texture2D mTurtleWheel;
        public Texture2D mSpikerWheel;
        public Texture2D mSensor;
        public Texture2D mSpikerBody;
        public Texture2D mGooglyEyes;
        public Texture2D mBouncerBody;
        public Texture2D mBouncerFeet;
        public Texture2D mTurtleHead;
        public Texture2D mSpikerHead;

        /// <summary>
        /// LoadEffects fills the blur, grass, trippy and textured-model effects and mGrassTex at
        /// call 540. The ripple effect and both normal maps come from LoadMisc at call 630.
        /// </summary>
        public Effect mEffectFullscreenBlur;
        public Effect mWavingGrassEffect;
        public Texture2D mGrassTex;
        public Effect mEffectTexturedModel;
        public Effect mEffectTrippy;
        public Effect mEffectRipple;
        public Texture2D mNormalShockwave;

        public Texture2D mNormalRipple;

        /// <summary>
        /// The glow, snowflake, star and controller button textures are filled by LoadMisc at call
        /// 630.
        /// </summary>
        public Texture2D mSmallGlow;
        public Texture2D m128Glow;
        public Texture2D mSnowFlake;
        public Texture2D mStar;

        public Texture2D mXboxYButton;
        public Texture2D mXboxBButton;

        /// <summary>
        /// LoadBackground fills these at the ninth batch (call 810), except mProgressionBack, which
        /// LoadEffects loads at call 540.
        /// </summary>
        public Texture2D mFarHills;
        public Texture2D mHorizonSky;
        public Texture2D mHighCloud;
        public Texture2D mMediumHills;
        public Texture2D mProgressionBack;

        public Texture2D mGrassFloor;

        public Texture2D mTrees;

        /// <summary>
        /// Title music comes from PreLoad, the five level songs from LoadInGameMusic, and the
        /// progression song from LoadMusic at the last batch (call 990).
        /// </summary>
        public Microsoft.Xna.Framework.Media.Song mTitleMusic;
        public Microsoft.Xna.Framework.Media.Song mLevel1Music;
        public Microsoft.Xna.Framework.Media.Song mLevel2Music;
        public Microsoft.Xna.Framework.Media.Song mLevel3Music;
        public Microsoft.Xna.Framework.Media.Song mLevel4Music;
        public Microsoft.Xna.Framework.Media.Song mLevel5Music;
        public Microsoft.Xna.Framework.Media.Song mProgressionMusic;

        /// <summary>
        /// Every sound effect field, including the three arrays, is filled by LoadSoundEffects at
        /// the first batch (call 90).
        /// </summary>
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXEggCollect;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXWinLevel;

        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXEggHit;

        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXMenuMove;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXMenuSelect;

        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXUnlock1;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXUnlock2;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXUnlock3;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXUnlock4;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXUnlock5;

        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXBadJump;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXBadGuyLoop;

        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXPlayerYippee;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXPlayerCry;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXPlayerFall;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXPlayerHuh;
        public Microsoft.Xna.Framework.Audio.SoundEffect mSFXPlayerOuch;
        /// <summary>
        /// Index ranges follow the sizes allocated in LoadSoundEffects: 0 to 2 for mSFXPlayerOk, 0
        /// to 4 for mSFXPlayerJump and 0 to 9 for mFirework.
        /// </summary>
        public Microsoft.Xna.Framework.Audio.SoundEffect[] mSFXPlayerOk;
        public Microsoft.Xna.Framework.Audio.SoundEffect[] mSFXPlayerJump;

        public Microsoft.Xna.Framework.Audio.SoundEffect[] mFirework;

        /// <summary>
        /// Filled by LoadMisc at call 630.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D mPadLock;

        /// <summary>
        /// This field and the two title textures are filled by PreLoad, so they are available
        /// before any numbered batch.
        /// </summary>
        public SpriteFont mFont;

        public Texture2D mTitleLogo;
        public Texture2D mTitle;

        /// <summary>
        /// Counts Load calls. The batch checks test for equality with multiples of 90, so each
        /// batch runs only on the one call where the count reaches its multiple. After the last
        /// check the count keeps rising without triggering anything more.
        /// </summary>
        public int mnLoadCount;

        /// <summary>
        /// Starts false. LoadInGameMusic sets it so the level songs load at most once.
        /// </summary>
        private bool mbMusicLoaded;

        /// <summary>
        /// Only stores the game and zeroes the counter; no content is loaded here.
        /// </summary>
        public RenderObjects(Game1 lGame)
        {
            mGame = lGame;

            mnLoadCount = 0;
        }

        /// <summary>
        /// Runs as the first Load batch. It loads single effects into named fields, then allocates
        /// and fills the three arrays slot by slot.
        /// </summary>
        private void LoadSoundEffects()
        {

            mSFXBadJump = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX/badjump");
            mSFXBadGuyLoop = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX/badwindupcomp");
            mSFXEggCollect = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX/getegg");
            mSFXWinLevel = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//winlevel");
            mSFXEggHit = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//eggbrake");



            mSFXMenuMove = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//menumove");
            mSFXMenuSelect = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//menuselect");

            mSFXUnlock1 = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//lock1");
            mSFXUnlock2 = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//lock2");
            mSFXUnlock3 = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//lock3");
            mSFXUnlock4 = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//lock4");
            mSFXUnlock5 = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//lock5");

            mSFXPlayerYippee = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//Yipee");
            mSFXPlayerCry = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnycry");
            mSFXPlayerFall = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnyfall");
            mSFXPlayerHuh = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//huh");
            mSFXPlayerOuch = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//ouch");

            // Sizes match the slots filled below: three OK clips and five jump clips.
            mSFXPlayerOk = new Microsoft.Xna.Framework.Audio.SoundEffect[3];
            mSFXPlayerJump = new Microsoft.Xna.Framework.Audio.SoundEffect[5];

            mSFXPlayerOk[0] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//OK1");
            mSFXPlayerOk[1] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//OK2");
            mSFXPlayerOk[2] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//OK3");

            mSFXPlayerJump[0] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnysex1");
            mSFXPlayerJump[1] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnysex2");
            mSFXPlayerJump[2] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnysex3");
            mSFXPlayerJump[3] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnysex4");
            mSFXPlayerJump[4] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Player//bunnysex5");

            // Ten slots, filled at indexes 0 through 9 below.
            mFirework = new Microsoft.Xna.Framework.Audio.SoundEffect[10];

            mFirework[0] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang1");
            mFirework[1] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang2");
            mFirework[2] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang3");
            mFirework[3] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang4");
            mFirework[4] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang5");
            mFirework[5] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//tripplebang");
            mFirework[6] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang7");
            mFirework[7] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang8");
            mFirework[8] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bang9");
            mFirework[9] = mGame.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("SFX//bangstarburst");

            

            
        }

        /// <summary>
        /// Loads the font, title images, the first wall texture and the title song in one call,
        /// independent of mnLoadCount, and sets the first status text.
        /// </summary>
        public void PreLoad()
        {
            mFont = mGame.Content.Load<SpriteFont>("font");
            mTitleLogo = mGame.Content.Load<Texture2D>("Title_Logo");
            mTitle = mGame.Content.Load<Texture2D>("Title");
            mWall = mGame.Content.Load<Texture2D>("LevelParts//BrickWall1");
            mTitleMusic = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Title");
            mStatusString = "Preparing Chocolate!";
        }

        /// <summary>
        /// Paced loader. It takes one step per call and returns false until loading is finished.
        /// Example with nDBP = 90: call 90 loads sound effects, call 180 eggs, and so on up to call
        /// 990 for the progression music. Calls 991 to 1170 load nothing but still return false,
        /// and call 1171 is the first to return true.
        /// </summary>
        public bool Load()
        {
            // Incrementing before the checks means the first call sees a count of 1, so nothing
            // loads until the ninetieth call.
            this.mnLoadCount++;

            // Spacing between batches, in calls. Stage k runs when the count equals k * 90.
            int nDBP = 90;

            // If a load inside a batch throws, the exception leaves Load after the count has
            // already moved on. That batch's equality check will not match again, so the batch is
            // not retried.
            if (this.mnLoadCount == nDBP)
            {
                // Stage 1, at call 90.
                LoadSoundEffects();
                mStatusString = "Roasting Cocoa Beans...";
            }

            if (this.mnLoadCount == 2 * nDBP)
            {

                // Stage 2, at call 180.
                LoadEggs();
                mStatusString = "Grinding Nibs...";
            }

            if (this.mnLoadCount == 3 * nDBP)
            {

                // Stage 3, at call 270. This is the largest batch, covering credits, progression
                // eggs, walls, ramps and slopes.
                LoadLevelObjects();
                
                mStatusString = "Conching chocolate...";
            }

            if (this.mnLoadCount == 4 * nDBP)
            {

                // Stage 4, at call 360.
                LoadBunny();

                mStatusString = "Adding Sugar...";

            }

            if (this.mnLoadCount == 5 * nDBP)
            {
                // Stage 5, at call 450.
                LoadObjects();

                mStatusString = "Adding Butter...";

            }

            if (this.mnLoadCount == 6 * nDBP)
            {
                // Stage 6, at call 540.
                LoadEffects();

                mStatusString = "Adding Preservatives...";
            }

            if (this.mnLoadCount == 7 * nDBP)
            {
                // Stage 7, at call 630.
                LoadMisc();

                mStatusString = "Adding Soya Lecithin...";
            }

            if (this.mnLoadCount == 8 * nDBP)
            {
                // Stage 8, at call 720.
                LoadEnemies();

                mStatusString = "Waiting for chocolate to cool!";
            }

            if (this.mnLoadCount == 9 * nDBP)
            {

                // Stage 9, at call 810.
                LoadBackground();

                mStatusString = "Ow! Hot! Blow on it!";

            }

            if (this.mnLoadCount == 10 * nDBP)
            {

                // Stage 10, at call 900.
                LoadObjects2();

                mStatusString = "Getting foil!";
            }

            if (this.mnLoadCount == 11 * nDBP)
            {
                
                // Stage 11, at call 990. This is the last batch; after it only the completion
                // check below changes the result.
                LoadMusic();
                mStatusString = "Wrapping eggs!";

            }

            // The threshold is 13 * 90 = 1170, and the test is strict, so the result turns true at
            // call 1171. From then on every call returns true.
            if (this.mnLoadCount > 13 * nDBP)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Loads the five level songs on first use instead of during the staged Load, and later
        /// calls return at once.
        /// </summary>
        public void LoadInGameMusic()
        {
            if (mbMusicLoaded)
            {
                return;
            }
            // The flag is set before any song loads. If one load throws, later calls still return
            // early, and the songs after it stay null.
            mbMusicLoaded = true;
            mLevel1Music = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Level1");
            mLevel2Music = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Level2");
            mLevel3Music = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Level3");
            mLevel4Music = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Level4");
            mLevel5Music = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//Level5");
        }

        /// <summary>
        /// Loads only the progression song. The title song comes from PreLoad and the level songs
        /// from LoadInGameMusic.
        /// </summary>
        private void LoadMusic()
        {


            

            mProgressionMusic = mGame.Content.Load<Microsoft.Xna.Framework.Media.Song>("Music//levelselect");
        }

        /// <summary>
        /// Stage 9 loader for the layered background textures and the tree strip.
        /// </summary>
        private void LoadBackground()
        {

            mFarHills = mGame.Content.Load<Texture2D>("Background//FarHills");
            mMediumHills = mGame.Content.Load<Texture2D>("Background//MediumHills");
            mHorizonSky = mGame.Content.Load<Texture2D>("Background//HorizonCloud");
            mHighCloud = mGame.Content.Load<Texture2D>("Background//HighCloud");
            mGrassFloor = mGame.Content.Load<Texture2D>("Background//GrassFloor");
            
            mTrees = mGame.Content.Load<Texture2D>("Background//Trees");
        }

        /// <summary>
        /// Stage 8 loader for the enemy body, wheel, head, eye and sensor textures.
        /// </summary>
        private void LoadEnemies()
        {
            mSpikerBody = mGame.Content.Load<Texture2D>("Enemies//Spiker_Body");
            mGooglyEyes = mGame.Content.Load<Texture2D>("Enemies//GooglyEyes");
            mBouncerBody = mGame.Content.Load<Texture2D>("Enemies//Bounce_Body");
            mBouncerFeet = mGame.Content.Load<Texture2D>("Enemies//Bounce_Feet");
            mTurtleBody = mGame.Content.Load<Texture2D>("Enemies//Turtle_Body");
            mTurtleWheel = mGame.Content.Load<Texture2D>("Enemies//Turtle_Wheel");
            mSpikerWheel = mGame.Content.Load<Texture2D>("Enemies//Spiker_Wheel");
            mSensor = mGame.Content.Load<Texture2D>("Enemies//EnemySensor");
            mTurtleHead = mGame.Content.Load<Texture2D>("Enemies//Turtle_Head");
            mSpikerHead = mGame.Content.Load<Texture2D>("Enemies//Turtle_Head");
            
        }

        /// <summary>
        /// Stage 7 loader for glow and particle textures, the catch ramps, the unlocked arrow, the
        /// ripple effect with its normal maps, the controller button icons and the padlock.
        /// </summary>
        private void LoadMisc()
        {
            mSmallGlow = mGame.Content.Load<Texture2D>("Effects//SmallGlow2");
            mSnowFlake = mGame.Content.Load<Texture2D>("Effects//SnowFlake");
            mStar = mGame.Content.Load<Texture2D>("Effects//Star");

            mEggJar = mGame.Content.Load<Texture2D>("PhysicsObjects//RampCatch");
            mEggJar2 = mGame.Content.Load<Texture2D>("PhysicsObjects//RampCatch_L");

            

            mUnlockedArrow = mGame.Content.Load<Texture2D>("PhysicsObjects//Arrow_U");

            m128Glow = mGame.Content.Load<Texture2D>("Effects//128_glow");
            mEffectRipple = mGame.Content.Load<Effect>("Effects//RippleShader");
            mNormalShockwave = mGame.Content.Load<Texture2D>("Effects//Shockwave_Normal");
            mNormalRipple = mGame.Content.Load<Texture2D>("Effects//Ripple_Normal");

            mXboxYButton = mGame.Content.Load<Texture2D>("Xbox//xboxControllerButtonY");
            mXboxBButton = mGame.Content.Load<Texture2D>("Xbox//xboxControllerButtonB");

            mPadLock = mGame.Content.Load<Texture2D>("Padlock");

        }

        /// <summary>
        /// Stage 6 loader for the shader effects and the grass texture they use, plus the
        /// progression background.
        /// </summary>
        private void LoadEffects()
        {
            mEffectFullscreenBlur = mGame.Content.Load<Effect>("Effects//BlurShader");
            mWavingGrassEffect = mGame.Content.Load<Effect>("Effects//WavingGrass");
            mGrassTex = mGame.Content.Load<Texture2D>("Background//grass");

            mEffectTrippy = mGame.Content.Load<Effect>("Effects//TrippyShader");
            mEffectTexturedModel = mGame.Content.Load<Effect>("Effects//TexturedModel");

            mProgressionBack = mGame.Content.Load<Texture2D>("Effects//Progression");
        }

        /// <summary>
        /// Stage 4 loader. The collision, hand, ear and pom-pom textures come from the
        /// PhysicsObjects folder, while the drawn head, body, leg and face variants come from
        /// Player.
        /// </summary>
        private void LoadBunny()
        {
            mPlayerCollision = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyCollision");
            mPlayerHands = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyHandCollision");
            mPlayerRenderHands = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyHand");

            
            mPlayerEarStart = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyEarStart");
            mPlayerEarEnd = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyEarEnd");
            mPlayerPomPom = mGame.Content.Load<Texture2D>("PhysicsObjects//BunnyPomPom");
            
            mPlayerFace = mGame.Content.Load<Texture2D>("Player//BunnyHead");
            mPlayerBody = mGame.Content.Load<Texture2D>("Player//BunnyBody");
            mPlayerFoot = mGame.Content.Load<Texture2D>("Player//BunnyLeg");
            mPlayerFace_Left = mGame.Content.Load<Texture2D>("Player//BunnyHeadLookLeft");

            mPlayerFace_Right = mGame.Content.Load<Texture2D>("Player//BunnyHeadLookRight");
            mPlayerFace_Happy = mGame.Content.Load<Texture2D>("Player//BunnyHeadGrin");
            mPlayerFace_Smile = mGame.Content.Load<Texture2D>("Player//BunnyHeadSmile");
            mPlayerFace_Collision = mGame.Content.Load<Texture2D>("Player//BunnyHeadCollision");
        }

        /// <summary>
        /// Stage 2 loader for the three egg finishes, with four sizes for the plain egg and three
        /// each for silver and gold.
        /// </summary>
        private void LoadEggs()
        {
            mEgg = mGame.Content.Load<Texture2D>("PhysicsObjects//Egg");
            mEggSmall = mGame.Content.Load<Texture2D>("PhysicsObjects//EggSmall");
            mEggTiny = mGame.Content.Load<Texture2D>("PhysicsObjects//EggTiny");
            mEggBig = mGame.Content.Load<Texture2D>("PhysicsObjects//EggBig");

            mEggSilver = mGame.Content.Load<Texture2D>("PhysicsObjects//EggSliver");
            mEggSmallSilver = mGame.Content.Load<Texture2D>("PhysicsObjects//EggSmallSliver");
            mEggTinySilver = mGame.Content.Load<Texture2D>("PhysicsObjects//EggTinySliver");

            mEggGold = mGame.Content.Load<Texture2D>("PhysicsObjects//EggGold");
            mEggSmallGold = mGame.Content.Load<Texture2D>("PhysicsObjects//EggSmallGold");
            mEggTinyGold = mGame.Content.Load<Texture2D>("PhysicsObjects//EggTinyGold");
        }


        /// <summary>
        /// Stage 10 loader for the planks in three lengths and two orientations, and the red
        /// arrows.
        /// </summary>
        private void LoadObjects2()
        {
            mPlank2_Horiz = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_2");
            mPlank4_Horiz = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_4");
            mPlank8_Horiz = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_8");

            mPlank2_Vert = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_2_V");
            mPlank4_Vert = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_4_V");
            mPlank8_Vert = mGame.Content.Load<Texture2D>("PhysicsObjects//Plank_8_V");

            mArrowRightRed = mGame.Content.Load<Texture2D>("PhysicsObjects//Arrow_R");
            mArrowLeftRed = mGame.Content.Load<Texture2D>("PhysicsObjects//Arrow_L");

        }

        /// <summary>
        /// Stage 5 loader for food and rock props, the box materials, and the three-position level
        /// tiles in four states each.
        /// </summary>
        private void LoadObjects()
        {
            mRock = mGame.Content.Load<Texture2D>("PhysicsObjects//Rock");
            mRockRound = mGame.Content.Load<Texture2D>("PhysicsObjects//RockRound");
            mCupCake = mGame.Content.Load<Texture2D>("PhysicsObjects//CupCake");
            mDonut = mGame.Content.Load<Texture2D>("PhysicsObjects//Donut");
            mSwissRoll1 = mGame.Content.Load<Texture2D>("PhysicsObjects//SwissRoll");
            mSwissRoll2 = mGame.Content.Load<Texture2D>("PhysicsObjects//SwissRoll2");
            mSwissRoll3 = mGame.Content.Load<Texture2D>("PhysicsObjects//SwissRoll3");


            mBox_Ice_Small = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxIceSmall");
            mBox_Ice_Big = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxIceBig");
            mBox_Rubber_Small = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxRubberSmall");
            mBox_Rubber_Big = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxRubberBig");
            mBox_Wood_Small = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxWoodSmall");
            mBox_Wood_Big = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxWoodBig");
            mBox_Metal_Small = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxMetalSmall");
            mBox_Metal_Big = mGame.Content.Load<Texture2D>("PhysicsObjects//BoxMetalBig");

            mMiddleLevelLocked = mGame.Content.Load<Texture2D>("Progression//Middle_Level_Locked");
            mMiddleLevelAttempted = mGame.Content.Load<Texture2D>("Progression//Middle_Level_Partial");
            mMiddleLevelAced = mGame.Content.Load<Texture2D>("Progression//Middle_Level_Aced");
            mMiddleLevelUnlocked = mGame.Content.Load<Texture2D>("Progression//Middle_Level_Unattempted");

            mLeftLevelLocked = mGame.Content.Load<Texture2D>("Progression//Left_Level_Locked");
            mLeftLevelAttempted = mGame.Content.Load<Texture2D>("Progression//Left_Level_Partial");
            mLeftLevelAced = mGame.Content.Load<Texture2D>("Progression//Left_Level_Aced");
            mLeftLevelUnlocked = mGame.Content.Load<Texture2D>("Progression//Left_Level_Unattempted");

            mRightLevelLocked = mGame.Content.Load<Texture2D>("Progression//Right_Level_Locked");
            mRightLevelAttempted = mGame.Content.Load<Texture2D>("Progression//Right_Level_Partial");
            mRightLevelAced = mGame.Content.Load<Texture2D>("Progression//Right_Level_Aced");
            mRightLevelUnlocked = mGame.Content.Load<Texture2D>("Progression//Right_Level_Unattempted");
        }

        /// <summary>
        /// Stage 3 loader for credits, progression egg icons and the level-building textures: wall
        /// pieces, ramps, ice, hot coals, slopes and chocolate parts.
        /// </summary>
        private void LoadLevelObjects()
        {
            mCredits_LordaFen = mGame.Content.Load<Texture2D>("Credits//LordaFen_Credits");
            mCredits_Brirelio = mGame.Content.Load<Texture2D>("Credits//Brirelio_Credits");
            mCredits_Node = mGame.Content.Load<Texture2D>("Credits//Node_Credits");
            mCredits_Snacks = mGame.Content.Load<Texture2D>("Credits//SGT_Snacks_64_Credits");    
            mCredits_Evvanex = mGame.Content.Load<Texture2D>("Credits//Evvanex_Credits");


            mHamsterSheet = mGame.Content.Load<Texture2D>("PhysicsObjects//Conveyor_Anim2");
            mMiniEggOutline = mGame.Content.Load<Texture2D>("Progression//EggUnlock");
            mMiniEggCollected = mGame.Content.Load<Texture2D>("Progression//EggLeft");
            mMiniEggGold = mGame.Content.Load<Texture2D>("Progression//EggCollected");

            mWallLeftBevel = mGame.Content.Load<Texture2D>("LevelParts//BrickWall_Bevel_Left");
            mWallRightBevel = mGame.Content.Load<Texture2D>("LevelParts//BrickWall_Bevel_Right");
            mWallDoubleBevel = mGame.Content.Load<Texture2D>("LevelParts//BrickWall_Bevel_Both");

            mWallCornerL = mGame.Content.Load<Texture2D>("LevelParts//Brick_Corner_L");
            mWallCornerR = mGame.Content.Load<Texture2D>("LevelParts//Brick_Corner_R");

            mLeftRamp = mGame.Content.Load<Texture2D>("LevelParts//LeftRamp");
            mRightRamp = mGame.Content.Load<Texture2D>("LevelParts//RightRamp");
            mIceWall = mGame.Content.Load<Texture2D>("LevelParts//Ice_Wall");
            mIceLeftRamp = mGame.Content.Load<Texture2D>("LevelParts//Ice_LeftRamp");
            mIceRightRamp = mGame.Content.Load<Texture2D>("LevelParts//Ice_RightRamp");

            mHotCoals = mGame.Content.Load<Texture2D>("LevelParts//HotCoals");

            mSlope1 = mGame.Content.Load<Texture2D>("LevelParts//Slope_1");
            mSlope2 = mGame.Content.Load<Texture2D>("LevelParts//Slope_2");
            mSlope3 = mGame.Content.Load<Texture2D>("LevelParts//Slope_3");
            mSlope4 = mGame.Content.Load<Texture2D>("LevelParts//Slope_4");
            mSlope5 = mGame.Content.Load<Texture2D>("LevelParts//Slope_5");
            mSlope6 = mGame.Content.Load<Texture2D>("LevelParts//Slope_6");
            mSlope7 = mGame.Content.Load<Texture2D>("LevelParts//Slope_7");
            mSlope8 = mGame.Content.Load<Texture2D>("LevelParts//Slope_8");
            mSlopeFull = mGame.Content.Load<Texture2D>("LevelParts//Slope_Grass");
            mSlope45_R = mGame.Content.Load<Texture2D>("LevelParts//Slope_45");
            mSlope45_L = mGame.Content.Load<Texture2D>("LevelParts//Slope_45_L");
            mSlope225_L_1 = mGame.Content.Load<Texture2D>("LevelParts//Slope_225_Left_1");
            mSlope225_L_2 = mGame.Content.Load<Texture2D>("LevelParts//Slope_225_Left_2");
            mSlope225_R_1 = mGame.Content.Load<Texture2D>("LevelParts//Slope_225_Right_2");
            mSlope225_R_2 = mGame.Content.Load<Texture2D>("LevelParts//Slope_225_Right_1");

            // The asset name matches the one PreLoad gives mWall. The ContentManager caches assets
            // by name, so this returns the same Texture2D instance instead of loading it again.
            mWall1 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall1");
            mWall2 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall2");
            mWall3 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall3");
            mWall4 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall4");
            mWall5 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall5");
            mWall6 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall6");

            mWall8 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall8");
            mWall9 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall9");
            mWall10 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall10");
            mWall11 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall11");
            mWall12 = mGame.Content.Load<Texture2D>("LevelParts//BrickWall12");

            mChocolate_Left_Ramp = mGame.Content.Load<Texture2D>("LevelParts//Ramp_Left_Choc");
            mChocolate_Right_Ramp = mGame.Content.Load<Texture2D>("LevelParts//Ramp_Right_Choc");
            mChocolate_Left_Ramp_Ice = mGame.Content.Load<Texture2D>("LevelParts//Ice_Ramp_Left_Choc");
            mChocolate_Right_Ramp_Ice = mGame.Content.Load<Texture2D>("LevelParts//Ice_Ramp_Right_Choc");
            mChocolate_Ice = mGame.Content.Load<Texture2D>("LevelParts//Chocolate_Ice");
            mChocolate_Wall = mGame.Content.Load<Texture2D>("LevelParts//ChocolateWall");

        }

    }
}
