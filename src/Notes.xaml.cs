/*
 * Lets the user add to a trip's notes, which are kept in IsolatedStorageSettings. The zero-based
 * position from the query string, plus one, is looked up under "Trip{n}.RealTripIndex" to get the
 * real trip number, and that number is used in the "TripNotes" and "TripName" keys. Saving
 * replaces the stored notes with the edited text, sets "Navigation Incomplete" to true (it is
 * reset to false on arrival), and returns to DetailsPage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;

namespace TripRecorder
{
    public partial class Notes : PhoneApplicationPage
    {
        int index;
        public Notes()
        {
            InitializeComponent();
            // If the query string has no selectedItem, this zero is kept.
            index = 0;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            String selectedIndex = "";
            ImgBr.ImageSource = new BitmapImage(new Uri("images/Bk.png", UriKind.Relative));

            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
            IsolatedStorageSettings.ApplicationSettings.Save();
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
            {
                // int.Parse throws if the value is not a plain integer.
                index = int.Parse(selectedIndex);
            }

            // Worked example: selectedItem=2 reads "Trip3.RealTripIndex"; if that holds 7, the
            // notes key is "TripNotes7".
            if (IsolatedStorageSettings.ApplicationSettings.Contains("TripNotes" + GetActualTripIndex(index + 1).ToString()))
            {
                // The old notes are loaded back into the box so that saving, which overwrites the
                // whole value, keeps them; a date stamp is added so the user types after it.
                Note.Text = (string)IsolatedStorageSettings.ApplicationSettings["TripNotes" + GetActualTripIndex(index + 1).ToString()] + "\n" + (DateTime.Today).ToLongDateString() + ": ";
            }
            else
            {
                Note.Text = (DateTime.Today).ToLongDateString() + ": ";
            }
            base.OnNavigatedTo(e);
        }

        private void OnSave(object sender, EventArgs e)
        {
            IsolatedStorageSettings.ApplicationSettings["TripNotes" + GetActualTripIndex(index + 1).ToString()] = Note.Text;
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            // The current position is passed back to DetailsPage as RemoveBackEntry.
            NavigationService.Navigate(new Uri("/DetailsPage.xaml?RemoveBackEntry=" + index, UriKind.Relative));
        }

        private int GetActualTripIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // This uses the index that OnNavigatedTo has already set.
            PageTitle.Text = (string)IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(index + 1).ToString()];
        }
    }
}
