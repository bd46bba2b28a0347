// Stand-in for Windows Workflow Foundation's WorkflowInvoker: runs a workflow to its end on the
// calling thread.
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.Linq;

namespace System.Activities
{
    public static class WorkflowInvoker
    {
        /// <summary>Runs the workflow with the inputs as its in arguments; returns its out arguments by name.</summary>
        public static IDictionary<string, object> Invoke(Activity workflow, IDictionary<string, object> inputs)
        {
            var arguments = workflow.DeclaredArguments;
            var locations = arguments.Select(a => a.CreateLocation()).ToList();
            foreach (var input in inputs)
            {
                int index = arguments.FindIndex(a => a.Name == input.Key && a.Direction != ArgumentDirection.Out);
                if (index < 0)
                    throw new ArgumentException("The activity has no in argument named '" + input.Key + "'.", nameof(inputs));
                locations[index].Value = input.Value;
            }
            workflow.Execute(new ActivityContext(workflow as ICompiledExpressionRoot, arguments, locations));
            return Enumerable.Range(0, arguments.Count)
                .Where(i => arguments[i].Direction != ArgumentDirection.In)
                .ToDictionary(i => arguments[i].Name, i => locations[i].Value);
        }
    }
}
