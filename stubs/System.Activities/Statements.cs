// Stand-in for Windows Workflow Foundation's Sequence and Assign activities.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Activities.Statements
{
    /// <summary>Runs its activities in order, in a scope that adds its variables.</summary>
    [ContentProperty("Activities")]
    public sealed class Sequence : Activity
    {
        public Collection<Activity> Activities { get; } = new Collection<Activity>();

        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        internal override void Execute(ActivityContext context)
        {
            var scope = context.Push(Variables);
            foreach (var activity in Activities)
                activity.Execute(scope);
        }
    }

    public sealed class Assign : Activity
    {
        public OutArgument To { get; set; }

        public InArgument Value { get; set; }

        internal override void Execute(ActivityContext context)
        {
            To.Set(context, Value.Get(context));
        }
    }
}
