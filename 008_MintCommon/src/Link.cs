namespace Mint.Common
{
  public class Link
  {
    #region Properties

    //Property to hold the link URL
    private string _linkUrl;
    
    //Property to hold the link Name
    private string _linkName;
    
    public string LinkUrl
    {
      get { return _linkUrl; }
      set { _linkUrl = value; }
    }
    
    public string LinkName
    {
      get { return _linkName; }
      set { _linkName = value; }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Create a hyper link for placing in a top navigation bar.
    /// </summary>
    /// <param name="name">The name of the hyper link.</param>
    /// <param name="URL">The URL to assign to the hyper link, this should start with "http://" or https:// etc..</param>
    public Link(string name, string URL)
    {
      _linkName = name;
      _linkUrl = URL;
    }

    #endregion
  }
}
