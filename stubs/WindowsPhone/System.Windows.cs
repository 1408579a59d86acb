// Stand-in of the Windows Phone platform: System.Windows (the application, the base element,
// message boxes), written from how the app calls it. Elements hold their values; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void RaiseUnhandledException()
        {
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs());
        }
    }

    /// <summary>
    /// Empty here, unlike the phone's, which carry ExceptionObject and a Handled flag; the console
    /// phone closes the app whatever the handlers do.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>
    /// The base of every element. The XAML loader keeps the element's logical children, its
    /// {Binding} attributes and, on the root of a XAML file, the x:Name scope.
    /// </summary>
    public class UIElement
    {
        internal UIElement Parent;
        internal readonly List<UIElement> LogicalChildren = new List<UIElement>();
        internal readonly List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();
        internal Dictionary<string, object> NameScope;
        object dataContext;

        public string Name { get; set; }
        public Visibility Visibility { get; set; }
        public Thickness Margin { get; set; }
        public Transform RenderTransform { get; set; }

        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set
            {
                dataContext = value;
                ApplyBindings();
            }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        /// <summary>
        /// Only the root of a XAML file has a scope, so this gives null on any other element,
        /// unlike the phone, which searches the enclosing name scope.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            NameScope?.TryGetValue(name, out found);
            return found;
        }

        /// <summary>
        /// Never called in this stub, so an override does not run on a swipe.
        /// </summary>
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
        }

        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
        }

        /// <summary>Sets each bound property from the inherited DataContext, in the whole subtree.</summary>
        internal void ApplyBindings()
        {
            object source = DataContext;
            foreach (var binding in Bindings)
            {
                if (source != null)
                    binding.Key.SetValue(this, source.GetType().GetProperty(binding.Value)?.GetValue(source));
            }
            foreach (UIElement child in LogicalChildren)
                child.ApplyBindings();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (UIElement child in LogicalChildren)
                child.RaiseLoaded();
        }

        internal void RaiseGotFocus()
        {
            GotFocus?.Invoke(this, new RoutedEventArgs());
        }

        internal void RaiseTap()
        {
            Tap?.Invoke(this, new GestureEventArgs());
        }

        internal void RaiseSwipe(double x, double y)
        {
            ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs());
            ManipulationDelta?.Invoke(this, new ManipulationDeltaEventArgs());
            ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs { TotalManipulation = new Input.ManipulationDelta { Translation = new Point(x, y) } });
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel
    }

    /// <summary>Prints the message on the console phone; OKCancel reads "ok" or "cancel" from its input.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            ConsolePhone phone = ConsolePhone.Current;
            phone.Output.WriteLine("[message] " + (caption == "" ? "" : caption + " ") + messageBoxText);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            return phone.Ask("ok or cancel") == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}
