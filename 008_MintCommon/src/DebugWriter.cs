/*
 * Appends lines to a text file under the web application, reached through one lazily created
 * shared instance. The Instance getter builds a new writer when none exists or when Dispose has
 * cleared the current writer, so the file is reopened in append mode. Each non-empty message is
 * prefixed with the current time, and writes lock the instance so that concurrent requests do not
 * interleave.
 */
using System;
using System.IO;
using System.Web;

namespace Mint.Common
{
  public class DebugWriter : IDisposable
  {
    private static DebugWriter _instance = null;
    private static readonly object _instanceLock = new object();

    public static DebugWriter Instance
    {
      get
      {
        lock (_instanceLock)
        {
          // A null writer means Dispose ran, so the old object cannot write any more and is
          // replaced.
          if ((_instance == null) || (_instance._contentWriter == null))
          {
            _instance = new DebugWriter();
          }
          return _instance;
        }
      }
    }

    public const string DEFAULT_OUTPUT = "Test/Test.txt";

    private DebugWriter()
      : this(DEFAULT_OUTPUT)
    {
    }

    private string _filePath = string.Empty;

    private DebugWriter(string filePath)
    {
      _filePath = filePath;
      // MapPath resolves the relative path against the application root, so construction needs a
      // current HTTP request.
      _contentWriter = System.IO.File.AppendText(
        HttpContext.Current.Server.MapPath(filePath));
    }

    public void EmptyLine()
    {
      InternalWrite(string.Empty);
    }

    public void Write(string message)
    {
      InternalWrite(message);
    }

    public void Write(string format, params object[] values)
    {
      InternalWrite(string.Format(format, values));
    }

    private void InternalWrite(string message)
    {
      // Empty messages get no timestamp, which is how EmptyLine produces a blank line.
      if (message.Length > 0)
      {
        // Milliseconds are not padded, so 5 ms prints as ".5".
        message = DateTime.Now.ToString() + "." +
          DateTime.Now.Millisecond.ToString() + ": " + message;
      }
      lock (this)
      {
        _contentWriter.WriteLine(message);
      }
    }

    private StreamWriter _contentWriter = null;

    public void Dispose()
    {
      lock (this)
      {
        if (_contentWriter != null)
        {
          if (_contentWriter.BaseStream.CanWrite) 
          {
            _contentWriter.Flush();
            _contentWriter.Close();
            _contentWriter = null;
          }
        }
      }
    }
  }
}
