using Xamarin.Forms;

namespace SelleLio.Views
{
    /// <summary>
    /// Focuses (or unfocuses) the entry when its trigger fires.
    /// </summary>
    public class EntryFocusTriggerAction : TriggerAction<Entry>
    {
        public bool Focused { get; set; }

        protected override void Invoke(Entry entry)
        {
            if (Focused)
            {
                entry.Focus();
            }
            else
            {
                entry.Unfocus();
            }
        }
    }
}
