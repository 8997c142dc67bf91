// Stands in for the phone's screen and touch: writes the current page as text and finds the
// element a command names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BelleVex.Device
{
    public static class Screen
    {
        /// <summary>
        /// An element shown on the page, in order, with the text it is written as.
        /// </summary>
        public sealed class Item
        {
            public Element Element;
            public string Text;
            public int Depth;
            public object Row;
            public ListView List;
            public Cell Cell;
            public bool InPopup;
            public bool Enabled;
        }

        private static readonly System.Reflection.PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

        /// <summary>
        /// The page on top. Pages shown on this screen count as drawn by the platform, which is
        /// what lets them show alerts.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                while (true)
                {
                    if (page != null && !(bool)PlatformEnabled.GetValue(page))
                    {
                        PlatformEnabled.SetValue(page, true);
                    }
                    if (page?.Navigation.ModalStack.Count > 0)
                    {
                        page = page.Navigation.ModalStack.Last();
                    }
                    else if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    {
                        page = navigation.CurrentPage;
                    }
                    else
                    {
                        return page;
                    }
                }
            }
        }

        private static Page _shown;

        /// <summary>
        /// As the phone's platform does, a page that comes to the top appears and the one it
        /// covers disappears.
        /// </summary>
        public static void Show()
        {
            var page = CurrentPage;
            if (page != _shown)
            {
                // Only the page on top is sent Appearing and Disappearing, and only once the idle
                // loop sees a new page there. On a phone, a NavigationPage holding that page is
                // sent them as well.
                _shown?.GetType().GetMethod("SendDisappearing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(_shown, null);
                _shown = page;
                page?.GetType().GetMethod("SendAppearing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(page, null);
            }
        }

        public static string Render()
        {
            var page = CurrentPage;
            if (page == null)
            {
                return "(no page)";
            }
            var text = new StringBuilder();
            text.AppendLine($"== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title)} ==");
            foreach (var toolbarItem in page.ToolbarItems)
            {
                text.AppendLine($"[toolbar {toolbarItem.Text}]");
            }
            // A list row is written on one line, its parts separated by " | ".
            Cell row = null;
            foreach (var item in Items(page))
            {
                if (item.Cell != null && item.Cell == row)
                {
                    text.Length -= Environment.NewLine.Length;
                    text.Append(" | ").AppendLine(item.Text);
                    continue;
                }
                row = item.Cell;
                text.Append(new string(' ', item.Depth * 2)).AppendLine(item.Text);
            }
            return text.ToString();
        }

        public static List<Item> Items(Page page)
        {
            var items = new List<Item>();
            Walk(page, 0, items, null, null, null);
            return items;
        }

        /// <summary>
        /// What a finger can reach: while a popup is open, only what it shows.
        /// </summary>
        public static List<Item> Reachable(Page page)
        {
            var items = Items(page);
            return items.Any(x => x.InPopup) ? items.Where(x => x.InPopup).ToList() : items;
        }

        private static void Walk(Element element, int depth, List<Item> items, object row, ListView list, Cell cell)
        {
            // Only IsVisible hides an element here, so an element with zero opacity or zero size
            // is still written, though a phone draws nothing for it.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            string text = Describe(element);
            if (text != null)
            {
                // As on a phone, an element is disabled when it or any element around it is.
                bool enabled = true;
                for (Element e = element; e != null; e = e.Parent)
                {
                    enabled &= !(e is VisualElement v) || v.IsEnabled;
                }
                if (!enabled && !text.EndsWith("(disabled)]") && (element is Button || element is InputView || element is Picker || element is Switch))
                {
                    text += " (disabled)";
                }
                items.Add(new Item { Element = element, Text = text, Depth = depth, Row = row, List = list, Cell = cell, Enabled = enabled });
            }
            if (element is BindableObject bindable && RadPopup.GetPopup(bindable) is RadPopup popup && popup.IsOpen && popup.Content != null)
            {
                items.Add(new Item { Element = element, Text = "[popup]", Depth = depth });
                if (popup.Content.Parent == null)
                {
                    popup.Content.Parent = (Element)bindable;
                }
                int first = items.Count;
                Walk(popup.Content, depth + 1, items, row, list, cell);
                items.Skip(first).ToList().ForEach(x => x.InPopup = true);
            }
            if (element is ListView listView)
            {
                var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                // Every templated row is written, whereas a phone's list draws only the rows that
                // fit on the screen.
                for (int i = 0; i < cells.Count; i++)
                {
                    var rowCell = cells[i];
                    int before = items.Count;
                    if (rowCell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View, depth + 1, items, rowCell.BindingContext, listView, rowCell);
                    }
                    else if (rowCell is TextCell textCell)
                    {
                        items.Add(new Item { Element = textCell, Text = textCell.Text, Depth = depth + 1 });
                    }
                    if (items.Count > before)
                    {
                        items[before].Text = "- " + items[before].Text;
                    }
                    foreach (var part in items.Skip(before))
                    {
                        part.Row = rowCell.BindingContext;
                        part.List = listView;
                        part.Cell = rowCell;
                        part.Depth = depth + 1;
                    }
                }
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth + (text != null ? 1 : 0), items, row, list, cell);
            }
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    var shown = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    return string.IsNullOrWhiteSpace(shown) ? null : Glyph(shown);
                case Button button when string.IsNullOrEmpty(button.Text):
                    return null;
                case Button button:
                    return $"[button {Glyph(button.Text)}{(button.IsEnabled ? "" : " (disabled)")}]";
                case Entry entry:
                    return $"[entry {entry.Placeholder}] {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}";
                case Editor editor:
                    return $"[editor {editor.Placeholder}] {editor.Text}";
                case SearchBar search:
                    return $"[search {search.Placeholder}] {search.Text}";
                case Switch toggle:
                    return $"[switch {(toggle.IsToggled ? "on" : "off")}]";
                case Picker picker:
                    return $"[picker {picker.Title}] {picker.SelectedItem}";
                case DatePicker datePicker:
                    return $"[date] {datePicker.Date:dd.MM.yyyy}";
                case TimePicker timePicker:
                    return $"[time] {timePicker.Time:hh\\:mm}";
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "[busy]" : null;
                case WebView web:
                    return $"[web {(web.Source as UrlWebViewSource)?.Url}]";
                case Telerik.XamarinForms.PdfViewer.RadPdfViewer pdf:
                    return null;
                case Xamarin.Forms.Maps.Map map:
                    // The app sets the pins from a worker thread; a read that a change interrupts
                    // is made again.
                    List<string> pins = null;
                    while (pins == null)
                    {
                        try
                        {
                            pins = map.ItemsSource?.OfType<Xamarin.Forms.Maps.Pin>().Select(x => x.Label).ToList() ?? new List<string>();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                    return $"[map: {pins.Count} pins{(pins.Count > 0 ? ": " + string.Join(", ", pins) : "")}]";
                case Telerik.XamarinForms.Input.RadDatePicker radDate:
                    return $"[date] {radDate.Date:dd.MM.yyyy}";
                case Telerik.XamarinForms.Input.RadShapeRating rating:
                    return $"[rating] {rating.Value}";
                case Image image:
                    if (image.Source is UriImageSource uri)
                        return $"[image {uri.Uri}]";
                    // A file the app downloaded shows with its size, any other image by its file.
                    if (image.Source is FileImageSource local && System.IO.File.Exists(local.File))
                        return $"[image {local.File} ({new System.IO.FileInfo(local.File).Length} bytes)]";
                    return image.Source is FileImageSource file ? $"[image {file.File}]" : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// An icon glyph is written as the names of the resources that hold it.
        /// </summary>
        public static string Glyph(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Any(c => c < '\uE000' || c > '\uF8FF'))
            {
                return text;
            }
            var names = Resources(CurrentPage?.Resources ?? new ResourceDictionary()).Concat(Resources(Application.Current.Resources)).Where(x => x.Value as string == text).Select(x => x.Key).Distinct().ToList();
            return names.Count > 0 ? string.Join("/", names) : string.Concat(text.Select(c => $"\\u{(int)c:X4}"));
        }

        private static IEnumerable<KeyValuePair<string, object>> Resources(ResourceDictionary dictionary)
        {
            return dictionary.Concat(dictionary.MergedDictionaries.SelectMany(Resources));
        }

        /// <summary>
        /// The element whose text is the given text; else the first whose text contains it.
        /// </summary>
        public static Item Find(string text, Func<Item, bool> kind)
        {
            // "text#n" is the n-th element with that text.
            int hash = text.LastIndexOf('#');
            if (hash > 0 && int.TryParse(text.Substring(hash + 1), out int n) && n > 1)
            {
                var matches = Reachable(CurrentPage).Where(kind).Where(x => x.Text.IndexOf(text.Substring(0, hash), StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                return matches.Count >= n ? matches[n - 1] : null;
            }
            var items = Reachable(CurrentPage).Where(kind).ToList();
            bool Bare(Item x, Func<string, bool> test) => test(x.Text.Trim('-', ' ', '[', ']').Replace("button ", "")) || test(x.Text);
            return items.FirstOrDefault(x => Bare(x, t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase)))
                ?? items.FirstOrDefault(x => x.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
