// Stand-in for Windows Workflow Foundation's C# expressions: the text of each is run by the compiled
// expressions of the root activity (ICompiledExpressionRoot), as the workflow's compiler generated them.
using System.Activities;
using System.Activities.Expressions;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "Microsoft.CSharp.Activities")]

namespace Microsoft.CSharp.Activities
{
    [ContentProperty("ExpressionText")]
    public sealed class CSharpValue<TResult> : Activity<TResult>
    {
        public string ExpressionText { get; set; }

        internal override TResult Evaluate(ActivityContext context) =>
            (TResult)CompiledExpressionInvoker.Invoke(ExpressionText, false, context);
    }

    [ContentProperty("ExpressionText")]
    public sealed class CSharpReference<TResult> : Activity<Location<TResult>>
    {
        public string ExpressionText { get; set; }

        internal override Location<TResult> Evaluate(ActivityContext context) =>
            (Location<TResult>)CompiledExpressionInvoker.Invoke(ExpressionText, true, context);
    }
}

namespace System.Activities.Expressions
{
    public static class CompiledExpressionInvoker
    {
        /// <summary>Runs the expression text through the root's compiled expressions, with the locations in scope.</summary>
        internal static object Invoke(string expressionText, bool isReference, ActivityContext context)
        {
            int expressionId;
            if (context.CompiledRoot == null
                || !context.CompiledRoot.CanExecuteExpression(expressionText, isReference, context.References, out expressionId))
                throw new NotSupportedException("Expression '" + expressionText + "' is not compiled into the root activity for the variables in scope.");
            return context.CompiledRoot.InvokeExpression(expressionId, context.References, context);
        }
    }
}
