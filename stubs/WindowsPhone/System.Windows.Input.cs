// Stand-in of the Windows Phone platform: System.Windows.Input, the touch gestures' arguments.
namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class ManipulationStartedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Never set here, so it stays (0, 0); the phone gives the touch point.
        /// </summary>
        public Point ManipulationOrigin { get; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationDelta TotalManipulation { get; internal set; }
    }

    public class ManipulationDelta
    {
        public Point Translation { get; internal set; }
    }
}
