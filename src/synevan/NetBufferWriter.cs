/*
 * A NetBuffer subclass that adds only a pass-through constructor and a shared static DEFAULT
 * instance.
 */
namespace synevan
{
    public class NetBufferWriter : NetBuffer
    {
        public NetBufferWriter(byte[] buff = null) : base(buff)
        {
        }

        public static NetBufferWriter DEFAULT = new NetBufferWriter(null);
    }
}
