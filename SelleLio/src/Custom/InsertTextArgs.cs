using System;

namespace SelleLio.Custom
{
    /// <summary>
    /// The text to insert at the cursor.
    /// </summary>
    public class InsertTextArgs : EventArgs
    {
        public InsertTextArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
