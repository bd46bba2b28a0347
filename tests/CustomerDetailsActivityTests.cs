/*
 * Checks the customer-details workflow activity against a local Northwind server. Invoke opens a
 * loopback listener and starts NorthwindServer on it. It then points the process-wide default web
 * proxy at that listener and runs the activity with WorkflowInvoker. The tests read the returned
 * output dictionary.
 */
using System.Activities;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using CompleteCustomerDetails;
using Northwind;
using Xunit;

namespace QuataTor.Tests
{
    /// <summary>The process-wide web proxy points at the Northwind stand-in, so nothing else runs meanwhile.</summary>
    [CollectionDefinition("Northwind", DisableParallelization = true)]
    public class NorthwindCollection
    {
    }

    [Collection("Northwind")]
    public class CustomerDetailsActivityTests
    {
        private static IDictionary<string, object> Invoke(string customerId)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            NorthwindServer.Start(listener);
            // The previous proxy is saved so the finally block can restore it even if the workflow
            // throws.
            var proxy = WebRequest.DefaultWebProxy;
            try
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                return WorkflowInvoker.Invoke(new GetCustomerDetailsActivity(), new Dictionary<string, object> { ["CustomerId"] = customerId });
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }

        [Fact]
        public void OutputsAreTheCustomersDetails()
        {
            var outputs = Invoke("ANATR");

            Assert.Equal("Ana Trujillo", outputs["CustomerName"]);
            Assert.Equal("Owner", outputs["CustomerTitle"]);
            Assert.Equal("Avda. de la Constitución 2222", outputs["CustomerAddress"]);
            Assert.Equal("Mexico", outputs["CustomerCountry"]);
            Assert.Equal("(5) 555-4729", outputs["CustomerPhone"]);
            Assert.Equal("(5) 555-3745", outputs["CustomerFax"]);
        }

        [Fact]
        public void UnknownCustomerLeavesTheOutputsEmpty()
        {
            var outputs = Invoke("NOONE");

            // An unknown id still yields all six output arguments, and every one of them is null.
            Assert.Equal(6, outputs.Count);
            Assert.All(outputs.Values, Assert.Null);
        }
    }
}
