/*
 * Declares request and response types with no members beyond their HardwareCommandBase
 * inheritance.
 */
namespace HardwareInterface
{
    public class REQ_FIRMWARE_UPDATE_CMD : HardwareCommandBase
    {

    }
    public class RSP_FIRMWARE_UPDATE_CMD : HardwareCommandBase
    {

    }
}
