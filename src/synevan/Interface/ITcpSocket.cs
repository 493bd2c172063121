/*
 * Contract for a TCP client identified by Id: connecting, reconnecting, sending bytes, heartbeat
 * handling and closing.
 */
using System.Net.Sockets;
using System.Timers;

namespace synevan.Interface
{
    public interface ITcpSocket
    {
        int Id { get; }
        bool Connected { get;}

        void Connect(string host, int port);
        void ReConnect();
        void HandleHeart(object msg);
        int Send(byte[] data);
        void Close();
        void ReciverHallHeart(object msg);
    }
}
