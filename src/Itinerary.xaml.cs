/*
 * Page for creating or editing one trip's name, itinerary and timeframe, kept in isolated storage
 * settings under keys built from a storage trip number. Trips are listed by a virtual number
 * starting at 1, and each "Trip{n}.RealTripIndex" key maps virtual number n to the storage number
 * the data keys use. OnNavigatedTo picks the mode: a "selectedItem" query edits the trip at that
 * zero-based position, otherwise the page prepares a new trip after the last one. OnSave checks
 * the fields, writes the mapping and data, and hands index and iCount to DetailsPage with the
 * "Navigation Incomplete" flag set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;


namespace TripRecorder
{
    public partial class Itinerary : Microsoft.Phone.Controls.PhoneApplicationPage
    {

        /// <summary>
        /// Zero-based position of the edited trip, or for a new trip the current trip count, which
        /// is also the new trip's zero-based position.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Stays 0 when editing; for a new trip it holds the trip count after saving, and OnSave
        /// tests it to tell the two modes apart.
        /// </summary>
        int iCount= 0;

        public Itinerary()
        {
            InitializeComponent();
        }

        
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string val = "";
            ImgBr.ImageSource = new BitmapImage(new Uri("images/Bk.png", UriKind.Relative));
            // Cleared on arrival; OnSave sets it again just before leaving for DetailsPage.
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
            IsolatedStorageSettings.ApplicationSettings.Save();

            if (NavigationContext.QueryString.TryGetValue("selectedItem", out val))
            {
                // The query value is a zero-based list position, so the virtual trip number is
                // index + 1; "0" reads the keys of the trip mapped from virtual number 1.
                index = int.Parse(val);
                this.TripName.Text = IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(index + 1).ToString()] as String;
                this.StartEdit.Text = IsolatedStorageSettings.ApplicationSettings["TripItinerary" + GetActualTripIndex(index + 1).ToString()] as String;
                this.Highlight.Text = IsolatedStorageSettings.ApplicationSettings["TripHighlight" + GetActualTripIndex(index + 1).ToString()] as String;
            }
            else
            {
                // With no TripCount key index stays 0 and iCount becomes 1, the first trip.
                if (IsolatedStorageSettings.ApplicationSettings.Contains("TripCount"))
                {
                    index = (int)IsolatedStorageSettings.ApplicationSettings["TripCount"];
                }

                iCount = index + 1;
            }

            base.OnNavigatedTo(e);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void OnSave(object sender, EventArgs e)
        {
            // A field still showing its hint counts as empty and blocks the save.
            if (this.TripName.Text == "Name the trip" || this.TripName.Text.Trim() == "")
            {
                MessageBox.Show("Please name your trip!");
                return;
            }
            
            if (this.StartEdit.Text == "Type in itinerary")
            {
                MessageBox.Show("Please type in the itinerary!");
                return;
            }

            if (this.Highlight.Text == "Timeframe")
            {
                MessageBox.Show("Please type in timeframe!");
                return;
            }

            int iTripInc = 1;

            // An edit keeps the trip's own storage number, that of virtual number index + 1. A new
            // trip's number is one past that of the trip at virtual position index; with no trips,
            // numbering starts at 1.
            if (iCount == 0)
            {
                iTripInc = GetActualTripIndex(index + 1);
            }
            else if (index > 0)
            {
                iTripInc = GetActualTripIndex(index) + 1;
            }

            // Maps virtual number index + 1 to the storage number; for an edit index is the
            // zero-based position, so the same slot is written again with the same number.
            SetActualTripIndex(index + 1, iTripInc);
            IsolatedStorageSettings.ApplicationSettings["TripName" + iTripInc.ToString()] = this.TripName.Text;
            IsolatedStorageSettings.ApplicationSettings["TripItinerary" + iTripInc.ToString()] = this.StartEdit.Text;
            IsolatedStorageSettings.ApplicationSettings["TripHighlight" + iTripInc.ToString()] = this.Highlight.Text;

            // Only a new trip starts with zero pictures and raises TripCount: with 3 trips and
            // virtual 3 stored as 5, index is 3 and iCount 4, so the trip is stored as 6 under
            // virtual 4 and TripCount becomes 4.
            if (iCount > 0)
            {
                IsolatedStorageSettings.ApplicationSettings["Trip" + iTripInc.ToString() + ".PicCount"] = 0;
                IsolatedStorageSettings.ApplicationSettings["TripCount"] = iCount;
            }

            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();
            // Passes both values as "index,iCount"; iCount is 0 after an edit and the new trip
            // count after an add.
            NavigationService.Navigate(new Uri("/DetailsPage.xaml?FromItinerary=" + index.ToString() + "," + iCount.ToString(), UriKind.Relative));
        }

        /// <summary>
        /// Each tap handler clears its field only while it shows its placeholder, so typed text is
        /// kept.
        /// </summary>
        private void TripName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.TripName.Text == "Name the trip")
            {
                this.TripName.Text = "";
            }
        }

        private void StartEdit_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.StartEdit.Text == "Type in itinerary")
            {
                this.StartEdit.Text = "";
            }
        }

        private void Highlight_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.Highlight.Text == "Timeframe")
            {
                this.Highlight.Text = "";
            }
        }

        /// <summary>
        /// Replaces the timeframe placeholder with the current month abbreviation and year; Month
        /// runs 1 to 12, so month 3 takes sMonthStr[2], "Mar".
        /// </summary>
        private void Highlight_Loaded(object sender, RoutedEventArgs e)
        {
            string[] sMonthStr = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            if (this.Highlight.Text == "Timeframe")
            {
                this.Highlight.Text = sMonthStr[DateTime.Today.Month - 1] + ", " + DateTime.Today.Year.ToString();
            }
        }

        /// <summary>
        /// Reads the storage trip number mapped from a 1-based virtual number; the unboxing cast
        /// needs an int stored under the key.
        /// </summary>
        private int GetActualTripIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }

        /// <summary>
        /// Writes the mapping GetActualTripIndex reads; it reaches storage with the next Save call,
        /// as in OnSave.
        /// </summary>
        private void SetActualTripIndex(int iVirtualIndex, int iRealIndex)
        {
            IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"] = iRealIndex;
        }
    }
}
