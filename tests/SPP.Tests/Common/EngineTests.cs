/*
 * Saves a record through Engine and reads it back by its key field, checking that long, short,
 * decimal and float values keep both their value and their type.
 */
using System;
using System.IO;
using System.Web;
using PelmeTro.SPP.SharePoint.Integration;
using SPP.Tests.Support;
using Xunit;

namespace SPP.Tests.Common
{
    [Collection(WebContextCollection.Name)]
    public class EngineTests : IDisposable
    {
        public class Measure : SPDataList
        {
            public string Key { get; set; }
            public long Big { get; set; }
            public short Small { get; set; }
            public decimal Price { get; set; }
            public float Ratio { get; set; }
            public string ListName { get { return "Tests:Measures"; } }
            public string Description { get { return "Numbers of every width"; } }
            public string KeyField { get { return "Key"; } }
        }

        /// <summary>
        /// Each test gets its own HttpContext for a local address. Dispose clears it so that later
        /// tests in the same xUnit collection, which run one at a time, start with no context.
        /// </summary>
        public EngineTests()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void NumbersOfEveryWidthReadBackAsSaved()
        {
            // A fresh GUID key keeps this record apart from any record saved by earlier runs.
            string key = Guid.NewGuid().ToString();
            Engine.Create().Save<Measure>(new Measure { Key = key, Big = 7, Small = 3, Price = 12, Ratio = 4 });

            Measure read = Engine.Create().readRecord<Measure>("Key", key);

            // Boxed values compare equal only when their types match. A number read back at the
            // wrong width, such as an int for Big, fails even when the value is the same.
            Assert.Equal(new object[] { key, 7L, (short)3, 12m, 4f }, new object[] { read.Key, read.Big, read.Small, read.Price, read.Ratio });
        }
    }
}
