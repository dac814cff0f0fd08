/*
 * Checks licence handling in three ways: activating a key through the Information screen, the
 * validity rules of LicenseData, and how LicenseManager reads and writes its stored copy in
 * PlayerPrefs. The storage tests build each manager through StartWithStoredLicence, which writes a
 * licence into PlayerPrefs first, so the manager finds it at start.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace PRIBEVIA.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Pattern for the end date given to LicenseData, so parsing round-trips. For example,
        /// 2999-01-02 03:04:05 becomes that exact DateTime.
        /// </summary>
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        [Fact]
        public void ALicenceKeyIsRefusedWithoutTheLicenceServerAndFiveSignsStayTheLimit()
        {
            AppSession app = AppSession.Warm();
            app.Run("tap MenuButton");
            app.Run("tap Navigation/Information");
            app.Run("type Licence/Key ABCD-1234");
            app.Run("tap Licence/Activate");

            Assert.Equal("Lizenz konnte nicht aktiviert werden (GenericError)", app.Get<TMPro.TMP_Text>("Toast/Text").text);
            app.Run("type Licence/Key ");
            app.Run("tap Licence/Activate");

            // Activating with a key and then with an empty key each log the same warning, so the
            // count is 2.
            Assert.Equal(2, app.Log.Count(l => l == "Warning: LicenseKeyEntry.OnLicenseClaimed(): licence not activated: GenericError"));
            Assert.False(CoreData.Instance.LicenseManager.HasValidLicense);
            Assert.Equal(5, CoreData.Instance.GestureContainer.NormalGestures.Count);
        }

        [Fact]
        public void LicenseDataParsesItsEndDateAndIsValidOnlyUnexpiredAndVerified()
        {
            LicenseData license = new LicenseData("key", "2999-01-02 03:04:05");
            Assert.Equal(new DateTime(2999, 1, 2, 3, 4, 5), license.LicenseEndDate);
            Assert.True(license.IsValid);

            license.NeedsVerification = true;
            Assert.False(license.IsValid);
            // An end date one minute in the past makes the licence invalid. So does a null date
            // string. Neither needs NeedsVerification to be set.
            Assert.False(new LicenseData("key", DateTime.Now.AddMinutes(-1).ToString(Format)).IsValid);
            Assert.False(new LicenseData("key", null).IsValid);
        }

        private static LicenseManager StartWithStoredLicence(DateTime licenceEnd, DateTime storedUntil)
        {
            UnityEngine.Player.Reset();
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
            Application.persistentDataPath = AppSession.NewFolder();
            LicenseData license = new LicenseData("ABCD-1234", licenceEnd.ToString(Format));
            // storedUntil uses the default DateTime.ToString format, not Format. The last test
            // compares expiryDateString against that default format.
            PlayerPrefs.SetString("LICENSE_PREFS", JsonConvert.SerializeObject(new LicenseManager.PlayerPrefsLicenseData(license, storedUntil.ToString())));
            return new GameObject("LicenseManager").AddComponent<LicenseManager>();
        }

        [Fact]
        public void AStoredLicenceIsTakenAtStartUntilItsStorageDateThenNeedsTheServer()
        {
            LicenseManager fresh = StartWithStoredLicence(DateTime.Now.AddDays(60), DateTime.Now.AddDays(10));
            Assert.True(fresh.HasValidLicense);
            Assert.Equal("ABCD-1234", fresh.License.LicenseKey);

            // A storage date one day past marks the licence for verification. Once Player.Settle
            // runs, the licence is expected to be invalid.
            LicenseManager due = StartWithStoredLicence(DateTime.Now.AddDays(60), DateTime.Now.AddDays(-1));
            Assert.True(due.License.NeedsVerification);
            UnityEngine.Player.Settle();
            Assert.False(due.HasValidLicense);
        }

        [Fact]
        public void AWrittenLicenceIsStoredForThirtyDaysOrUntilItsEndIfSooner()
        {
            LicenseManager manager = StartWithStoredLicence(DateTime.Now.AddDays(60), DateTime.Now.AddDays(10));
            DateTime soon = DateTime.Now.AddDays(5);
            manager.WritePlayerPrefsLicense(new LicenseData("ABCD-1234", soon.ToString(Format)));
            Assert.Equal(soon.ToString(), manager.CheckLocalLicense().expiryDateString);

            manager.WritePlayerPrefsLicense(new LicenseData("ABCD-1234", DateTime.Now.AddDays(90).ToString(Format)));
            LicenseManager.PlayerPrefsLicenseData stored = manager.CheckLocalLicense();
            // A 90-day licence is stored for only 30 days from now. The one-minute window covers
            // the time between the write and this check.
            Assert.InRange(DateTime.Parse(stored.expiryDateString), DateTime.Now.AddDays(30).AddMinutes(-1), DateTime.Now.AddDays(30));
            Assert.Equal("ABCD-1234", stored.licenseData.LicenseKey);
        }
    }
}
