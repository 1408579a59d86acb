/*
 * Edits the caption of one photo in a trip. The trip and photo positions come from the query
 * string, and each is mapped to a real number through IsolatedStorageSettings. The caption is
 * stored under "Trip{realTrip}.PicTag{realPic}". Saving writes the text, sets "Navigation
 * Incomplete" to true (it is reset to false on arrival), and returns to Photo.xaml with both
 * positions.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace TripRecorder
{
    public partial class PhotoTag : PhoneApplicationPage
    {
        int index;
        int picindex;
        public PhotoTag()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            String selectedIndex = "";
            ImgBr.ImageSource = new BitmapImage(new Uri("images/Bk.png", UriKind.Relative));

            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
            IsolatedStorageSettings.ApplicationSettings.Save();
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
            {
                // selectedItem must have the form "trip,pic"; for example, "2,5" gives index 2 and
                // picindex 5. Without a comma, strArray[1] does not exist.
                char[] splitter = { ','};
                string[] strArray = selectedIndex.Split(splitter);

                index = Convert.ToInt16(strArray[0]);
                picindex = Convert.ToInt16(strArray[1]);
            }

            // If selectedPic is present, it replaces the photo position parsed above.
            if (NavigationContext.QueryString.TryGetValue("selectedPic",out selectedIndex))
            {
                picindex = int.Parse(selectedIndex);
            }
            // Worked example: index 2 and picindex 5 read "Trip3.RealTripIndex" (say 7), then
            // "Trip7.RealPicIndex5" (say 4), and load "Trip7.PicTag4".
            PhotoTagTxt.Text = (string)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicTag" + GetActualPicIndex(picindex).ToString()];
        }

        private void OnSave(object sender, EventArgs e)
        {
            IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicTag" + GetActualPicIndex(picindex).ToString()] = PhotoTagTxt.Text;
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            // Both positions are sent back in the same comma format that this page parses.
            NavigationService.Navigate(new Uri("/Photo.xaml?RemoveBackEntry=" + index + ","+ picindex, UriKind.Relative));
        }

        private int GetActualPicIndex(int iVirtualIndex)
        {
            // Unlike the trip position, picindex is used without adding one.
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()];
        }

        private void ApplicationTitle_Loaded(object sender, RoutedEventArgs e)
        {
           PageTitle.Text = (string)IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(index + 1).ToString()];
        }

        private int GetActualTripIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }
    }
}
