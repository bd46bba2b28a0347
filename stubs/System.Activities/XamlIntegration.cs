// Stand-in for Windows Workflow Foundation's XAML integration: the compiled-expression contract, the
// data contexts that the generated expression code derives from, and the loading of an activity's
// embedded XAML (read with System.Xml, since Mono's System.Xaml cannot build generic types).
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Activities.XamlIntegration
{
    public interface ICompiledExpressionRoot
    {
        bool CanExecuteExpression(string expressionText, bool isReference, IList<LocationReference> locations, out int expressionId);

        object InvokeExpression(int expressionId, IList<LocationReference> locations, ActivityContext activityContext);
    }

    /// <summary>Reads and writes the locations in scope by their position, for the generated expression code.</summary>
    public abstract class CompiledDataContext : Expressions.CompiledDataContext
    {
        private readonly IList<Location> _locations;

        protected CompiledDataContext(IList<LocationReference> locationReferences, ActivityContext activityContext)
        {
            _locations = locationReferences.Select(activityContext.GetLocation).ToList();
        }

        protected CompiledDataContext(IList<Location> locations)
        {
            _locations = locations;
        }

        /// <summary>A context for building expression trees only: it has no values.</summary>
        protected CompiledDataContext(IList<LocationReference> locationReferences)
        {
        }

        protected object GetVariableValue(int index) => _locations[index].Value;

        protected void SetVariableValue(int index, object value) => _locations[index].Value = value;

        /// <summary>Values are read and written through their locations directly, so there is no copy to refresh.</summary>
        protected virtual void GetValueTypeValues()
        {
        }

        protected virtual void SetValueTypeValues()
        {
        }

        protected Expression RewriteExpressionTree(Expression originalExpression) => originalExpression;

        public Location<T> GetLocation<T>(Func<T> getMethod, Action<T> setMethod, int expressionId, Activity compiledRootActivity, ActivityContext activityContext) =>
            GetLocation(getMethod, setMethod);

        public Location<T> GetLocation<T>(Func<T> getMethod, Action<T> setMethod) => new ExpressionLocation<T>(getMethod, setMethod);

        private sealed class ExpressionLocation<T> : Location<T>
        {
            private readonly Func<T> _get;
            private readonly Action<T> _set;

            internal ExpressionLocation(Func<T> get, Action<T> set)
            {
                _get = get;
                _set = set;
            }

            public override T Value
            {
                get { return _get(); }
                set { _set(value); }
            }
        }
    }

    public static class ActivityXamlServices
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Loads the activity's XAML, the resource "{type name}.g.xaml" of its assembly: x:Members
        /// become its arguments and the body its implementation.
        /// </summary>
        public static void InitializeComponent(Type componentType, object componentInstance)
        {
            var assembly = componentType.Assembly;
            string suffix = componentType.Name + ".g.xaml";
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n == suffix || n.EndsWith("." + suffix))
                ?? throw new InvalidOperationException("Resource not found: " + suffix);
            XElement root;
            using (var stream = assembly.GetManifestResourceStream(resource))
                root = XElement.Load(stream);

            var loader = new XamlLoader(assembly);
            var activity = (Activity)componentInstance;
            foreach (var property in root.Elements(X + "Members").Elements(X + "Property"))
            {
                var type = Regex.Match((string)property.Attribute("Type"), @"^(In|Out|InOut)Argument\((.+)\)$");
                activity.DeclaredArguments.Add(new RuntimeArgument((string)property.Attribute("Name"),
                    loader.ResolveType(type.Groups[2].Value, property),
                    (ArgumentDirection)Enum.Parse(typeof(ArgumentDirection), type.Groups[1].Value)));
            }
            var implementation = (Activity)loader.Create(root.Elements().Single(e => e.Name != X + "Members" && !e.Name.LocalName.Contains(".")));
            activity.Implementation = () => implementation;
        }

        private sealed class XamlLoader
        {
            private readonly Assembly _local;
            private readonly Assembly[] _assemblies;

            internal XamlLoader(Assembly local)
            {
                _local = local;
                _assemblies = new[] { local }.Concat(local.GetReferencedAssemblies().Select(Assembly.Load)).ToArray();
            }

            /// <summary>A type named as in XAML ("x:String", "p:DynamicValue"), its prefix looked up from the element.</summary>
            internal Type ResolveType(string qualifiedName, XElement scope)
            {
                int colon = qualifiedName.IndexOf(':');
                var ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qualifiedName.Substring(0, colon));
                return ResolveType(ns, qualifiedName.Substring(colon + 1), Type.EmptyTypes);
            }

            private Type ResolveType(XNamespace ns, string name, Type[] typeArguments)
            {
                if (ns == X)
                    return Type.GetType("System." + name, true);
                string clrName = typeArguments.Length == 0 ? name : name + "`" + typeArguments.Length;
                IEnumerable<Tuple<Assembly, string>> candidates;
                var clr = Regex.Match(ns.NamespaceName, @"^clr-namespace:([^;]*)(;assembly=(.+))?$");
                if (clr.Success)
                    candidates = new[] { Tuple.Create(clr.Groups[3].Success ? Assembly.Load(clr.Groups[3].Value) : _local, clr.Groups[1].Value) };
                else
                    candidates = _assemblies.SelectMany(a => a.GetCustomAttributes<XmlnsDefinitionAttribute>()
                        .Where(d => d.XmlNamespace == ns.NamespaceName)
                        .Select(d => Tuple.Create(a, d.ClrNamespace)));
                var type = candidates.Select(c => c.Item1.GetType(c.Item2 + "." + clrName)).FirstOrDefault(t => t != null)
                    ?? throw new InvalidOperationException("Unknown XAML type " + ns + " " + name);
                return typeArguments.Length == 0 ? type : type.MakeGenericType(typeArguments);
            }

            /// <summary>
            /// The object an element describes: its attributes and property elements set its
            /// properties; other children and text go to its content property.
            /// </summary>
            internal object Create(XElement element)
            {
                string typeArguments = (string)element.Attribute(X + "TypeArguments");
                var type = ResolveType(element.Name.Namespace, element.Name.LocalName,
                    typeArguments == null ? Type.EmptyTypes : typeArguments.Split(',').Select(t => ResolveType(t.Trim(), element)).ToArray());
                object instance = Activator.CreateInstance(type);
                foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
                {
                    var property = type.GetProperty(attribute.Name.LocalName);
                    property.SetValue(instance, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
                var content = type.GetCustomAttribute<ContentPropertyAttribute>()?.Name;
                foreach (var node in element.Nodes())
                {
                    if (node is XText text && text.Value.Trim().Length > 0)
                        type.GetProperty(content).SetValue(instance, text.Value.Trim());
                    else if (node is XElement child && child.Name.LocalName.StartsWith(element.Name.LocalName + "."))
                        SetProperty(instance, type.GetProperty(child.Name.LocalName.Substring(element.Name.LocalName.Length + 1)), child.Elements());
                    else if (node is XElement item)
                        SetProperty(instance, type.GetProperty(content), new[] { item });
                }
                return instance;
            }

            /// <summary>Sets a property to the value, or adds each value to the collection or dictionary it holds.</summary>
            private void SetProperty(object instance, PropertyInfo property, IEnumerable<XElement> values)
            {
                foreach (var element in values)
                {
                    object value = Create(element);
                    object current = property.GetValue(instance);
                    if (property.CanWrite && property.PropertyType.IsInstanceOfType(value))
                        property.SetValue(instance, value);
                    else if (current is IDictionary dictionary)
                        dictionary.Add((string)element.Attribute(X + "Key"), value);
                    else
                        ((IList)current).Add(value);
                }
            }
        }
    }
}

namespace System.Activities.Expressions
{
    /// <summary>
    /// The data contexts' cache, which the generated expression code reaches by the simple name
    /// through its import of this namespace.
    /// </summary>
    public abstract class CompiledDataContext
    {
        protected static object GetDataContextActivities(Activity compiledRoot, bool forImplementation) => compiledRoot;

        /// <summary>Data contexts are not kept between expressions: each call gets an empty cache.</summary>
        protected static XamlIntegration.CompiledDataContext[] GetCompiledDataContextCache(object dataContextActivities, ActivityContext activityContext, Activity compiledRoot, bool forImplementation, int compiledDataContextCount) =>
            new XamlIntegration.CompiledDataContext[compiledDataContextCount];
    }
}
