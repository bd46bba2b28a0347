// Stand-in for the workflow host: invokes GetCustomerDetailsActivity for the customer ID given on the
// command line and prints its outputs.
using System;
using System.Activities;
using System.Collections.Generic;
using CompleteCustomerDetails;

namespace WorkflowHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WorkflowHost.exe CUSTOMER-ID");
                return 2;
            }
            var outputs = WorkflowInvoker.Invoke(new GetCustomerDetailsActivity(), new Dictionary<string, object> { ["CustomerId"] = args[0] });
            foreach (string name in new[] { "CustomerName", "CustomerTitle", "CustomerAddress", "CustomerCountry", "CustomerPhone", "CustomerFax" })
                Console.WriteLine("{0}: {1}", name, outputs[name]);
            return 0;
        }
    }
}
