// Stand-in of the Windows Phone platform: System.Windows.Controls, holders of their values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Panel : UIElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : UIElement
    {
        public string Text { get; set; }
    }

    public class TextBox : UIElement
    {
        public string Text { get; set; }
    }

    public class Image : UIElement
    {
        public ImageSource Source { get; set; }
    }

    public class ListBox : UIElement
    {
        int selectedIndex = -1;

        public ItemCollection Items { get; } = new ItemCollection();

        public IEnumerable ItemsSource
        {
            get { return Items.Source; }
            set { Items.Source = value; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                    return;
                selectedIndex = value;
                // The arguments are empty here, unlike the phone's SelectionChangedEventArgs,
                // which list the AddedItems and RemovedItems.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }

    /// <summary>The items added in XAML, or those of ItemsSource once it is set.</summary>
    public class ItemCollection : IEnumerable<object>
    {
        readonly List<object> items = new List<object>();
        internal IEnumerable Source;

        public int Count
        {
            get { return Enumerable.Count(this); }
        }

        public void Add(object item)
        {
            items.Add(item);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return (Source?.Cast<object>() ?? items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
