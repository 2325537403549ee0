// Stand-in for Xbox LIVE networking, with no network: a session search never completes (and would find none),
// a created or joined session holds the one local gamer and no remote gamers, and data is never available.
#region Using Statements
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
#endregion

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        PlayerMatch = 2,
    }

    public class NetworkSessionProperties
    {
    }

    public class NetworkSession
    {
        NetworkSession()
        {
            LocalGamers = new GamerCollection<LocalNetworkGamer>(new List<LocalNetworkGamer> { new LocalNetworkGamer() });
            RemoteGamers = new GamerCollection<NetworkGamer>(new List<NetworkGamer>());
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; }
        public bool AllowJoinInProgress { get; set; }
        public bool AllowHostMigration { get; set; }

        /// <summary>
        /// Does nothing, unlike XNA, where Update sends and receives pending network data and
        /// raises the session's events.
        /// </summary>
        public void Update()
        {
        }

        public static IAsyncResult BeginFind(NetworkSessionType lType, int lnMaxLocalGamers, NetworkSessionProperties lProperties, AsyncCallback lCallback, object lState)
        {
            // The result is never completed and lCallback is never invoked, unlike XNA, where the
            // search finishes and calls the callback.
            return new Result(false, lState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult lResult)
        {
            return new AvailableNetworkSessionCollection();
        }

        public static IAsyncResult BeginCreate(NetworkSessionType lType, int lnMaxLocalGamers, int lnMaxGamers, AsyncCallback lCallback, object lState)
        {
            // Completes at once and invokes lCallback before returning, whereas in XNA creating a
            // session runs asynchronously.
            return Completed(lCallback, lState);
        }

        public static NetworkSession EndCreate(IAsyncResult lResult)
        {
            return new NetworkSession();
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession lSession, AsyncCallback lCallback, object lState)
        {
            return Completed(lCallback, lState);
        }

        public static NetworkSession EndJoin(IAsyncResult lResult)
        {
            return new NetworkSession();
        }

        static IAsyncResult Completed(AsyncCallback lCallback, object lState)
        {
            IAsyncResult lResult = new Result(true, lState);
            lCallback?.Invoke(lResult);
            return lResult;
        }

        class Result : IAsyncResult
        {
            public Result(bool lbCompleted, object lState)
            {
                IsCompleted = lbCompleted;
                AsyncState = lState;
                AsyncWaitHandle = new ManualResetEvent(lbCompleted);
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; }
            public bool CompletedSynchronously => IsCompleted;
            public bool IsCompleted { get; }
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : NetworkGamer
    {
        internal GamerCollection(IList<T> lGamers) : base(lGamers)
        {
        }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection() : base(new List<AvailableNetworkSession>())
        {
        }
    }

    public class AvailableNetworkSession
    {
        AvailableNetworkSession()
        {
        }

        public int OpenPublicGamerSlots { get; }
        public int CurrentGamerCount { get; }
    }
}
