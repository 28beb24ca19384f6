using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Mint.Common.Security
{
  /// <summary>
  /// Impersonation allows one user to logon on behalf of another user ie. logon 
  /// as administrator and impersonate as web user.
  /// </summary>
  public class Impersonation
  {
    #region Properties

    private string _username = string.Empty;
    private string _password = string.Empty;
    private string _domain = string.Empty;
    private WindowsImpersonationContext _impersonationContext = null;

    public string UserName
    {
      get { return _username; }
    }

    public string Domain
    {
      get { return _domain; }
    }

    #endregion

    #region DLL Imports

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool LogonUser(
      String lpszUsername, 
      String lpszDomain, 
      String lpszPassword, 
      int dwLogonType, 
      int dwLogonProvider, 
      ref IntPtr phToken
    ); 
          
    [DllImport("kernel32.dll", CharSet=CharSet.Auto)] 
    private extern static bool CloseHandle(IntPtr handle);	

    #endregion

    #region Constructor

    /// <summary>
    /// Impersonation constructor
    /// </summary>
    /// <param name="username">username that you want to user to be</param>
    /// <param name="domain">network domain</param>
    /// <param name="password">password for that user</param>
    public Impersonation(string username, string domain, string password)
    {
      _username = username;
      _domain = domain;
      _password = password;      
    }

    #endregion

    #region Private Methods

    private WindowsIdentity Logon()
    {
      //initialize tokens
      IntPtr pExistingTokenHandle = IntPtr.Zero;

      bool logonSuccessful = LogonUser(
        _username, 
        _domain,
        _password,
        3, 
        0, 
        ref pExistingTokenHandle
     );

      if(logonSuccessful == false)
      {
        int retval = Marshal.GetLastWin32Error();
        throw new System.Security.SecurityException("User logon failed. Error Number: " + retval);    
      }

      WindowsIdentity winIdentity = new WindowsIdentity(pExistingTokenHandle);
      CloseHandle(pExistingTokenHandle);
      return winIdentity;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initiate the impersonation
    /// </summary>
    public void Impersonate()
    {
      _impersonationContext = Logon().Impersonate();
    }

    /// <summary>
    /// Undo the impersonation
    /// </summary>
    public void Undo()
    {
      if (_impersonationContext != null)
      {
        _impersonationContext.Undo();
      }
    }

    #endregion
  }
}
