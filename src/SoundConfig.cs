/// <summary>
/// Socket connection status codes and a TcpStatus record of id, type and info.
/// </summary>
public enum SOCKET_STATUS {

    NONE = 0,           
    CONNECTING= 1,          
    CONNECT_OK= 2,
    CONNECT_FAIL = 3,
    CONNECT_CLOSE = 4,
}
public struct TcpStatus
{
    public int id;
    public string type;
    public string info;
}
