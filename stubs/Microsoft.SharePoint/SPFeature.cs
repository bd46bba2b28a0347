// Stand-in for SharePoint's feature framework: the host builds the properties and calls the receiver.
namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeatureReceiverProperties(SPFeature feature)
        {
            Feature = feature;
        }

        public SPFeature Feature { get; }
    }

    public class SPFeature
    {
        /// <summary>The site or web that the feature is activated on.</summary>
        public SPFeature(object parent)
        {
            Parent = parent;
        }

        public object Parent { get; }
    }
}
