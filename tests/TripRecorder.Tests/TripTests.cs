/*
 * Drives trip handling on the console phone: adding with a check on each field, viewing, editing,
 * notes, deleting and the details layout when turned. Message box texts are read from the phone's
 * output, while pages and fields are read from the screen.
 */
using System;
using System.Globalization;
using Xunit;

namespace TripRecorder.Tests
{
    public class TripTests : PhoneTest
    {
        [Fact]
        public void AddRefusesPlaceholdersThenSavesTheTrip()
        {
            string screen = Run("", "press add");
            // A new trip's timeframe starts as today's month and year in invariant culture: an
            // abbreviated month, a comma and the four-digit year.
            Assert.Contains("Highlight: " + DateTime.Today.ToString("MMM, yyyy", CultureInfo.InvariantCulture), screen);

            // Tapping the name clears it, and saving with it empty is refused, leaving the field
            // blank.
            Assert.Contains("TripName: \n", Run("", "tap TripName", "press save"));
            // Here the first save fails on the untouched itinerary and the second on the timeframe
            // text Timeframe. Together with the refusal above, that makes the three messages
            // below.
            Run("", "type TripName Rome", "press save", "tap StartEdit", "type StartEdit Forum", "type Highlight Timeframe", "press save");
            string output = Phone.Output.ToString();
            Assert.Contains("Please name your trip!", output);
            Assert.Contains("Please type in the itinerary!", output);
            Assert.Contains("Please type in timeframe!", output);

            // A valid month and year saves the trip and opens its details.
            Assert.StartsWith("== DetailsPage FromItinerary=0,1", Run("", "type Highlight May, 2026", "press save"));
            screen = Run("", "back");
            Assert.StartsWith("== MainPage", screen);
            // A list row joins image, name, itinerary and timeframe with bars.
            Assert.Contains("  - image 200x200 | Rome | Forum | May, 2026", screen);
        }

        [Fact]
        public void SelectingATripShowsItsDetails()
        {
            AddTrip("Rome", "Forum");
            AddTrip("Oslo", "Fjords");

            string screen = Run("", "select MainListBox 1");

            // The details open with the selected index, here 1 for the second trip.
            Assert.StartsWith("== DetailsPage selectedItem=1", screen);
            Assert.Contains("\nOslo\nFjords\n", screen);
            Assert.Contains("Expand: (collapsed)", screen);
        }

        [Fact]
        public void EditStoresTheSameTripAndBackGoesToTheList()
        {
            AddTrip("Rome", "Forum");

            Assert.Contains("TripName: Rome", Run("", "select MainListBox 0", "press edit"));
            // Saving an edit returns to the details with the new name.
            Assert.Contains("\nNaples\nForum\n", Run("", "type TripName Naples", "press save"));
            string screen = Run("", "back");

            Assert.StartsWith("== MainPage", screen);
            Assert.Contains("  - image 200x200 | Naples | Forum |", screen);
            // Rome is gone, so the edit replaced the trip rather than adding one.
            Assert.DoesNotContain("Rome", screen);
        }

        [Fact]
        public void EditAfterDeletingAnEarlierTripKeepsItsNotes()
        {
            AddTrip("Rome", "Forum");
            AddTrip("Oslo", "Fjords");
            AddTrip("Lima", "Andes");
            // Lima, third in the list, gets a note.
            Run("", "select MainListBox 2", "press note", "type Note Lima notes", "press save", "back");
            Run("ok", "select MainListBox 1", "press delete");

            // After Oslo is deleted, Lima moves up to index 1, and its edited details must still
            // show the note written before.
            string screen = Run("", "select MainListBox 1", "press edit", "type TripName Cusco", "press save");

            Assert.Contains("\nCusco\nAndes\n", screen);
            Assert.Contains("Lima notes", screen);
        }

        [Fact]
        public void NotesAddADatedLineOnEachVisit()
        {
            AddTrip("Rome", "Forum");
            // Each note visit prefills today's long date followed by a colon and a space.
            string dated = DateTime.Today.ToLongDateString() + ": ";

            string screen = Run("", "select MainListBox 0", "press note");
            Assert.Contains("PageTitle: Rome", screen);
            Assert.Contains("Note: " + dated, screen);

            // Two saved visits give two dated lines, each indented in the details' ListContent.
            Assert.Contains("ListContent: \n    " + dated + "\n    " + dated + "\n", Run("", "press save", "press note", "press save"));
            Assert.StartsWith("== MainPage", Run("", "back"));
        }

        [Fact]
        public void DeleteAsksThenRemovesTheTripAndBackCloses()
        {
            AddTrip("Rome", "Forum");
            AddTrip("Oslo", "Fjords");

            // Cancelling the confirmation leaves the details open.
            Assert.StartsWith("== DetailsPage", Run("cancel", "select MainListBox 0", "press delete"));
            string screen = Run("ok", "press delete");

            Assert.StartsWith("== MainPage", screen);
            Assert.DoesNotContain("Rome", screen);
            Assert.Contains("  - image 200x200 | Oslo | Fjords |", screen);
            Run("", "back");
            // Back from the main page closes the app.
            Assert.False(Phone.Running);
        }

        [Fact]
        public void TurningTheDetailsSetsTheListsBottomMargin()
        {
            AddTrip("Rome", "Forum");
            Run("", "select MainListBox 0");

            // The details' list keeps a top margin of 220, and its bottom margin is 0 in landscape
            // and 100 in portrait.
            Assert.Contains("List: list, margin 0,220,0,0", Run("", "rotate landscape"));
            Assert.Contains("List: list, margin 0,220,0,100", Run("", "rotate portrait"));
        }
    }
}
