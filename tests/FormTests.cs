/*
 * Drives the forms through reflection. Field, SetField and Call reach private fields and (object,
 * EventArgs) handlers, and each test sets up by hand the state a live session would leave. The
 * constructor starts StubServer before every test, since xUnit builds a new instance for each
 * test. The settings test writes under KEY in the current user's registry and deletes that subtree
 * first, so each part begins from a first run.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace eQSLMaster.Tests
{
    public class FormTests
    {
        private const string KEY = "Software\\ZaltaTia\\eQSLMaster";

        /// <summary>
        /// Looks only at fields declared on the runtime type; an unknown name makes GetField return
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        internal static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
        }

        /// <summary>
        /// Matches only handlers that take (object, EventArgs) and calls them with a null sender,
        /// so the handler must not use its sender.
        /// </summary>
        internal static void Call(object owner, string name)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(object), typeof(EventArgs) }, null).Invoke(owner, new object[] { null, EventArgs.Empty });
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
                // GetValue returns a boxed int, so the checked box is expected as the DWORD 1.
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
                // The From picker, set to 1 February 2016, is expected to be stored as year 2016
                // and month 2.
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

                // The message is handed straight to the form's WndProc on this thread, so the
                // fields can be checked right after the call.
                Win32.SendMessage(form.Handle, 74, 1, ref data);

                Assert.Equal("DL/K1ABC-1002", Field(form, "mThumbnailData"));
                Assert.Equal(XThumbnail.THUMBNAIL_MENU_SAVE_ADIF, Field(form, "mThumbailAction"));
                ((Timer)Field(form, "mTimerContextMenu")).Enabled = false;
            }
        }

        [Fact]
        public void CardImagesAreExportedUnderTheirCacheNames()
        {
            WebModel model = new WebModel();
            string cached = Path.Combine(model.GetQSLCachePath(), "D", "DL-K1ABC-1002.png");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cached, "card");
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);

            using (MainForm form = new MainForm())
            using (ProgressForm progress = new ProgressForm(form))
            {
                // As OnLoad and OnSaveAllAsImages leave them; the progress window's handle exists.
                SetField(form, "mModel", model);
                SetField(form, "mProgressForm", progress);
                // Reading Handle creates the window's handle if it has none yet.
                Assert.NotEqual(IntPtr.Zero, progress.Handle);
                ArrayList cards = new ArrayList { new eQSL { Call = "DL/K1ABC", QSLID = "1002" }, new eQSL { Call = "W2XX", QSLID = "1006" } };

                form.GetType().GetMethod("SaveQSLs", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { cards, folder });
            }

            // Only the first card has a cached image, so the folder is expected to hold just that
            // file under its cache name; W2XX-1006 adds nothing.
            Assert.Equal(new[] { Path.Combine(folder, "DL-K1ABC-1002.png") }, Directory.GetFiles(folder));
        }

        [Fact]
        public void FilterAfterAnOnlineSearchClosesItsProgressWindow()
        {
            using (MainForm form = new MainForm())
            using (Timer failSafe = new Timer { Interval = 5000 })
            {
                // As OnLoad and an online search leave them.
                SetField(form, "mArraySearchResults", new ArrayList());
                SetField(form, "mOnlineMode", true);
                SetField(form, "mInSearch", true);
                Assert.NotEqual(IntPtr.Zero, ((Control)Field(form, "panelQSLs")).Handle);
                bool closedByTest = false;
                // If the handler leaves its progress window open, this WinForms timer ticks on the
                // UI thread after 5 s, closes the window and sets closedByTest, which fails the
                // test instead of letting it hang.
                failSafe.Tick += (sender, e) => { failSafe.Stop(); closedByTest = true; ((Form)Field(form, "mProgressForm")).Close(); };
                failSafe.Start();

                Call(form, "OnShowNotConfirmed");

                Assert.False(closedByTest);
            }
        }

        [Fact]
        public void StopInTheProgressWindowStopsTheWork()
        {
            using (MainForm form = new MainForm())
            using (ProgressForm progress = new ProgressForm(form))
            {
                // Set first, so the assertion shows that the click cleared it.
                form.mContinue = true;

                // The Stop button's click.
                typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field(progress, "buttonStop"), new object[] { EventArgs.Empty });

                Assert.False(form.mContinue);
            }
        }
    }
}
