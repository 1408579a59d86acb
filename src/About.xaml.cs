/*
 * Shows the about page: it loads the page background image and clears the navigation flag that the
 * previous page set, so the flag does not carry into later arrivals.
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
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            ImgBr.ImageSource = new BitmapImage(new Uri("images/Bk.png", UriKind.Relative));
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
            // Save writes the cleared flag to isolated storage at once.
            IsolatedStorageSettings.ApplicationSettings.Save();
            base.OnNavigatedTo(e);
        }

    }
}
