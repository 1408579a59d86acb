/*
 * Checks the main page over an empty store, that a saved trip is listed again after a relaunch,
 * and that About returns to the list.
 */
using Xunit;

namespace TripRecorder.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartWithNoTripsShowsTheTipAndAnEmptyList()
        {
            string screen = Phone.Screen();

            Assert.StartsWith("== MainPage", screen);
            Assert.Contains("Tip: No trips yet", screen);
            Assert.Contains("MainListBox: list", screen);
            // List rows begin with two spaces and a dash, so none appear.
            Assert.DoesNotContain("  - ", screen);
        }

        [Fact]
        public void TripsAreListedAgainAfterARestart()
        {
            AddTrip("Rome", "Forum");
            Run("", "quit");

            // Start makes a new phone and app over the same store, which only the base constructor
            // clears.
            Start();

            Assert.Contains("Tip: (collapsed)", Phone.Screen());
            Assert.Contains("  - image 200x200 | Rome | Forum |", Phone.Screen());
        }

        [Fact]
        public void AboutOpensAndBackReturnsToTheTrips()
        {
            Assert.StartsWith("== About", Run("", "press about"));
            Assert.StartsWith("== MainPage", Run("", "back"));
            Assert.True(Phone.Running);
        }
    }
}
