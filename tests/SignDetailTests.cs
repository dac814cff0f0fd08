/*
 * Checks the sign video screen and the alphabet and PMS wheel screens. Each test opens a screen
 * with scripted taps, then reads title text, picture sprite names, player speed and volume, or
 * wheel text colours. OpenSign goes in through the start screen's sign button, then a category,
 * then a sign.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Clipboard = DeviceClipboard.Clipboard;

namespace PRIBEVIA.Tests
{
    public class SignDetailTests
    {
        private const string Video = "VideoScreenSignLanguage";

        private static AppSession OpenSign(string category, string sign)
        {
            AppSession app = AppSession.Warm();
            app.Run("tap StartScreen/SignButton");
            app.Run("tap Categories/Grid/Content/" + category);
            app.Run("tap Signs/Grid/Content/" + sign);
            return app;
        }

        private static string Picture(AppSession app, string path)
        {
            // Returns null instead of throwing when the image has no sprite.
            return app.Get<Image>(path).sprite?.name;
        }

        [Fact]
        public void OpeningASignShowsItsTitleWithPartsAndSynonymsItsPictureAndItsSymbol()
        {
            AppSession app = OpenSign("Alle Gebärden A-Z", "Guten Morgen");
            // The title joins the sign name and its parts or synonyms with a bar.
            Assert.Contains("Title \"Guten Morgen | gut + Morgen\"", app.Screen);
            // A sign without its own picture shows the placeholder sprite.
            Assert.Equal("placeholder_sign_img", Picture(app, Video + "/Preview"));
            Assert.Equal("guten_morgen_mtc", Picture(app, Video + "/Metacom"));

            app.Run("tap " + Video + "/Back");
            app.Run("tap Signs/Grid/Content/Mama");
            Assert.Contains("Title \"Mama | Mutter\"", app.Screen);
            Assert.Equal("mama_img", Picture(app, Video + "/Preview"));
            Assert.Equal("mama_mtc", Picture(app, Video + "/Metacom"));
        }

        [Fact]
        public void PlayShowsTheVideoUntilTheClipEndsAndTheTogglesSetSpeedAndSound()
        {
            AppSession app = OpenSign("Familie", "Mama");
            VideoPlayer player = app.Get<VideoPlayer>(Video + "/Video");
            AudioSource audio = app.Get<AudioSource>(Video + "/Video");

            app.Run("tap " + Video + "/FooterPaused/Speed");
            // The speed toggle switches between half and normal speed. The sound toggle switches
            // between muted and full volume.
            Assert.Equal(0.5f, player.playbackSpeed);
            app.Run("tap " + Video + "/FooterPaused/Speed");
            Assert.Equal(1f, player.playbackSpeed);
            app.Run("tap " + Video + "/FooterPaused/Sound");
            Assert.Equal(0f, audio.volume);
            app.Run("tap " + Video + "/FooterPaused/Sound");
            Assert.Equal(1f, audio.volume);

            app.Run("tap " + Video + "/FooterPaused/Play");
            Assert.True(app.Shown(Video + "/VideoOutput"));
            Assert.True(app.Shown(Video + "/FooterPlaying"));
            Assert.False(app.Shown(Video + "/FooterPaused"));
            Assert.False(app.Shown(Video + "/Preview"));

            // After 1.5 seconds the clip is expected to have ended. The screen is back to the
            // paused footer and preview, and the controls are in the Stop state.
            app.Run("wait 1.5");
            Assert.True(app.Shown(Video + "/FooterPaused"));
            Assert.False(app.Shown(Video + "/FooterPlaying"));
            Assert.True(app.Shown(Video + "/Preview"));
            Assert.Equal(VideoPlayerControls.VideoState.Stop, app.Get<VideoPlayerControls>(Video + "/Video").CurrentState);
        }

        [Fact]
        public void ZoomSwitchesThePictureOnlyForASignWithAZoomPictureAndCopyHandsPictureAndIdToTheClipboard()
        {
            AppSession app = OpenSign("Alle Gebärden A-Z", "Hund");
            app.Run("tap " + Video + "/FooterPaused/Zoom");
            Assert.Equal("hund_zoom", Picture(app, Video + "/Preview"));
            app.Run("tap " + Video + "/FooterPaused/Zoom");
            Assert.Equal("hund_img", Picture(app, Video + "/Preview"));

            app.Run("tap " + Video + "/Back");
            app.Run("tap Signs/Grid/Content/Katze");
            // Katze has no zoom picture, so its zoom button is hidden.
            Assert.False(app.Shown(Video + "/FooterPaused/Zoom"));
            app.Run("tap " + Video + "/FooterPaused/Copy");
            Assert.Equal("katze", Clipboard.LastLabel);
            // The first four bytes of the copied image are checked against the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Clipboard.LastImage[..4]);
        }

        [Fact]
        public void TheAlphabetAndPmsWheelsCentreTheirLastEntryFirstAndShowTheCentredSign()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Alphabet");
            // Entries are laid out last first. The last entry, A, starts centred, which is why the
            // preview shows it.
            Assert.Equal(new[] { "C", "B", "A" }, app.Cells("VideoScreenAlphabet/Wheel/Content"));
            Assert.Equal("buchstabe_a_img", Picture(app, "VideoScreenAlphabet/Preview"));

            // Swiping to an entry centres it and switches both the preview and the symbol picture.
            app.Run("swipe VideoScreenAlphabet/Wheel/Content/C");
            Assert.Equal("buchstabe_c_img", Picture(app, "VideoScreenAlphabet/Preview"));
            Assert.Equal("buchstabe_c_mtc", Picture(app, "VideoScreenAlphabet/Metacom"));

            app.Run("tap MenuButton");
            app.Run("tap Navigation/PMS");
            Assert.Equal(new[] { "Bitte", "Nein", "Ja" }, app.Cells("VideoScreenPMS/Wheel/Content"));
            Assert.Equal("pms_ja_img", Picture(app, "VideoScreenPMS/Preview"));
            app.Run("swipe VideoScreenPMS/Wheel/Content/Bitte");
            Assert.Equal("pms_bitte_img", Picture(app, "VideoScreenPMS/Preview"));
        }

        [Fact]
        public void GoingBackToASignClicksTheFirstFilterButtonThatIsNotOn()
        {
            AppSession app = OpenSign("Familie", "Mama");
            void LeaveAndComeBack()
            {
                app.Run("tap MenuButton");
                app.Run("tap Navigation/Basics");
                app.Run("tap BasicScreen/Back");
            }

            // The Sign filter hides the title and the symbol. Coming back shows them again. After
            // choosing All, coming back shows the title but not the symbol.
            app.Run("tap " + Video + "/Filters/Sign");
            Assert.False(app.Shown(Video + "/Title"));
            Assert.False(app.Shown(Video + "/Metacom"));
            LeaveAndComeBack();
            Assert.True(app.Shown(Video + "/Title"));
            Assert.True(app.Shown(Video + "/Metacom"));

            app.Run("tap " + Video + "/Filters/All");
            LeaveAndComeBack();
            Assert.True(app.Shown(Video + "/Title"));
            Assert.False(app.Shown(Video + "/Metacom"));
        }

        [Fact]
        public void TheWheelColoursTheCentredEntryAndTheOneBeforeGoesBackToUnselected()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Alphabet");
            // The indices follow layout order, so [0] is C and [2] is A.
            TMP_Text C = app.Get<TMP_Text>("VideoScreenAlphabet/Wheel/Content/WheelEntry(Clone)[0]/Text");
            TMP_Text A = app.Get<TMP_Text>("VideoScreenAlphabet/Wheel/Content/WheelEntry(Clone)[2]/Text");
            // Unselected entries use this grey, and the centred entry is black.
            Color unselected = new Color(156 / 255f, 158 / 255f, 156 / 255f);
            Assert.Equal(Color.black, A.color);
            Assert.Equal(unselected, C.color);

            app.Run("swipe VideoScreenAlphabet/Wheel/Content/C");
            Assert.Equal(Color.black, C.color);
            Assert.Equal(unselected, A.color);
        }
    }
}
