/*
 * Pairs an empty request with a response that publishes itself via Message.Send from a sealed
 * override.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_LED_FREQ_CMD : HardwareCommandBase
    {

    }

    public class RSP_LED_FREQ_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_LED_FREQ_CMD>(this);
        }
    }
}
