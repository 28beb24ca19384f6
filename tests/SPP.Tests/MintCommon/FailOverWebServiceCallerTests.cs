/*
 * Drives the retrying web-method caller against a SOAP client subclass whose Echo fails a set
 * number of times. The tests cover success after retries, the call limit, a null result treated as
 * a failure, and methods refused before any call is made.
 */
using System;
using System.Net;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using Mint.Common;
using SPP.Tests.Support;
using Xunit;

namespace SPP.Tests.MintCommon
{
    [Collection(WebContextCollection.Name)]
    public class FailOverWebServiceCallerTests
    {
        [WebServiceBinding]
        public class FlakyService : SoapHttpClientProtocol
        {
            public int FailuresLeft;
            public int Calls;

            public string Echo(string text)
            {
                Calls++;
                // Post-decrement: with FailuresLeft at 4, calls 1 to 4 throw "failure 1" to
                // "failure 4", and call 5 returns the text.
                if (FailuresLeft-- > 0) throw new WebException("failure " + Calls);
                return text;
            }

            public string Nothing()
            {
                Calls++;
                return null;
            }
        }

        [Fact]
        public void CallsAgainUntilTheMethodSucceeds()
        {
            var service = new FlakyService { FailuresLeft = 4 };
            var caller = new FailOverWebServiceCaller(service, "Echo", new object[] { "hi" });

            // Four failures followed by a success means the default limit allows at least five
            // calls. InvokeCount counts every attempt.
            Assert.Equal("hi", caller.CallWebMethod());
            Assert.Equal(5, service.Calls);
            Assert.Equal(5, caller.InvokeCount);
        }

        [Fact]
        public void RethrowsTheLastFailureWhenTheCallsRunOut()
        {
            var service = new FlakyService { FailuresLeft = 10 };
            var caller = new FailOverWebServiceCaller(service, "Echo", new object[] { "hi" }) { MaxMethodCallCount = 3 };

            // The method is invoked through reflection, so the last WebException arrives wrapped.
            // Its message shows that the failure from the third call is the one rethrown.
            var e = Assert.Throws<TargetInvocationException>(() => caller.CallWebMethod());
            Assert.Equal("failure 3", e.InnerException.Message);
            Assert.Equal(3, service.Calls);
        }

        [Fact]
        public void NullResultCountsAsFailureWhenANonNullResultIsExpected()
        {
            var service = new FlakyService();
            var caller = new FailOverWebServiceCaller(service, "Nothing", null) { NonNullReturnExpected = true, MaxMethodCallCount = 2 };

            // Nothing never throws but always returns null, so both allowed calls are used up
            // before ApplicationException is thrown.
            Assert.Throws<ApplicationException>(() => caller.CallWebMethod());
            Assert.Equal(2, service.Calls);
        }

        [Theory]
        [InlineData(null, 1, typeof(ArgumentNullException))]
        [InlineData("Missing", 1, typeof(ArgumentException))]
        [InlineData("Echo", 2, typeof(InvalidOperationException))]
        public void RefusesAMethodItCannotCallWithoutCallingIt(string method, int parameterCount, Type refusal)
        {
            var service = new FlakyService();
            // new object[n] gives n null arguments. A null name, an unknown name and a wrong
            // argument count for Echo must each be refused before any service method runs.
            var caller = new FailOverWebServiceCaller(service, method, new object[parameterCount]);

            Assert.Throws(refusal, () => caller.CallWebMethod());
            Assert.Equal(0, service.Calls);
        }
    }
}
