/*
 * Declares request and response types with nothing added to HardwareCommandBase.
 */
namespace HardwareInterface
{
    public class REQ_SET_WIFI_PWD_CMD : HardwareCommandBase
    {

    }
    public class RSP_SET_WIFI_PWD_CMD : HardwareCommandBase
    {

    }
}
