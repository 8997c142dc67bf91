// Stands in for Plugin.Clipboard: keeps the text and writes it to the console.
using System;

namespace Plugin.Clipboard
{
    public class Clipboard
    {
        public string Text { get; private set; }

        public void SetText(string text)
        {
            this.Text = text;
            Console.WriteLine($"[phone] copied: {text}");
        }
    }

    public static class CrossClipboard
    {
        public static Clipboard Current { get; } = new Clipboard();
    }
}
