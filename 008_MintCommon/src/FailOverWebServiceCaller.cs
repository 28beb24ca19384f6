/*
 * Calls a named method on a SOAP client proxy through reflection and repeats the call until it
 * counts as successful or the attempt limit is reached. The proxy, method name and arguments come
 * from the constructor or the setters. CallWebMethod validates them, then loops, and records in
 * InvokeCount how many attempts its latest run made. A call succeeds when it does not throw and,
 * if NonNullReturnExpected is set, returns non-null. When every attempt fails, the last caught
 * exception is rethrown. If no attempt threw, an ApplicationException is thrown instead.
 */
using System;
using System.Web.Services.Protocols;
using System.Reflection;

namespace Mint.Common
{
  public class FailOverWebServiceCaller
  {
    private const int DefaultMaxMethodCallCount = 5;

    #region Properties

    private SoapHttpClientProtocol _webService = null;
    private string _webMethod = null; 
    private object[] _methodParameters = null;
    private int _maxMethodCallCount = 0;
    private bool _nonNullExpected = false;
    /// <summary>
    /// Reset at the start of each CallWebMethod run, so it describes only the most recent run.
    /// </summary>
    private int _invokeCount = 0;

    public int InvokeCount
    {
      get
      {
        return _invokeCount;
      }
    }

    public bool NonNullReturnExpected
    {
      get
      {
        return _nonNullExpected;
      }
      set
      {
        _nonNullExpected = value;
      }
    }

    public int MaxMethodCallCount
    {
      get
      {
        return _maxMethodCallCount;
      }
      set
      {
        _maxMethodCallCount = value;
      }
    }
    public SoapHttpClientProtocol WebService
    {
      get
      {
        return _webService;
      }
      set
      {
        _webService = value;
      }
    }
    public string WebMethod
    {
      get
      {
        return _webMethod;
      }
      set
      {
        _webMethod = value;
      }
    }
    public object[] MethodParameters
    {
      get
      {
        return _methodParameters;
      }
      set
      {
        _methodParameters = value;
      }
    }

    #endregion

    public FailOverWebServiceCaller()
      : this(null, null, null)
    {
    }

    public FailOverWebServiceCaller(SoapHttpClientProtocol webService, string methodName,
      object[] methodParameters)
    {
      _webService = webService;
      _webMethod = methodName;
      _methodParameters = methodParameters;
      _maxMethodCallCount = DefaultMaxMethodCallCount;
      _nonNullExpected = false;
    }

    /// <summary>
    /// Calls the web service method. If the web service method throws an exception, it is then
    /// automatically called again. This is several times, until successful or the Maximum 
    /// number of calls has been reached. If none of the calls suceed, the execption is retrown.
    /// </summary>
    public object CallWebMethod()
    {
      _invokeCount = 0;

      #region Validation

      if (WebService == null)
      {
        throw new ArgumentNullException("WebService");
      }
      if (WebMethod == null)
      {
        throw new ArgumentNullException("WebMethod");
      }

      Type webServiceType = WebService.GetType();
      // Lookup is by name only. An overloaded method name makes reflection throw
      // AmbiguousMatchException, and a missing name returns null.
      MethodInfo method = webServiceType.GetMethod(WebMethod);

      if (method == null) // method does not exist
      {
        throw new ArgumentException("The specified web method name does not exist " +
          "in the provided web service.", "WebMethod");
      }

      // A void method returns null from Invoke, so it is treated as successful whatever
      // NonNullReturnExpected says.
      bool returnsVoid = method.ReturnType.Equals(typeof(void));

      ParameterInfo[] parameterInfo = method.GetParameters();
      // The count check is skipped when MethodParameters is null, which Invoke takes as an empty
      // argument list.
      if ((parameterInfo != null) && (MethodParameters != null))
      {
        if (parameterInfo.Length != MethodParameters.Length)
        {
          throw new System.InvalidOperationException("The provided method parameter value " +
            "count does match the expected parameter count.");
        }
      }

      #endregion

      Exception methodInvocationException = null;
      bool isSuccessful = false;
      object returnObject = null;
      // Example: with the limit at 5, if the first three calls throw and the fourth returns, the
      // loop stops with InvokeCount 4. A limit of zero or less runs no attempts and ends in the
      // ApplicationException.
      while ((isSuccessful == false) && (_invokeCount < MaxMethodCallCount))
      {
        Console.WriteLine("--");
        _invokeCount++;
        try
        {
          // Exceptions raised by the service method itself arrive wrapped in
          // TargetInvocationException.
          returnObject = method.Invoke(WebService, this.MethodParameters);
          if (returnsVoid || ((NonNullReturnExpected == false) || (returnObject != null)))
          {
            isSuccessful = true;
          }
        }
        catch (Exception e)
        {
          // Only the latest exception is kept, and a later non-throwing null result does not clear
          // it.
          methodInvocationException = e;
        }
      }
      if (isSuccessful == false)
      {
        if (methodInvocationException != null)
        {
          throw methodInvocationException;
        }
        else
        {
          throw new System.ApplicationException("The web service did not execute " +
            "successfully, but did not raise an exception. This may be caused by the " +
            "\"NonNullReturnExpected\" property being set to \"True\".");
        }
      }
      return returnObject;
    }
  }
}
