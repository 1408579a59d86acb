/*
 * Hosts the application. It builds the root frame once, attaches it as the visual root after the
 * first navigation, and exposes one view model that every page shares, created on first access. It
 * clears the "Navigation Incomplete" setting at startup, so pages that cast that key to bool find
 * it present. It reloads the view model data whenever the app is reactivated. Under a debugger it
 * breaks on failures and keeps the screen from going idle.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace TripRecorder
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;

        public static MainViewModel ViewModel
        {
            get
            {
                // The first reader of ViewModel creates it, and later reads reuse the same
                // instance.
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            UnhandledException += Application_UnhandledException;

            InitializeComponent();

            // This is set in memory only, without Save. Pages read this key with a bool cast, so
            // it must exist before any page's OnNavigatedTo runs.
            IsolatedStorageSettings.ApplicationSettings["Navigation Incomplete"] = false;


            InitializePhoneApplication();

            if (Debugger.IsAttached)
            {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {           
            ViewModel.LoadData();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
        

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }


        #region Phone application initialization

        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // The handler detaches itself after the first navigation, so the root visual is
            // assigned only once.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion
    }
}
