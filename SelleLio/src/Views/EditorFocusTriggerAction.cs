using Xamarin.Forms;

namespace SelleLio.Views
{
    /// <summary>
    /// Focuses (or unfocuses) the editor when its trigger fires.
    /// </summary>
    public class EditorFocusTriggerAction : TriggerAction<Editor>
    {
        public bool Focused { get; set; }

        protected override void Invoke(Editor editor)
        {
            if (Focused)
            {
                editor.Focus();
            }
            else
            {
                editor.Unfocus();
            }
        }
    }
}
