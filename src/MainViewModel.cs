/*
 * Holds the bindable list of trips shown on the front page. LoadData walks virtual trip numbers 1
 * to TripCount, maps each through its "Trip{n}.RealTripIndex" setting to a storage number, and
 * adds an ItemViewModel with that trip's name, itinerary and timeframe. A trip with stored
 * pictures gets a thumbnail decoded from one of them chosen at random; any other trip gets a
 * bundled placeholder image. Each call rebuilds Items from scratch, and IsDataLoaded turns true
 * once a load has run.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;

namespace TripRecorder
{
    public class MainViewModel : INotifyPropertyChanged
    {

        public MainViewModel()
        {
            // Created once here; LoadData clears and refills this same collection, so bindings to
            // Items stay attached to it.
            this.Items = new ObservableCollection<ItemViewModel>();
        }

        /// <summary>
        /// A collection for ItemViewModel objects.
        /// </summary>
        public ObservableCollection<ItemViewModel> Items { get; private set; }		

		private string _sampleProperty = "Sample Runtime Property Value";
        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }
		

        /// <summary>
        /// Becomes true at the end of LoadData and is never set back to false in this class.
        /// </summary>
        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Create an item for each stored trip.
		/// It's on the front page. 
        /// </summary>
        public void LoadData()
        {
            int iTripCount = 0;
            WriteableBitmap wb = null;
            BitmapImage bmp = null;
            int iRealPicIndex;
            
            // Without a TripCount key the loop runs zero times and Items is left empty.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("TripCount"))
            {
                iTripCount = (int)IsolatedStorageSettings.ApplicationSettings["TripCount"];
            }

            this.Items.Clear();
            // Virtual numbers run 1 to iTripCount, so Items follows list order, while every data
            // key uses the mapped storage number.
            for(int i = 1; i <= iTripCount; i++)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("Trip" + GetActualTripIndex(i).ToString() + ".PicCount"))
                {
                    int iPicCount = (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(i).ToString() + ".PicCount"];
                    if (iPicCount > 0)
                    {
                        int iPicNum = 0;
                        double dAspectRatio = 0.0;

                        Random r = new Random(DateTime.Now.Millisecond);
                        using (System.IO.IsolatedStorage.IsolatedStorageFile isf = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // Random.Next excludes its upper bound, so with 4 pictures iPicNum is
                            // 1 to 4; it is a virtual picture number, mapped to the real one on
                            // the next line.
                            iPicNum = r.Next(1, iPicCount + 1);
                            iRealPicIndex = GetActualPicIndex(iPicNum, i);
                            // Aspect ratio and file name both use the real picture number under
                            // the trip's storage number.
                            dAspectRatio = (double)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(i).ToString() + ".PicAspect" + iRealPicIndex.ToString()];
                            using (IsolatedStorageFileStream fs = isf.OpenFile("Trip" + GetActualTripIndex(i).ToString() + ".Pic" + iRealPicIndex.ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {
                                // The thumbnail is 100 pixels high with its width scaled by the
                                // stored aspect ratio; an aspect of 1.5 gives 150 by 100.
                                wb = new WriteableBitmap((int)(100 * dAspectRatio), 100);
                                wb.LoadJpeg(fs);
                                this.Items.Add(new ItemViewModel
                                {
                                    ImageURI = wb,
                                    LineOne = IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(i).ToString()] as String,
                                    LineTwo = IsolatedStorageSettings.ApplicationSettings["TripItinerary" + GetActualTripIndex(i).ToString()] as String,
                                    LineThree = IsolatedStorageSettings.ApplicationSettings["TripHighlight" + GetActualTripIndex(i).ToString()] as String,
                                }
                                );

                            }
                        }

                    }
                    else
                    {
                        bmp = new BitmapImage();
                        // None makes the image load at once instead of being deferred.
                        bmp.CreateOptions = BitmapCreateOptions.None;
                        bmp.UriSource = new Uri("images/200x200.png", UriKind.Relative);
                        this.Items.Add(new ItemViewModel
                        {
                            ImageURI = bmp,
                            LineOne = IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(i).ToString()] as String,
                            LineTwo = IsolatedStorageSettings.ApplicationSettings["TripItinerary" + GetActualTripIndex(i).ToString()] as String,
                            LineThree = IsolatedStorageSettings.ApplicationSettings["TripHighlight" + GetActualTripIndex(i).ToString()] as String,
                        }
                        );
                    }
                }
                else
                {
                    // Same placeholder item as for a trip with zero pictures, here used when the
                    // trip has no PicCount key at all.
                    bmp = new BitmapImage();
                    bmp.CreateOptions = BitmapCreateOptions.None;
                    bmp.UriSource = new Uri("images/200x200.png", UriKind.Relative);
                    this.Items.Add(new ItemViewModel
                    {
                        ImageURI = bmp,
                        LineOne = IsolatedStorageSettings.ApplicationSettings["TripName" + GetActualTripIndex(i).ToString()] as String,
                        LineTwo = IsolatedStorageSettings.ApplicationSettings["TripItinerary" + GetActualTripIndex(i).ToString()] as String,
                        LineThree = IsolatedStorageSettings.ApplicationSettings["TripHighlight" + GetActualTripIndex(i).ToString()] as String,
                    }
                    );
                 }
            }

            this.IsDataLoaded = true;
        }



		public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// index is the trip's virtual number; picture mappings are kept per storage trip under
        /// "Trip{real}.RealPicIndex{virtual}".
        /// </summary>
        private int GetActualPicIndex(int iVirtualIndex, int index)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + GetActualTripIndex(index).ToString() + ".RealPicIndex" + iVirtualIndex.ToString()];
        }


        /// <summary>
        /// Same mapping read as the pages use; unboxing fails unless an int is stored under the
        /// key.
        /// </summary>
        private int GetActualTripIndex(int iVirtualIndex)
        {
            return (int)IsolatedStorageSettings.ApplicationSettings["Trip" + iVirtualIndex.ToString() + ".RealTripIndex"];
        }

    }
}
