namespace FCMNotifications
{
    /// <summary>
    /// Created by MainActivity on every start; it holds nothing.
    /// </summary>
    public class SaveRequests
    {
    }
}
