/*
 * Declares a request and response pair that add nothing to HardwareCommandBase.
 */
namespace HardwareInterface
{
    public class REQ_FIRMWARE_STARTUPDATE_CMD : HardwareCommandBase
    {

    }
    public class RSP_FIRMWARE_STARTUPDATE_CMD : HardwareCommandBase
    {

    }
}
