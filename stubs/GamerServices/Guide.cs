// Stand-in for the Xbox LIVE Guide (sign-in, marketplace, storage-device selector): the game runs as an unpaid
// trial, the marketplace shows nothing, and the storage-device selector completes at once with a StorageDevice.
#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex lPlayer)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex lPlayer, AsyncCallback lCallback, object lState)
        {
            IAsyncResult lResult = new CompletedResult(lState);
            lCallback?.Invoke(lResult);
            return lResult;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult lResult)
        {
            return new StorageDevice();
        }

        class CompletedResult : IAsyncResult
        {
            public CompletedResult(object lState)
            {
                AsyncState = lState;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }
    }
}
