/// <summary>
/// iOS push client whose fixed non-empty token lets SubmitToken post at once; DeviceStart does
/// nothing.
/// </summary>
public class IosClient : PushClient
{
    public override string submitPlatform
    {
        get { return "ios"; }
    }

    public override string DeviceToken
    {
        get { return "ABCDEF"; }
    }

    public override void DeviceStart() {
        
    }

}
