// Stand-in for the Windows Workflow Foundation runtime: activities run one after another on the
// calling thread; each runs in an ActivityContext that holds the locations of the arguments and
// variables in scope, in the order the compiled expressions expect them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Activities.XamlIntegration;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.Statements")]

namespace System.Activities
{
    public class Activity
    {
        /// <summary>The arguments declared by the activity's XAML (x:Members), in declaration order.</summary>
        internal List<RuntimeArgument> DeclaredArguments { get; } = new List<RuntimeArgument>();

        /// <summary>The activity tree that does this activity's work, as loaded from its XAML.</summary>
        protected internal virtual Func<Activity> Implementation { get; set; }

        internal virtual void Execute(ActivityContext context)
        {
            Implementation?.Invoke()?.Execute(context);
        }
    }

    public abstract class Activity<TResult> : Activity
    {
        internal abstract TResult Evaluate(ActivityContext context);
    }

    public abstract class CodeActivity : Activity
    {
        protected abstract void Execute(CodeActivityContext context);

        internal override void Execute(ActivityContext context)
        {
            Execute(new CodeActivityContext(context));
        }
    }

    public class ActivityContext
    {
        private readonly List<LocationReference> _references;
        private readonly List<Location> _locations;

        internal ActivityContext(ICompiledExpressionRoot compiledRoot, IEnumerable<LocationReference> references, IEnumerable<Location> locations)
        {
            CompiledRoot = compiledRoot;
            _references = references.ToList();
            _locations = locations.ToList();
        }

        internal ActivityContext(ActivityContext scope)
        {
            CompiledRoot = scope.CompiledRoot;
            _references = scope._references;
            _locations = scope._locations;
        }

        /// <summary>The root activity whose compiled expressions this context's expressions run through.</summary>
        internal ICompiledExpressionRoot CompiledRoot { get; }

        /// <summary>What is in scope: outer scopes first.</summary>
        internal IList<LocationReference> References => _references;

        /// <summary>A context whose scope adds new locations for the variables.</summary>
        internal ActivityContext Push(IEnumerable<Variable> variables) =>
            new ActivityContext(CompiledRoot, _references.Concat(variables), _locations.Concat(variables.Select(v => v.CreateLocation())));

        internal Location GetLocation(LocationReference reference)
        {
            int index = _references.LastIndexOf(reference);
            if (index < 0)
                throw new InvalidOperationException("'" + reference.Name + "' is not in scope.");
            return _locations[index];
        }
    }

    public class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(ActivityContext scope) : base(scope)
        {
        }
    }

    public abstract class Location
    {
        public object Value
        {
            get { return ValueCore; }
            set { ValueCore = value; }
        }

        protected abstract object ValueCore { get; set; }
    }

    public class Location<T> : Location
    {
        private T _value;

        public virtual new T Value
        {
            get { return _value; }
            set { _value = value; }
        }

        protected override object ValueCore
        {
            get { return Value; }
            set { Value = (T)value; }
        }
    }

    public abstract class LocationReference
    {
        internal LocationReference(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public Type Type { get; }

        internal Location CreateLocation() => (Location)Activator.CreateInstance(typeof(Location<>).MakeGenericType(Type));
    }

    public abstract class Variable : LocationReference
    {
        internal Variable(Type type) : base(null, type)
        {
        }
    }

    public sealed class Variable<T> : Variable
    {
        public Variable() : base(typeof(T))
        {
        }
    }

    public enum ArgumentDirection
    {
        In,
        Out,
        InOut,
    }

    public sealed class RuntimeArgument : LocationReference
    {
        public RuntimeArgument(string name, Type argumentType, ArgumentDirection direction) : base(name, argumentType)
        {
            Direction = direction;
        }

        public ArgumentDirection Direction { get; }
    }

    public abstract class Argument
    {
        public abstract Type ArgumentType { get; }

        public object Get(ActivityContext context) => GetCore(context);

        public void Set(ActivityContext context, object value) => SetCore(context, value);

        /// <summary>
        /// Reading an out argument throws here, while Workflow Foundation's Get reads any argument.
        /// </summary>
        internal virtual object GetCore(ActivityContext context) => throw new InvalidOperationException("An out argument cannot be read.");

        internal virtual void SetCore(ActivityContext context, object value) => throw new InvalidOperationException("An in argument cannot be set.");
    }

    public abstract class InArgument : Argument
    {
    }

    [ContentProperty("Expression")]
    public sealed class InArgument<T> : InArgument
    {
        public override Type ArgumentType => typeof(T);

        public Activity<T> Expression { get; set; }

        public new T Get(ActivityContext context) => Expression == null ? default(T) : Expression.Evaluate(context);

        internal override object GetCore(ActivityContext context) => Get(context);
    }

    public abstract class OutArgument : Argument
    {
    }

    [ContentProperty("Expression")]
    public sealed class OutArgument<T> : OutArgument
    {
        public override Type ArgumentType => typeof(T);

        public Activity<Location<T>> Expression { get; set; }

        public void Set(ActivityContext context, T value)
        {
            if (Expression != null)
                Expression.Evaluate(context).Value = value;
        }

        internal override void SetCore(ActivityContext context, object value) => Set(context, (T)value);
    }
}
