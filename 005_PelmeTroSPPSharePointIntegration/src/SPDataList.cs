namespace PelmeTro.SPP.SharePoint.Integration
{
    /// <summary>
    /// A record kept by the Engine in a SharePoint list: the list's name and description, and the
    /// property whose value identifies the record.
    /// </summary>
    public interface SPDataList
    {
        string ListName { get; }
        string Description { get; }
        string KeyField { get; }
    }
}
