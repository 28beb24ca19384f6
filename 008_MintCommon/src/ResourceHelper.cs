/*
 * Reads an embedded manifest resource from an assembly and returns its whole content as a string.
 * The reader and stream are closed in a finally block. The one-argument overload resolves the
 * assembly that called it. NoInlining keeps GetCallingAssembly from returning the caller's caller.
 * The private constructor leaves only the static members usable.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Mint.Common
{
  public sealed class ResourceHelper
  {
    public static string GetResourceString(Assembly resourceAssembly, string resourcePath)
    {
      string returnValue = String.Empty;
      Stream resourceStream = null;
      StreamReader resourceStreamReader = null;

      try
      {
        // An unknown resource name yields a null stream, and the StreamReader constructor then
        // throws ArgumentNullException.
        resourceStream = resourceAssembly.GetManifestResourceStream(resourcePath);
        resourceStreamReader = new StreamReader(resourceStream);
        returnValue = resourceStreamReader.ReadToEnd();
      }
      finally
      {
        if (resourceStreamReader != null)
        {
          resourceStreamReader.Close();
        }
        if (resourceStream != null)
        {
          // Closing the reader usually closes the stream already, which clears all three flags and
          // skips this second Close.
          if (resourceStream.CanRead || resourceStream.CanWrite || resourceStream.CanSeek)
          {
            resourceStream.Close();
          }
        }
      }
      return returnValue;
    }

    /// <summary>
    /// A helper function for using the calling assembly.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetResourceString(string resourcePath)
    {
      return GetResourceString(Assembly.GetCallingAssembly(), resourcePath);
    }

    private ResourceHelper()
    { }
  }
}
