using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace eQSLMaster.Tests
{
    public class FormTests
    {
        private const string KEY = "Software\\ZaltaTia\\eQSLMaster";

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Call(object owner, string name)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { null, EventArgs.Empty });
        }

        public FormTests()
        {
            StubServer.Start();
        }

        [Fact]
        public void SettingsAndSearchRangeAreSavedOnAFirstRun()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
            using (SettingsForm settings = new SettingsForm())
            {
                ((CheckBox)Field(settings, "checkBoxDownloadQSL")).Checked = true;
                Call(settings, "OnOK");
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY))
            {
                Assert.Equal(1, key.GetValue("DownloadQSL"));
            }

            Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
            using (OfflineSearchForm search = new OfflineSearchForm(new WebModel()))
            {
                ((DateTimePicker)Field(search, "dateTimeFrom")).Value = new DateTime(2016, 2, 1);
                Call(search, "OnApply");
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY))
            {
                Assert.Equal(2016, key.GetValue("OfflineYearFrom"));
                Assert.Equal(2, key.GetValue("OfflineMonthFrom"));
            }
        }

        [Fact]
        public void CardMenuActionReachesTheMainForm()
        {
            using (MainForm form = new MainForm())
            {
                Win32.COPYDATASTRUCT data;
                data.dwData = 1;
                data.cbData = XThumbnail.THUMBNAIL_MENU_SAVE_ADIF;
                data.lpData = "DL/K1ABC-1002";

                Win32.SendMessage(form.Handle, 74, 1, ref data);

                Assert.Equal("DL/K1ABC-1002", Field(form, "mThumbnailData"));
                Assert.Equal(XThumbnail.THUMBNAIL_MENU_SAVE_ADIF, Field(form, "mThumbailAction"));
                ((Timer)Field(form, "mTimerContextMenu")).Enabled = false;
            }
        }

        [Fact]
        public void StopInTheProgressWindowStopsTheWork()
        {
            using (MainForm form = new MainForm())
            using (ProgressForm progress = new ProgressForm(form))
            {
                form.mContinue = true;

                // The Stop button's click.
                typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field(progress, "buttonStop"), new object[] { EventArgs.Empty });

                Assert.False(form.mContinue);
            }
        }
    }
}
