/*
 * Pairs an empty request type with a response that sends itself through Message.Send under its
 * concrete class.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_GET_CONFIG_CMD : HardwareCommandBase
    {

    }
    public class RSP_GET_CONFIG_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_GET_CONFIG_CMD>(this);
        }
    }
}
