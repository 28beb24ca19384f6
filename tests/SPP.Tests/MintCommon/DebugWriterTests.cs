/*
 * Checks that the shared DebugWriter appends time-stamped lines to its default output file inside
 * a FakeWebApp.
 */
using System.IO;
using Mint.Common;
using SPP.Tests.Support;
using Xunit;

namespace SPP.Tests.MintCommon
{
    [Collection(WebContextCollection.Name)]
    public class DebugWriterTests
    {
        [Fact]
        public void AppendsTimeStampedLinesToItsFileInTheWebApplication()
        {
            using (var app = new FakeWebApp())
            {
                string file = app.Write(DebugWriter.DEFAULT_OUTPUT, "earlier\n");

                DebugWriter.Instance.Write("plain");
                DebugWriter.Instance.Write("{0} of {1}", 1, 2);
                DebugWriter.Instance.EmptyLine();
                // The file is read only after Dispose. The "earlier" line must still come first,
                // which shows the writer appends rather than overwrites.
                DebugWriter.Instance.Dispose();

                string[] lines = File.ReadAllLines(file);
                Assert.Equal(4, lines.Length);
                Assert.Equal("earlier", lines[0]);
                // Each time stamp ends in a dot and one to three digits, followed by ": " and the
                // message. EmptyLine writes a blank line.
                Assert.Matches(@"^\S.*\.\d{1,3}: plain$", lines[1]);
                Assert.Matches(@"^\S.*\.\d{1,3}: 1 of 2$", lines[2]);
                Assert.Equal("", lines[3]);
            }
        }
    }
}
