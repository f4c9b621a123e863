// Stands in for Java.Lang (the base object and string) and Java.IO.File.
namespace Java.Lang
{
    /// <summary>
    /// Unlike Xamarin.Android's Java.Lang.Object, this carries no Java handle and no members.
    /// </summary>
    public class Object
    {
    }

    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path);
    }
}
