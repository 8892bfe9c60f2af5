//服务器列表
public class ServerInfo
{
    public int ID;
    public string serverName="";
//服务器IP地址
    public string IP="";
    public int port;
    public int state;
    public bool isGift;
    public bool isNew;
    public int rolenamePort = 0;//寻根服端口



    public ServerInfo() { }

    /// <summary>
    /// Only id, name, ip and port are required; state defaults to 0, both flags to false and
    /// rolenamePort to 0.
    /// </summary>
    public ServerInfo(int _id, string _name, string _ip, int _port, int _state = 0, bool _gift = false, bool _new = false, int _rolenamePort = 0)
    {
        this.ID = _id;
        serverName = _name;
        IP = _ip;
        port = _port;
        state = _state;
        isGift = _gift;
        isNew = _new;
        rolenamePort = _rolenamePort;
    }

    /// <summary>
    /// Puts every field back to the values a parameterless instance starts with.
    /// </summary>
    public void Reset()
    {
        ID = 0;
        serverName = "";
        IP = "";
        port = 0;
        state = 0;
        rolenamePort = 0;//寻根服端口
        isGift = false;
        isNew = false;
    }

    /// <summary>
    /// Overwrites all eight fields from info so an existing instance can be reused; a null info
    /// throws.
    /// </summary>
    public void SetValue(ServerInfo info)
    {
        ID = info.ID;
        serverName = info.serverName;
        IP = info.IP;
        port = info.port;
        state = info.state;
        isGift = info.isGift;
        isNew = info.isNew;
        rolenamePort = info.rolenamePort;
    }

    public string PrintInfo()
    {
        return "(" + IP + " : " + port + ")";
    }
}
