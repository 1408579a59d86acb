/*
 * Shows one trip's photos full size, one at a time, with each photo's tag text. The trip is chosen
 * by a zero-based position and the photo by a 1-based virtual picture number; both go through the
 * RealTripIndex and RealPicIndex settings to the storage numbers used in file names and keys.
 * OnNavigatedTo reads the position from the query and the shared "Navigation Incomplete" flag,
 * then LoadPic draws the photo. App bar buttons and horizontal swipes step the picture number and
 * reload, wrapping at both ends. Deleting removes the file, closes the gap in the picture mapping
 * and goes back to DetailsPage once no photos remain.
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
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
namespace TripRecorder
{
    public partial class Photo : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Zero-based trip position; the trip's virtual number is index + 1.
        /// </summary>
        int index = 0;
        /// <summary>
        /// 1-based virtual picture number; it may step outside 1..PicCount, and LoadPic wraps it
        /// back into range.
        /// </summary>
        int iPicIndex = 1;
        /// <summary>
        /// True until the first visit: only a new page takes the photo from RemoveBackEntry, and a
        /// page that is returned to keeps the photo it shows.
        /// </summary>
        bool bNewInstance = true;

        public Photo()
        {
            InitializeComponent();
            iPicIndex = 1;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            string val = "";

            // True when the page before set it just ahead of navigating here, so the query holds
            // values to apply now.
            if ((bool)IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"])
            {
                if (NavigationContext.QueryString.TryGetValue("RemoveBackEntry", out val))
                {
                    // Drops the two newest back stack entries before reading the "trip,picture"
                    // pair.
                    NavigationService.RemoveBackEntry();
                    NavigationService.RemoveBackEntry();

                    
                    string[] sRecord = val.Split(',');
                    // The value is "trip,picture"; "2,3" selects position 2 and picture 3.
                    index = System.Convert.ToInt16(sRecord[0]);

                    iPicIndex = System.Convert.ToInt16(sRecord[1]);

                }
                else if (NavigationContext.QueryString.TryGetValue("selectedItem", out val))
                {
                    index = int.Parse(val);
                }

                // Cleared and saved so that a later return to this page takes the else branch.
                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;

                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            else
            {
                // With the flag clear, a page that is returned to keeps its current photo; only a
                // first visit reads the pair.
                if (bNewInstance && NavigationContext.QueryString.TryGetValue("RemoveBackEntry", out val))
                {
                    
                    string[] sRecord = val.Split(',');
                    index = System.Convert.ToInt16(sRecord[0]);

                    iPicIndex = System.Convert.ToInt16(sRecord[1]);
                }
                
                if (NavigationContext.QueryString.TryGetValue("selectedItem", out val))
                {
                    index = int.Parse(val);
                }
                
            }

            bNewInstance = false;
            LoadPic();

            base.OnNavigatedTo(e);
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Previous photo; from 1 the number falls to 0 and LoadPic wraps it to the last photo.
            iPicIndex--;
            LoadPic();
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // Flag set before leaving so the next page reads its query; PhotoTag receives
            // "trip,picture".
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();
            NavigationService.Navigate(new Uri("/PhotoTag.xaml?selectedItem=" + index.ToString() + "," + iPicIndex.ToString(), UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            iPicIndex++;
            LoadPic();
        }

        private void LoadPic()
        {
            int iPicCount = 0;
            
            // Without a PicCount key, or with zero photos, the image and tag are left as they
            // were.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"))
            {
                iPicCount = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"];
                if (iPicCount > 0)
                {
                    // Wraps both ways: with 5 photos, 6 becomes 1 and 0 becomes 5.
                    if (iPicIndex > iPicCount)
                    {
                        iPicIndex = 1;
                    }

                    if (iPicIndex < 1)
                    {
                        iPicIndex = iPicCount;
                    }

                    int iActualIndex = GetActualPicIndex(iPicIndex);

                    double dAspectRatio = 0.0;

                    using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {

                        dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iActualIndex.ToString()];

                        using (System.IO.IsolatedStorage.IsolatedStorageFileStream fs = isf.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iActualIndex.ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            // Decoded 800 pixels high with its width scaled by the stored aspect
                            // ratio; 0.75 gives 600 by 800.
                            WriteableBitmap wb = new WriteableBitmap((int)(800*dAspectRatio), 800);
                            wb.LoadJpeg(fs);
                            PhotoBox.Source = wb;


                        }

                        
                    }

                    // The tag is stored per real picture number, so it follows the photo when the
                    // mapping shifts.
                    this.PhotoTag.Text = IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicTag" + iActualIndex.ToString()] as String;

                }
            }
        }

        private int GetActualPicIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()];
        }

        private void SetActualPicIndex(int iVirtualIndex, int iRealIndex)
        {
            IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()] = iRealIndex;
        }

        /// <summary>
        /// Asks first, removes the current photo's file, then shifts the picture mapping down and
        /// lowers PicCount.
        /// </summary>
        private void ApplicationBarIconButton_Click_3(object sender, EventArgs e)
        {
            int iPicCount = 0;
            
            if (MessageBoxResult.Cancel == MessageBox.Show("Are you sure you want to delete this photo?", "Alert!", MessageBoxButton.OKCancel))
            {
                return;
            }
            
            if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"))
            {
                using (System.IO.IsolatedStorage.IsolatedStorageFile isf = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                {
                    isf.DeleteFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + GetActualPicIndex(iPicIndex).ToString());
                }
            }

            iPicCount = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"];


            // Closes the gap in the virtual numbering: with 4 photos and picture 2 deleted,
            // virtual 2 takes the real number of 3 and virtual 3 that of 4; virtual 4 keeps its
            // old entry but falls outside the new count of 3.
            for (int i = iPicIndex; i < iPicCount; i++)
            {
                SetActualPicIndex(i, GetActualPicIndex(i + 1));
            }

            IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"] = iPicCount - 1;
            IsolatedStorageSettings.ApplicationSettings.Save();


            // With no photos left the page navigates to DetailsPage with RemoveBackEntry set to
            // the trip position.
            if (iPicCount - 1 == 0)
            {
                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
                IsolatedStorageSettings.ApplicationSettings.Save();
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?RemoveBackEntry=" + index.ToString(), UriKind.Relative));
            }
            else
            {
                // Shows the photo before the deleted one; deleting picture 1 gives 0, which
                // LoadPic wraps to the last.
                iPicIndex--;
                LoadPic();
            }
        }

        private int GetActualTripIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }

        Point Center;
        private void PhotoBox_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            Center = e.ManipulationOrigin;
        }

        private void PhotoBox_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            // Both branches only pass the event on to the base handler.
            Image img = sender as Image;
            CompositeTransform ct = img.RenderTransform as CompositeTransform;
            if (ct == null)
            {
                OnManipulationDelta(e);
                return;
            }

            OnManipulationDelta(e);

        }

        private void PhotoBox_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            Image img = sender as Image;
            CompositeTransform ct = img.RenderTransform as CompositeTransform;
            // Swipes are not handled without a CompositeTransform or in any landscape orientation.
            if (ct == null || Orientation == Microsoft.Phone.Controls.PageOrientation.Landscape || Orientation == Microsoft.Phone.Controls.PageOrientation.LandscapeLeft || Orientation == Microsoft.Phone.Controls.PageOrientation.LandscapeRight)
            {
                OnManipulationCompleted(e);
                return;
            }
            // A drag of more than 50 units vertically is not taken as a swipe.
            if (e.TotalManipulation.Translation.Y > 50 ||
                e.TotalManipulation.Translation.Y < -50)
            {
                OnManipulationCompleted(e);
                return;

            }

            // Needs more than 100 units sideways: a drag of (-150, 20) shows the previous photo,
            // (150, 20) the next, and (80, 0) changes nothing.
            if (e.TotalManipulation.Translation.X > 100 ||
                e.TotalManipulation.Translation.X < -100)
            {
                if (e.TotalManipulation.Translation.X < 0)
                {
                    iPicIndex--;
                    LoadPic();
                    
                }
                else if (e.TotalManipulation.Translation.X > 0)
                {
                    iPicIndex++;
                    LoadPic();
                }
            }
            OnManipulationCompleted(e);
        }

    }
}
