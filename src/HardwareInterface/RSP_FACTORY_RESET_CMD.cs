/*
 * Pairs an empty request type with a response that, from a sealed override, publishes itself
 * through Message.Send under its own class.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_FACTORY_RESET_CMD : HardwareCommandBase
    {

    }
    public class RSP_FACTORY_RESET_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_FACTORY_RESET_CMD>(this);
        }
    }
}
