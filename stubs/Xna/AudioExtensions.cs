// XNA 3.1 SoundEffect.Play overloads MonoGame lacks, handed on to MonoGame 3.8 with values clamped to its ranges.
// In Microsoft.Xna.Framework because some callers do not import the Audio namespace.
#region Using Statements
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Microsoft.Xna.Framework
{
    public static class AudioExtensions
    {
        extension(SoundEffect lSound)
        {
            public bool Play(float lrVolume)
            {
                return lSound.Play(MathHelper.Clamp(lrVolume, 0, 1), 0, 0);
            }

            public SoundEffectInstance Play(float lrVolume, float lrPitch, float lrPan, bool lbLoop)
            {
                SoundEffectInstance lInstance = lSound.CreateInstance();
                lInstance.Volume = MathHelper.Clamp(lrVolume, 0, 1);
                lInstance.Pitch = MathHelper.Clamp(lrPitch, -1, 1);
                lInstance.Pan = MathHelper.Clamp(lrPan, -1, 1);
                lInstance.IsLooped = lbLoop;
                lInstance.Play();
                return lInstance;
            }
        }
    }
}
