using Xamarin.Forms;

namespace SelleLio.Custom
{
    /// <summary>
    /// An editor that can insert text at its cursor; the platform renderer does the insertion.
    /// </summary>
    public class SmartEditor : Editor
    {
        public event InsertingTextEventHandler OnInsertingText;

        public void InsertText(string text)
        {
            OnInsertingText?.Invoke(this, new InsertTextArgs(text));
        }
    }
}
