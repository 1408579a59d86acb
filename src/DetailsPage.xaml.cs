/*
 * Shows one trip. The page binds to the view model item at a zero-based list index, then reads the
 * trip's notes and photo count from isolated storage settings and fills four image slots with
 * randomly drawn photos. Trip data is keyed by a real trip number, looked up through
 * "Trip{n}.RealTripIndex" with n = index + 1. Each photo is keyed by a real picture number, looked
 * up through "RealPicIndex", so deleting a trip only reshuffles the trip map. Other handlers add
 * photos from the chooser, open the notes, photo and itinerary pages, and delete the trip. Each
 * handler sets the shared "Navigation Incomplete" flag before leaving, so the arriving page knows
 * to trim the back stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;

namespace TripRecorder
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created once in the constructor and reused; its Completed handler stores the chosen
        /// photo.
        /// </summary>
        PhotoChooserTask pt;
        /// <summary>
        /// Zero-based position of the shown trip in App.ViewModel.Items; trip settings keys use
        /// index + 1 mapped through GetActualTripIndex.
        /// </summary>
        int index;
        /// <summary>
        /// Photo count read in OnNavigatedTo; imgCenter_Tap uses it to decide whether there is
        /// anything to open.
        /// </summary>
        int iPicCount;
        public DetailsPage()
        {
            InitializeComponent();
            index = 0;
            iPicCount = 0;


            pt = new PhotoChooserTask();
            pt.Completed += new EventHandler<PhotoResult>(photoChooserTask_Completed);

        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            string selectedIndex = "";
            // When the flag is true, this arrival follows a forward navigation marked by the
            // previous page, so back-stack entries are trimmed here before the flag is cleared.
            if ((bool)IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"])
            {
                if (NavigationContext.QueryString.TryGetValue("FromItinerary", out selectedIndex))
                {
                    // FromItinerary carries "index,isNew". For example, "2,0" gives index 2 and
                    // isNew 0, and isNew 0 removes two back entries instead of one.
                    string[] sTripInfo = selectedIndex.Split(new char[] { ',' });
                    index = Convert.ToInt16(sTripInfo[0]);
                    NavigationService.RemoveBackEntry();

                    int isNew = Convert.ToInt16(sTripInfo[1]);
                    if (isNew == 0)
                        NavigationService.RemoveBackEntry();


                    // LoadData runs before Items is indexed, here and in the unflagged
                    // FromItinerary branch; the other branches index the list as already loaded.
                    App.ViewModel.LoadData();
                    DataContext = App.ViewModel.Items[index];
                }
                else if (NavigationContext.QueryString.TryGetValue("RemoveBackEntry", out selectedIndex))
                {
                    // Arrival by RemoveBackEntry drops the two most recent back-stack entries
                    // before binding the trip at the given index.
                    NavigationService.RemoveBackEntry();
                    NavigationService.RemoveBackEntry();

                    index = int.Parse(selectedIndex);
                    DataContext = App.ViewModel.Items[index];
                }
                else if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
                {
                    index = int.Parse(selectedIndex);
                    DataContext = App.ViewModel.Items[index];
                }

                // Cleared and saved once trimming is done, so a later arrival without a flagged
                // navigation does not trim again.
                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            else
            {
                // Without the flag, as when the main list opens this page, the same keys only pick
                // the trip and the back stack is left unchanged.
                if (NavigationContext.QueryString.TryGetValue("FromItinerary", out selectedIndex))
                {
                    string[] sTripInfo = selectedIndex.Split(new char[] { ',' });
                    index = Convert.ToInt16(sTripInfo[0]);
                    App.ViewModel.LoadData();
                    DataContext = App.ViewModel.Items[index];
                }
                else if (NavigationContext.QueryString.TryGetValue("RemoveBackEntry", out selectedIndex))
                {
                    index = int.Parse(selectedIndex);
                    DataContext = App.ViewModel.Items[index];
                }
                else if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
                {
                    index = int.Parse(selectedIndex);
                    DataContext = App.ViewModel.Items[index];
                }
            }

            // A missing PicCount key counts as no photos.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"))
            {
                iPicCount = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"];
            }
            else
            { iPicCount = 0; }

            if (IsolatedStorageSettings.ApplicationSettings.Contains("TripNotes" + GetActualTripIndex(index + 1).ToString()))
            {
                // Notes are shown after a leading newline; when no notes key exists, the text
                // keeps whatever it already had.
                ListContent.Text = "\n" + (string)IsolatedStorageSettings.ApplicationSettings["TripNotes" + GetActualTripIndex(index + 1).ToString()];
            }


            if (iPicCount > 0)
            {
                int iRndPicIndex = 0;
                double dAspectRatio = 1;
                // Seeded by the current millisecond. The four draws below are independent, so the
                // same photo can fill more than one slot.
                Random rnd = new Random(System.DateTime.Now.Millisecond);

                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // rnd.Next(1, iPicCount + 1) yields a virtual number from 1 to iPicCount
                    // inclusive (1..3 for three photos), which GetActualPicIndex maps to the
                    // stored file number.
                    iRndPicIndex = GetActualPicIndex(rnd.Next(1, iPicCount + 1));
                    dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iRndPicIndex.ToString()];
                    using (IsolatedStorageFileStream imageStream = isoStore.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iRndPicIndex.ToString(), FileMode.Open, FileAccess.Read))
                    {
                        // Width is the slot height times the stored width-to-height ratio; for
                        // example, aspect 1.5 gives 225 by 150.
                        WriteableBitmap writeableBitmap = new WriteableBitmap((int)(150d * dAspectRatio), 150);
                        writeableBitmap.LoadJpeg(imageStream);
                        imgCenter.Source = writeableBitmap;
                    }

                    iRndPicIndex = GetActualPicIndex(rnd.Next(1, iPicCount + 1));
                    dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iRndPicIndex.ToString()];
                    using (IsolatedStorageFileStream imageStream = isoStore.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iRndPicIndex.ToString(), FileMode.Open, FileAccess.Read))
                    {
                        WriteableBitmap writeableBitmap = new WriteableBitmap((int)(100d * dAspectRatio), 100);
                        writeableBitmap.LoadJpeg(imageStream);
                        imgLeft.Source = writeableBitmap;
                    }
                    iRndPicIndex = GetActualPicIndex(rnd.Next(1, iPicCount + 1));
                    dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iRndPicIndex.ToString()];
                    using (IsolatedStorageFileStream imageStream = isoStore.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iRndPicIndex.ToString(), FileMode.Open, FileAccess.Read))
                    {
                        WriteableBitmap writeableBitmap = new WriteableBitmap((int)(100d * dAspectRatio), 100);
                        writeableBitmap.LoadJpeg(imageStream);
                        imgRight.Source = writeableBitmap;
                    }

                    iRndPicIndex = GetActualPicIndex(rnd.Next(1, iPicCount + 1));
                    dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iRndPicIndex.ToString()];
                    using (IsolatedStorageFileStream imageStream = isoStore.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iRndPicIndex.ToString(), FileMode.Open, FileAccess.Read))
                    {
                        // The fourth draw, at height 200, also becomes the page background brush.
                        WriteableBitmap writeableBitmap = new WriteableBitmap((int)(200d * dAspectRatio), 200);
                        writeableBitmap.LoadJpeg(imageStream);
                        imgRight.Source = writeableBitmap;
                        ImgBr.ImageSource = writeableBitmap;

                    }

                }
                Expand.Visibility = Visibility.Visible;
            }
            else
            {
                Expand.Visibility = Visibility.Collapsed;
            }
            // Margins are applied on every arrival as well as on orientation change, so the list
            // fits the current orientation.
            AdjustPanel();
        }
        void OnPicMenu(object sender, EventArgs e)
        {
            // Lets the user take a new photo with the camera or pick an existing one; the result
            // arrives in photoChooserTask_Completed.
            pt.ShowCamera = true;
            pt.Show();
        }
        void OnNoteMenu(object sender, EventArgs e)
        {
            // Set and saved before navigating, as in every forward navigation from this page, so
            // the arriving page sees it.
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            NavigationService.Navigate(new Uri("/Notes.xaml?selectedItem=" + index.ToString(), UriKind.Relative));
        }
        /// <summary>
        /// Appends the chosen photo, and a cancelled chooser leaves storage untouched. The new real
        /// number is one past the real number of the last virtual photo. For example, PicCount 2
        /// with RealPicIndex2 = 5 gives file Pic6, count 3 and RealPicIndex3 = 6.
        /// </summary>
        void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            int iPicCount = 0;
            int iPicIndex = 0;

            if (e.TaskResult == TaskResult.OK)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"))
                {
                    iPicCount = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"];
                }

                if (iPicCount > 0)
                {
                    iPicIndex = GetActualPicIndex(iPicCount) + 1;
                }
                else
                { iPicIndex = 1; }

                iPicCount++;

                BitmapImage bmp = new BitmapImage();
                // CreateOptions None makes the image decode immediately, so the WriteableBitmap
                // below has pixel dimensions to copy.
                bmp.CreateOptions = BitmapCreateOptions.None;
                bmp.SetSource(e.ChosenPhoto);

                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream imageStream = isoStore.OpenFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + iPicIndex.ToString(), FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        WriteableBitmap writeableBitmap = new WriteableBitmap(bmp);
                        // Saved at full pixel size with quality 100; the width-to-height ratio
                        // stored next is what OnNavigatedTo uses to size the slots.
                        writeableBitmap.SaveJpeg(imageStream, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 100);

                        IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicAspect" + iPicIndex.ToString()] =
                            (double)writeableBitmap.PixelWidth / writeableBitmap.PixelHeight;

                        IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicTag" + iPicIndex.ToString()] = "Photo not tagged!";
                    }

                }
                // Count and mapping are written after the file, so the new virtual number points
                // to a file that exists; Save then persists all the new keys together.
                IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"] = iPicCount;

                SetActualPicIndex(iPicCount, iPicIndex);

                IsolatedStorageSettings.ApplicationSettings.Save();

            }


        }
        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            AdjustPanel();
        }
        void AdjustPanel()
        {

            Thickness T = new Thickness();
            T.Left = 0;

            T.Top = 220;

            T.Right = 0;
            // Landscape gets no bottom margin; portrait reserves 100 pixels below the list.
            if (Orientation == PageOrientation.Landscape || Orientation == PageOrientation.LandscapeLeft || Orientation == PageOrientation.LandscapeRight)
            {
                T.Bottom = 0;
            }
            else
            {
                T.Bottom = 100;
            }



            List.Margin = T;
        }

        private void imgCenter_Tap(object sender, GestureEventArgs e)
        {

            // Opens the photo page only when the trip has photos.
            if (iPicCount > 0)
            {
                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
                IsolatedStorageSettings.ApplicationSettings.Save();

                NavigationService.Navigate(new Uri("/Photo.xaml?selectedItem=" + index.ToString(), UriKind.Relative));
            }
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            NavigationService.Navigate(new Uri("/Photo.xaml?selectedItem=" + index.ToString(), UriKind.Relative));
        }

        /// <summary>
        /// Reads "Trip{real}.RealPicIndex{v}" for the current trip; a missing key throws rather
        /// than returning a default.
        /// </summary>
        private int GetActualPicIndex(int iVirtualIndex)
        {
            return
                (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()];
        }
        private void SetActualPicIndex(int iVirtualIndex, int iRealIndex)
        {
            IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()] = iRealIndex;
        }

        /// <summary>
        /// Maps a one-based virtual trip number to the real number used in every per-trip key; as
        /// with the picture map, a missing key throws.
        /// </summary>
        private int GetActualTripIndex(int iVirtualIndex)
        {
            return
                (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {

            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
            IsolatedStorageSettings.ApplicationSettings.Save();

            NavigationService.Navigate(new Uri("/Itinerary.xaml?selectedItem=" + index.ToString(), UriKind.Relative));

        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // TripCount must already be set; it bounds the shift of trip mappings below.
            int iTotalTrips = (int)IsolatedStorageSettings.ApplicationSettings["TripCount"];

            if (iTotalTrips > 0)
            {
                if (MessageBoxResult.Cancel == MessageBox.Show("Are you sure you want to delete this trip? Deletion of a trip cannot be undone!", "Alert!", MessageBoxButton.OKCancel))
                {
                    return;
                }

                if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"))
                {
                    int iTotalPics = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index + 1).ToString() + ".PicCount"];

                    // Each virtual photo from 1 to iTotalPics is mapped to its real file name
                    // before that file is deleted.
                    for (int iPicIndex = 1; iPicIndex <= iTotalPics; iPicIndex++)
                    {
                        using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            isoStore.DeleteFile("Trip" + GetActualTripIndex(index + 1).ToString() + ".Pic" + GetActualPicIndex(iPicIndex).ToString());
                        }
                    }
                }

                // Closes the gap by shifting mappings down one. With 3 trips and index 0, virtual
                // 1 takes virtual 2's real number and virtual 2 takes virtual 3's; TripCount then
                // becomes 2, so virtual 3 is no longer reached.
                for (int iTripIndex = index + 1; iTripIndex < iTotalTrips; iTripIndex++)
                {
                    SetActualTripIndex(iTripIndex, GetActualTripIndex(iTripIndex + 1));
                }

                IsolatedStorageSettings.ApplicationSettings["TripCount"] = iTotalTrips - 1;

                IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = true;
                IsolatedStorageSettings.ApplicationSettings.Save();

                // MainPage sees the flag and the RemoveBackEntry key, then drops the two most
                // recent back-stack entries, which include this page.
                NavigationService.Navigate(new Uri("/MainPage.xaml?RemoveBackEntry=1", UriKind.Relative));
            }
        }
        /// <summary>
        /// Counterpart of GetActualTripIndex, used only while closing the gap after a deletion.
        /// </summary>
        private void SetActualTripIndex(int iVirtualIndex, int iRealIndex)
        {
            IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"] = iRealIndex;
        }
    }
}
