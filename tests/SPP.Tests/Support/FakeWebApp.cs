using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace SPP.Tests.Support
{
    /// <summary>
    /// Tests that set or rely on HttpContext.Current, or that make System.Web load its configuration
    /// (a SoapHttpClientProtocol does), run in this collection, alone; xunit runs it after the
    /// parallel collections. Under Mono, after either, ConfigurationManager.AppSettings no longer
    /// reads the test assembly's App.config, so tests that read App.config settings stay out of it.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WebContextCollection
    {
        public const string Name = "WebContext";
    }

    /// <summary>
    /// Puts the test inside a web application rooted at a temporary folder, so that
    /// HttpContext.Current.Server.MapPath works. Under Mono, MapPath needs a worker request and the
    /// application paths in the AppDomain data (a context built from a bare HttpRequest maps every
    /// path to null), so this uses the hosted SimpleWorkerRequest constructor after setting them.
    /// </summary>
    public sealed class FakeWebApp : IDisposable
    {
        private static readonly Lazy<string> AppRoot = new Lazy<string>(() =>
        {
            string root = Path.Combine(Path.GetTempPath(), "spp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            AppDomain.CurrentDomain.SetData(".appPath", root + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            return root;
        });

        public FakeWebApp()
        {
            Root = AppRoot.Value;
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
        }

        /// <summary>The physical folder that "~/" and "/" map to.</summary>
        public string Root { get; private set; }

        public string Write(string relativePath, string content)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }
    }
}
