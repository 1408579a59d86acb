// Stand-in of the Windows Phone platform: Microsoft.Phone.Controls, Shell and Tasks (pages, the
// frame with its back stack, the app's lifetime, the app bar, the photo chooser).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        Portrait,
        Landscape,
        LandscapeLeft,
        LandscapeRight
    }

    public enum SupportedPageOrientation
    {
        Portrait,
        PortraitOrLandscape
    }

    public class OrientationChangedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationPage : UIElement
    {
        public UIElement Content { get; set; }
        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public PageOrientation Orientation { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo()
        {
            // The arguments here carry nothing, unlike the phone's NavigationEventArgs, which hold
            // the Uri navigated to.
            OnNavigatedTo(new NavigationEventArgs());
        }

        /// <summary>Turns the page, where it supports both orientations.</summary>
        internal void Rotate(PageOrientation orientation)
        {
            if (SupportedOrientations != SupportedPageOrientation.PortraitOrLandscape)
                return;
            Orientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs());
        }
    }

    /// <summary>Shows one page at a time and keeps the instances left behind in a back stack.</summary>
    public class PhoneApplicationFrame : UIElement
    {
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            Current = this;
        }

        /// <summary>The frame that the app made, which the phone navigates.</summary>
        internal static PhoneApplicationFrame Current { get; private set; }

        internal PhoneApplicationPage Page { get; private set; }

        internal bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;
        /// <summary>
        /// Never raised in this stub: an unknown page or a bad query throws out of Navigate
        /// instead.
        /// </summary>
        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>Creates the page of "/X.xaml?query" and shows it.</summary>
        public bool Navigate(Uri source)
        {
            // Navigation finishes inside this call, with the new page already shown and its events
            // raised, unlike the phone, where it completes later.
            string[] parts = source.OriginalString.Split('?');
            var page = (PhoneApplicationPage)Activator.CreateInstance(XamlLoader.PageType(parts[0]));
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1].Split('&') : new string[0])
                .Select(p => p.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1])));
            if (Page != null)
                backStack.Push(Page);
            Show(page);
            return true;
        }

        public void GoBack()
        {
            Show(backStack.Pop());
        }

        public void RemoveBackEntry()
        {
            if (backStack.Count > 0)
                backStack.Pop();
        }

        void Show(PhoneApplicationPage page)
        {
            Page = page;
            page.RaiseNavigatedTo();
            page.RaiseLoaded();
            Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        /// <summary>
        /// Disabled is the only member, so a new service's UserIdleDetectionMode reads Disabled,
        /// unlike the phone, where it starts Enabled; setting it does nothing here.
        /// </summary>
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseDeactivatedAndActivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBar
    {
        public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        OK,
        Cancel
    }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
        public Stream ChosenPhoto { get; internal set; }
    }

    /// <summary>Asks the console phone for a picture file's path; an empty line cancels.</summary>
    public class PhotoChooserTask
    {
        /// <summary>
        /// Ignored by this stub; on the phone it offers the camera in the chooser.
        /// </summary>
        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            ConsolePhone.Current.ChoosePhoto(result => Completed?.Invoke(this, result));
        }
    }
}
