/*
 * Defines an empty request type and a response type that sends itself through Message.Send as
 * RSP_FIRMWARE_SENDBIN_CMD.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_FIRMWARE_SENDBIN_CMD : HardwareCommandBase
    {

    }
    public class RSP_FIRMWARE_SENDBIN_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_FIRMWARE_SENDBIN_CMD>(this);
        }
    }
}
