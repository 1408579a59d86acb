// Stand-in of the Windows Phone device: a console phone that starts the app, reads one command a
// line and prints the screen after each. Tests drive the app through the same calls.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Microsoft.Phone.Shell
{
    public sealed class ConsolePhone
    {
        readonly Func<Application> start;
        PhoneApplicationFrame frame;

        public ConsolePhone(Func<Application> start, TextReader input, TextWriter output)
        {
            this.start = start;
            Input = input;
            Output = output;
        }

        internal static ConsolePhone Current { get; private set; }

        /// <summary>Where the answers to a message box or the photo chooser come from.</summary>
        public TextReader Input { get; set; }
        public TextWriter Output { get; }
        public bool Running { get; private set; }

        /// <summary>The start of the app: reads commands from standard input until quit or its end.</summary>
        public static void Run(Func<Application> start)
        {
            var phone = new ConsolePhone(start, Console.In, Console.Out);
            phone.Launch();
            if (phone.Running)
                phone.Output.Write(phone.Screen());
            string line;
            while (phone.Running && (line = phone.Input.ReadLine()) != null)
                phone.Execute(line);
            if (phone.Running)
                phone.Execute("quit");
        }

        /// <summary>Starts the app as the phone does: Launching, then the manifest's DefaultTask page.</summary>
        public void Launch()
        {
            Current = this;
            IsolatedStorageSettings.Unload();
            Running = true;
            Do(() =>
            {
                start();
                PhoneApplicationService.Current.RaiseLaunching();
                frame = PhoneApplicationFrame.Current;
                XElement task = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"))
                    .Descendants().First(e => e.Name.LocalName == "DefaultTask");
                frame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            });
        }

        /// <summary>Carries out one command (tap, select, type, press, back, rotate, swipe, quit).</summary>
        public void Execute(string line)
        {
            string[] words = line.Trim().Split(' ');
            string rest = line.Trim().Substring(words[0].Length).Trim();
            PhoneApplicationPage page = frame.Page;
            UIElement element = words.Length > 1 ? page.FindName(words[1]) as UIElement : null;
            ApplicationBarIconButton button = page.ApplicationBar?.Buttons.FirstOrDefault(b => b.Text == rest);
            if (new[] { "tap", "select", "type", "swipe" }.Contains(words[0]) && element == null || words[0] == "press" && button == null)
            {
                Output.WriteLine("Nothing on the screen is called " + rest);
                return;
            }
            switch (words[0])
            {
                case "tap":
                    Do(() =>
                    {
                        if (element is TextBox)
                            element.RaiseGotFocus();
                        element.RaiseTap();
                    });
                    break;
                case "select":
                    Do(() => ((ListBox)element).SelectedIndex = int.Parse(words[2]));
                    break;
                case "type":
                    ((TextBox)element).Text = rest.Substring(words[1].Length).TrimStart().Replace("\\n", "\n");
                    break;
                case "press":
                    Do(button.RaiseClick);
                    break;
                case "back":
                    Do(() =>
                    {
                        if (frame.CanGoBack)
                            frame.GoBack();
                        else
                            Close();
                    });
                    break;
                case "rotate":
                    Do(() => page.Rotate(words[1] == "landscape" ? PageOrientation.Landscape : PageOrientation.Portrait));
                    break;
                case "swipe":
                    Do(() => element.RaiseSwipe(double.Parse(words[2]), double.Parse(words[3])));
                    break;
                case "quit":
                    Close();
                    break;
                default:
                    Output.WriteLine("Commands: tap NAME, select NAME N, type NAME TEXT, press LABEL, back, rotate portrait|landscape, swipe NAME DX DY, quit");
                    return;
            }
            if (Running)
                Output.Write(Screen());
        }

        /// <summary>The page's class, query and orientation, what its elements show, and its app bar.</summary>
        public string Screen()
        {
            var screen = new StringWriter();
            PhoneApplicationPage page = frame.Page;
            screen.WriteLine("== " + page.GetType().Name + " " + string.Join("&", page.NavigationContext.QueryString.Select(q => q.Key + "=" + q.Value)) + " (" + page.Orientation + ")");
            Write(screen, page.Content);
            if (page.ApplicationBar != null)
                screen.WriteLine("app bar: " + string.Join(" | ", page.ApplicationBar.Buttons.Select(b => b.Text)));
            return screen.ToString();
        }

        void Write(TextWriter screen, UIElement element)
        {
            string label = element.Name == null ? "" : element.Name + ": ";
            if (element.Visibility == Visibility.Collapsed)
            {
                if (element.Name != null)
                    screen.WriteLine(label + "(collapsed)");
                return;
            }
            if (element is TextBlock || element is TextBox)
                screen.WriteLine(label + ((element as TextBlock)?.Text ?? (element as TextBox)?.Text)?.Replace("\n", "\n    "));
            else if (element is Image image && image.Source != null)
                screen.WriteLine(label + Size(image.Source));
            else if (element is Panel panel && panel.Background is ImageBrush brush && brush.ImageSource != null)
                screen.WriteLine(label + "background " + Size(brush.ImageSource));
            else if (element is ListBox list)
            {
                screen.WriteLine(label + "list, margin " + list.Margin.Left + "," + list.Margin.Top + "," + list.Margin.Right + "," + list.Margin.Bottom);
                foreach (object item in list.Items.Where(i => !(i is UIElement)))
                    screen.WriteLine("  - " + string.Join(" | ", item.GetType().GetProperties()
                        .Select(p => p.GetValue(item)).Select(v => v is ImageSource source ? Size(source) : (v as string)?.Replace("\n", "\\n"))));
            }
            foreach (UIElement child in element.LogicalChildren)
                Write(screen, child);
        }

        static string Size(ImageSource source)
        {
            var bitmap = (BitmapSource)source;
            return "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight;
        }

        internal string Ask(string question)
        {
            Output.WriteLine("  (" + question + ")");
            return Input.ReadLine()?.Trim();
        }

        /// <summary>The photo chooser: the app is deactivated and activated around it, then the
        /// chooser completes and the current page is navigated to again.</summary>
        internal void ChoosePhoto(Action<PhotoResult> completed)
        {
            string path = Ask("photo chooser: the path of a JPEG or PNG picture, or an empty line to cancel");
            // On the phone, Deactivated is raised as the chooser opens and Activated when the user
            // returns; here both are raised together, after the path has already been read.
            PhoneApplicationService.Current.RaiseDeactivatedAndActivated();
            using (Stream photo = string.IsNullOrEmpty(path) ? null : File.OpenRead(path))
                completed(new PhotoResult { TaskResult = photo == null ? TaskResult.Cancel : TaskResult.OK, ChosenPhoto = photo });
            frame.Page.RaiseNavigatedTo();
        }

        void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Running = false;
            Output.WriteLine("The app has closed.");
        }

        /// <summary>An exception from the app goes to Application.UnhandledException, then the app closes.</summary>
        void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Application.Current?.RaiseUnhandledException();
                Running = false;
                Output.WriteLine("The app has closed on an unhandled exception: " + e);
            }
        }
    }
}
