#pragma warning disable 1591
namespace SelleLio.Droid {
    /// <summary>
    /// Base class for resource IDs
    /// </summary>
    public partial class Resource {
        public partial class Style {
    
            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style()
            {
            }
        }
    }
}
#pragma warning restore 1591
