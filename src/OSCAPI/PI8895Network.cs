/// <summary>
/// The camera link: holds the device the user picked (its address builds the file and thumbnail
/// URLs, its name the busy notice).
/// </summary>
public class PI8895Network
{
    public static PI8895Network mInstance = new PI8895Network();

    public OSCAPI.Camera.searchDevice.Results _SelectedDevice;
}
