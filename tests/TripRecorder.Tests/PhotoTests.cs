/*
 * Drives a trip's photos through the console phone. The base constructor clears the store and
 * launches the app, and the constructor here adds the trip Rome. Pictures reach the app as chooser
 * answers, one file path per line, and an empty answer cancels the chooser. Checks read the screen
 * and what the app left in isolated storage.
 */
using System.IO.IsolatedStorage;
using SkiaSharp;
using Xunit;

namespace TripRecorder.Tests
{
    public class PhotoTests : PhoneTest
    {
        /// <summary>
        /// The 300x200 picture has an aspect of 300/200 = 1.5, which is read back from the
        /// settings. The 200x400 one is 1:2, so on the photo page the two show as 1200x800 and
        /// 400x800 and can be told apart.
        /// </summary>
        readonly string wide = Picture(300, 200, SKEncodedImageFormat.Jpeg);
        readonly string tall = Picture(200, 400, SKEncodedImageFormat.Png);

        public PhotoTests()
        {
            AddTrip("Rome", "Forum");
        }

        [Fact]
        public void AddingAPhotoStoresItAsJpegAndCancellingStoresNothing()
        {
            // With no answer the chooser is cancelled, so Expand stays collapsed, as before any
            // photo.
            Assert.Contains("Expand: (collapsed)", Run("", "select MainListBox 0", "press photo"));

            string screen = Run(wide, "press photo");

            // 225x150 keeps the 1.5 aspect of the 300x200 source.
            Assert.Contains("imgCenter: image 225x150", screen);
            Assert.Contains("Expand: expand", screen);
            // The first trip's keys are numbered 1, and so is its first photo, which gets the
            // default tag text.
            Assert.Equal(1.5, (double)IsolatedStorageSettings.ApplicationSettings["Trip1.PicAspect1"]);
            Assert.Equal("Photo not tagged!", IsolatedStorageSettings.ApplicationSettings["Trip1.PicTag1"]);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var photo = store.OpenFile("Trip1.Pic1", System.IO.FileMode.Open))
                Assert.Equal(SKEncodedImageFormat.Jpeg, SKCodec.Create(photo).EncodedFormat);
            // Back on the list, the trip row shows the photo as a 150x100 thumbnail, again 1.5 to
            // 1.
            Assert.Contains("  - image 150x100 | Rome | Forum |", Run("", "back"));
        }

        [Fact]
        public void BrowsingWrapsRoundAndOnlyAStraightPortraitSwipeTurns()
        {
            // With no photo yet, tapping imgCenter stays on the details.
            Assert.StartsWith("== DetailsPage", Run("", "select MainListBox 0", "tap imgCenter"));
            // There are two chooser visits, so the two paths go one per line.
            Run(wide + "\n" + tall, "press photo", "press photo");

            string screen = Run("", "tap imgCenter");
            Assert.Contains("PhotoBox: image 1200x800", screen);
            Assert.Contains("PhotoTag: Photo not tagged!", screen);
            Assert.Contains("PhotoBox: image 400x800", Run("", "press next"));
            // Next from the last photo wraps round to the first.
            Assert.Contains("PhotoBox: image 1200x800", Run("", "press next"));
            Assert.Contains("PhotoBox: image 400x800", Run("", "press previous"));
            // A rightward swipe from the second photo turns back to the first.
            Assert.Contains("PhotoBox: image 1200x800", Run("", "swipe PhotoBox 150 0"));
            // The 80 of vertical movement makes the swipe not straight, so the photo does not
            // turn.
            Assert.Contains("PhotoBox: image 1200x800", Run("", "swipe PhotoBox -150 80"));
            // In landscape, even a straight swipe leaves the photo as it is.
            Assert.Contains("PhotoBox: image 1200x800", Run("", "rotate landscape", "swipe PhotoBox -150 0"));
            // Back in portrait, the same leftward swipe turns to the second photo.
            Assert.Contains("PhotoBox: image 400x800", Run("", "rotate portrait", "swipe PhotoBox -150 0"));
        }

        [Fact]
        public void TaggingStoresTheTagAndReturnsToThePhoto()
        {
            Run(wide, "select MainListBox 0", "press photo", "tap imgCenter");

            // The tag page is titled with the trip name and prefilled with the current tag.
            string screen = Run("", "press tag");
            Assert.Contains("PageTitle: Rome", screen);
            Assert.Contains("PhotoTagTxt: Photo not tagged!", screen);

            screen = Run("", "type PhotoTagTxt Colosseum", "press save");
            Assert.StartsWith("== Photo", screen);
            Assert.Contains("PhotoTag: Colosseum", screen);
            // Back from the photo reaches the details, so saving did not leave the tag page on the
            // back stack.
            Assert.StartsWith("== DetailsPage", Run("", "back"));
        }

        [Fact]
        public void DeletingPhotosAsksFirstAndTheLastReturnsToTheDetails()
        {
            Run(wide + "\n" + tall, "select MainListBox 0", "press photo", "press photo", "tap imgCenter", "press next");

            Assert.Contains("PhotoBox: image 400x800", Run("cancel", "press delete"));
            // Confirming deletes the shown second photo, shows the remaining one and removes its
            // file.
            Assert.Contains("PhotoBox: image 1200x800", Run("ok", "press delete"));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.False(store.FileExists("Trip1.Pic2"));

            // Deleting the only photo left returns to the details, where Expand collapses as with
            // no photos.
            string screen = Run("ok", "press delete");
            Assert.StartsWith("== DetailsPage", screen);
            Assert.Contains("Expand: (collapsed)", screen);
        }

        [Fact]
        public void ComingBackFromTheChooserReloadsTheTripList()
        {
            // The second chooser visit reads the empty line and is cancelled.
            Run(wide + "\n\n", "select MainListBox 0", "press photo", "press photo");

            // Items[0] is 100 pixels high, like the 150x100 list thumbnail, not 200 as for a trip
            // without a photo. So the static view model was reloaded after the chooser.
            Assert.Equal(100, App.ViewModel.Items[0].ImageURI.PixelHeight);
        }
    }
}
