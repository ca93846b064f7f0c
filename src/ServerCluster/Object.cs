namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>
    /// The content type that a host hands a list with SelectItems; the list's events carry it on.
    /// </summary>
    public class ItemType
    {
    }

    /// <summary>
    /// The item that a host hands a list with SelectItems; the list's events carry it on.
    /// </summary>
    public class Item
    {
    }
}
