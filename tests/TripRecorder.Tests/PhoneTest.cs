using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using SkiaSharp;
using Xunit;

// The app and its stand-in of the phone keep static state, as one app on one phone does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TripRecorder.Tests
{
    /// <summary>Starts the app on the console phone over an empty store and drives it as a user does.</summary>
    public abstract class PhoneTest
    {
        protected ConsolePhone Phone;

        protected PhoneTest()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            Start();
        }

        protected void Start()
        {
            Phone = new ConsolePhone(() => new App(), TextReader.Null, new StringWriter());
            Phone.Launch();
        }

        /// <summary>Carries out the commands and returns the screen; answers feed a message box or the chooser.</summary>
        protected string Run(string answers, params string[] commands)
        {
            Phone.Input = new StringReader(answers);
            foreach (string command in commands)
                Phone.Execute(command);
            Assert.DoesNotContain("unhandled exception", Phone.Output.ToString());
            return Phone.Screen();
        }

        protected void AddTrip(string name, string itinerary)
        {
            Run("", "press add", "tap TripName", "type TripName " + name, "tap StartEdit", "type StartEdit " + itinerary, "press save", "back");
        }

        protected static string Picture(int width, int height, SKEncodedImageFormat format)
        {
            string path = Path.Combine(Path.GetTempPath(), "trip-" + width + "x" + height + "." + format);
            using (var bitmap = new SKBitmap(width, height))
            using (Stream file = File.Create(path))
            {
                bitmap.Erase(SKColors.Teal);
                bitmap.Encode(file, format, 90);
            }
            return path;
        }
    }
}
