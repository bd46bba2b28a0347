namespace XamlStaticHelperNamespace
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// The XAML schema context for loading this assembly's activities: the assembly itself and
    /// every assembly it references.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XamlBuildTask", "4.0.0.0")]
    internal class _XamlStaticHelper
    {
        private static System.Xaml.XamlSchemaContext schemaContext;

        internal static System.Xaml.XamlSchemaContext SchemaContext
        {
            get
            {
                if (schemaContext == null)
                {
                    Assembly local = typeof(_XamlStaticHelper).Assembly;
                    schemaContext = new System.Xaml.XamlSchemaContext(
                        new[] { local }.Concat(local.GetReferencedAssemblies().Select(Assembly.Load)).ToList());
                }
                return schemaContext;
            }
        }
    }
}
