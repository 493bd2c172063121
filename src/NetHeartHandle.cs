/*
 * Declares heart-beat command ids and a socket id, but its constructor and HandleReciveHeart run
 * no code.
 */
using UnityEngine;
using synevan;

public class NetHeartHandle
{
    private uint m_sendCmdId;
    private uint m_reciveCmdId;
    private int m_socketId;
    public NetHeartHandle(uint sendId)
    {

    }


    public void HandleReciveHeart(System.Object msg)
    {
    }
}
