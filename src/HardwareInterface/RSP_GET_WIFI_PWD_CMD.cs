/*
 * Declares request and response types that only inherit from HardwareCommandBase.
 */
namespace HardwareInterface
{
    public class REQ_GET_WIFI_PWD_CMD : HardwareCommandBase
    {

    }
    public class RSP_GET_WIFI_PWD_CMD : HardwareCommandBase
    {

    }
}
