using System.ComponentModel;

using System.Windows.Media.Imaging;

using System;
namespace TripRecorder
{
    /// <summary>
    /// Row model for one trip in the trip list: a thumbnail plus three text lines, each raising
    /// PropertyChanged only when the value actually changes.
    /// </summary>
    public class ItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds a decoded bitmap rather than a URI; it is either a WriteableBitmap of a stored
        /// photo or a BitmapImage of the placeholder.
        /// </summary>
        private BitmapSource _imageURI;
        public BitmapSource ImageURI
        {
            get
            {
                return _imageURI;
            }
            set
            {
                // Reference comparison for bitmaps, so assigning the same instance again raises no
                // notification.
                if (value != _imageURI)
                {
                    _imageURI = value;
                    NotifyPropertyChanged("ImageURI");
                }
            }
        }
        private string _lineOne;		
	/// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string LineOne
        {
            get
            {
                return _lineOne;
            }
            set
            {
                if (value != _lineOne)
                {
                    _lineOne = value;
                    NotifyPropertyChanged("LineOne");
                }
            }
        }

        private string _lineTwo;
        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string LineTwo
        {
            get
            {
                return _lineTwo;
            }
            set
            {
                if (value != _lineTwo)
                {
                    _lineTwo = value;
                    NotifyPropertyChanged("LineTwo");
                }
            }
        }

        private string _lineThree;
        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string LineThree
        {
            get
            {
                return _lineThree;
            }
            set
            {
                if (value != _lineThree)
                {
                    _lineThree = value;
                    NotifyPropertyChanged("LineThree");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
