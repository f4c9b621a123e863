// Stands in for Android.OS (the saved state handed to OnCreate, window tokens) and Android.Net (Uri).
namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IBinder
    {
    }

    public class Binder : IBinder
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
