// Stands in for Android.Runtime (the resource id update the Resource class calls) and
// Android.Util (imported by the effect; nothing in it is called).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// The ids in Resource are already the app's own here, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
    }
}
