/*
 * Lists trips bound to the shared view model and opens the details page for a tapped entry. On
 * each arrival it reloads the data and shows a tip when the list is empty. If the previous page
 * set the "Navigation Incomplete" flag along with a RemoveBackEntry key, it drops two back-stack
 * entries before clearing the flag. The add and about buttons set and save that flag before
 * navigating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;

namespace TripRecorder
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }


        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below fires this handler again with -1, which is ignored
            // here.
            if (MainListBox.SelectedIndex == -1)
                return;

            NavigationService.Navigate(new Uri("/DetailsPage.xaml?selectedItem=" + MainListBox.SelectedIndex, UriKind.Relative));
            // Reset so that tapping the same trip again raises SelectionChanged.
            MainListBox.SelectedIndex = -1;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string selectedIndex = "";

            ImgBr.ImageSource = new BitmapImage(new Uri("images/Bk.png", UriKind.Relative));

            if ((bool)IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"])
            {
                if (NavigationContext.QueryString.TryGetValue("RemoveBackEntry", out selectedIndex))
                {
                    NavigationService.RemoveBackEntry();
                    NavigationService.RemoveBackEntry();
                }

                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            // LoadData runs on every arrival, including back navigation, before the item count
            // decides whether the tip shows.
            App.ViewModel.LoadData();

            // The empty-list tip is hidden once any trip exists, and shown again when none is left.
            if (MainListBox.Items.Count > 0)
            {
                Tip.Visibility = Visibility.Collapsed;
            }
            else
            {
                Tip.Visibility = Visibility.Visible;
            }

            base.OnNavigatedTo(e);

        }

        void OnAdd(object sender, EventArgs e)
        {
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            NavigationService.Navigate(new Uri("/Itinerary.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {

            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
        }

    }
}
