// Stand-in for Xbox LIVE gamers and packets, with no network (see NetworkSession): sending does nothing and
// no data ever arrives. Packets are plain binary writers/readers over memory.
#region Using Statements
using System.IO;
#endregion

namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions
    {
        InOrder = 2,
    }

    public class NetworkGamer
    {
        internal NetworkGamer()
        {
        }

        public string Gamertag { get; } = "Player";
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer()
        {
        }

        public bool IsDataAvailable
        {
            get { return false; }
        }

        public void SendData(PacketWriter lData, SendDataOptions lOptions, NetworkGamer lRecipient)
        {
        }

        public int ReceiveData(PacketReader lData, out NetworkGamer lSender)
        {
            lSender = null;
            return 0;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream())
        {
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream())
        {
        }
    }
}
