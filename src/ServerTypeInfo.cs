//服务器列表
public class ServerTypeInfo
{
    /// <summary>
    /// Plain data holder with no defaults, so TypeName stays null until assigned.
    /// </summary>
    public string TypeName;
    public int TypeValue;
    public int ID;
}
