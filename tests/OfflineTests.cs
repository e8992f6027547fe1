/*
 * Tests offline use of archive months that WebModel saved while logged in. The constructor logs
 * in, removes the whole archive folder, caches January with two calls, February with three and
 * March with one, and then logs out, so every test starts logged out with exactly these months on
 * disk. Where an index file matters, a test checks twice, first with index.idx and then after
 * deleting it, to show that the month files alone give the same answer. The form checks reach
 * private members through FormTests and reflection and pump the message loop with DoEvents.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace eQSLMaster.Tests
{
    /// <summary>
    /// Archive months cached while logged in, then used after a logout.
    /// </summary>
    public class OfflineTests
    {
        /// <summary>
        /// Logged out by the end of the constructor; used only for offline calls afterwards.
        /// </summary>
        private readonly WebModel mModel;
        /// <summary>
        /// The folder SerializeArchive writes to, named after the login callsign.
        /// </summary>
        private readonly string mArchive;

        public OfflineTests()
        {
            mModel = StubServer.LoggedIn();
            mArchive = Path.Combine(StubServer.DataPath, "archive", "EA4XYZ");
            // Cleared first because other tests, such as ArchiveMonthIsKeptForOfflineMode, also
            // cache February and would change the counts.
            if (Directory.Exists(Path.Combine(StubServer.DataPath, "archive")))
            {
                Directory.Delete(Path.Combine(StubServer.DataPath, "archive"), true);
            }
            // Months are given URL-encoded as in the inbox links, so "2016%2002" is stored as
            // 2016-02.xml, as the URL check below shows.
            Cache("2016%2001", "K1ABC", "F5XYZ");
            Cache("2016%2002", "G4AAA", "K1XYZ", "I2BBB");
            Cache("2016%2003", "SP3CC");
            // Logging out last means the tests see only cached data.
            mModel.Logout();
        }

        private void Cache(string month, params string[] calls)
        {
            // Each card gets the call's hash code as its id and empty fields otherwise; the tests
            // read back only Call.
            ArrayList cards = new ArrayList(calls.Select(call => new eQSL(call.GetHashCode().ToString(), "", "", call, "", "", "", "", "", "", "", "", "", false)).ToList());
            mModel.SerializeArchive("InBox.cfm?Archive=1&Reject=0&LimitDateMonth=" + month, cards);
        }

        [Fact]
        public void LogoutKeepsTheArchiveCallsignAndListsItsMonths()
        {
            // Logout keeps the callsign, which the archive folder is named after.
            Assert.Equal("EA4XYZ", mModel.GetCallsign());
            // So does a restart without cookies.
            WebModel restarted = new WebModel();
            // False here shows that no usable session remains after the logout.
            Assert.False(restarted.ReadCookies());
            Assert.Equal("EA4XYZ", restarted.GetCallsign());

            ArrayList months = new ArrayList();
            Assert.True(mModel.FetchOfflineLinks(ref months));
            // Html carries each month's card count, e.g. 3 for February. The results are sorted
            // before comparing because the listing order is not part of the check.
            Assert.Equal(new[] { "2016 February:3", "2016 January:2", "2016 March:1" },
                months.Cast<PageLink>().Select(link => link.Title + ":" + link.Html).OrderBy(text => text));
            // Offline links point at the month file itself rather than a web page.
            Assert.Equal(Path.Combine(mArchive, "2016-02.xml"), months.Cast<PageLink>().Single(link => link.Title == "2016 February").URL);

            // Without the index the month files themselves are listed.
            File.Delete(Path.Combine(mArchive, "index.idx"));
            // Cleared so that the second listing is checked on its own.
            months.Clear();
            Assert.True(mModel.FetchOfflineLinks(ref months));
            Assert.Equal(new[] { "2016 February", "2016 January", "2016 March" }, months.Cast<PageLink>().Select(link => link.Title).OrderBy(text => text));

            // A start without cookies that loads the inbox at startup lists the cached months.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\ZaltaTia\\eQSLMaster"))
            using (MainForm form = new MainForm())
            {
                // Set before Show so the form loads the listing at startup; the finally block
                // removes it again so that other tests do not start with it.
                key.SetValue("LoadInbox", 1);
                try
                {
                    form.Show();
                    // Waits on the form's private listing thread while pumping messages, so any
                    // work the thread hands to the UI can run. A null thread means no listing was
                    // started.
                    Thread listing = (Thread)FormTests.Field(form, "mLoadListingThread");
                    while (listing != null && listing.IsAlive)
                    {
                        Application.DoEvents();
                    }
                    // One more pass handles messages posted just as the thread ended.
                    Application.DoEvents();
                }
                finally
                {
                    key.DeleteValue("LoadInbox");
                }

                // One navigator item for each of the three cached months.
                Assert.Equal(3, ((ListView)FormTests.Field(form, "listViewNavigator")).Items.Count);
            }
        }

        [Fact]
        public void ArchiveIntervalRunsFromTheFirstToTheLastMonth()
        {
            foreach (bool withIndex in new[] { true, false })
            {
                if (!withIndex)
                {
                    File.Delete(Path.Combine(mArchive, "index.idx"));
                }
                // Both start as now, so the asserts prove that ObtainDateInterval overwrote them.
                System.DateTime from = System.DateTime.Now, to = System.DateTime.Now;

                Assert.True(mModel.ObtainDateInterval(ref from, ref to));

                Assert.Equal(new System.DateTime(2016, 1, 1), from);
                // The interval ends on the first day of the last month, 2016-03-01, not at the end
                // of March.
                Assert.Equal(new System.DateTime(2016, 3, 1), to);
            }

            // The popup may close before the interval arrives.
            OfflineSearchForm popup = new OfflineSearchForm(mModel);
            popup.Dispose();
            // Invoked on a disposed popup; any exception would surface through Invoke and fail the
            // test, so passing means the late call is tolerated.
            typeof(OfflineSearchForm).GetMethod("ObtainDateInterval", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, null);
        }

        [Fact]
        public void OfflineSearchFindsCallsInTheMonthRange()
        {
            foreach (bool withIndex in new[] { true, false })
            {
                if (!withIndex)
                {
                    File.Delete(Path.Combine(mArchive, "index.idx"));
                }
                ArrayList months = new ArrayList();
                ArrayList found = new ArrayList();

                // Bounds are yyyyMM integers and both are included; months come back as yyyy-MM
                // file stems.
                Assert.True(mModel.FetchOfflineArrayToSearch(201602, 201603, ref months));
                Assert.Equal(new[] { "2016-02", "2016-03" }, months.Cast<string>().OrderBy(month => month));
                foreach (string month in months)
                {
                    // Matches from each month are appended to the same found list.
                    mModel.SearchOffline("K1", month, ref found);
                }

                // Only February and March are searched, so January's K1ABC is absent. K1 must
                // match the start of the call, which G4AAA, I2BBB and SP3CC do not.
                Assert.Equal(new[] { "K1XYZ" }, found.Cast<eQSL>().Select(qsl => qsl.Call));
            }

            // The main form's search, on a panel narrower than one card, shows one card a row.
            using (MainForm form = new MainForm())
            {
                // Runs the form's load logic without showing the form.
                FormTests.Call(form, "OnLoad");
                Panel panel = (Panel)FormTests.Field(form, "panelQSLs");
                panel.Width = 100;
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                // Reading Handle creates the native windows so that the panel layout uses the
                // narrow width.
                Assert.NotEqual(IntPtr.Zero, panel.Handle);

                // January through March yields K1ABC and K1XYZ, one control each.
                form.GetType().GetMethod("SearchInThread", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { "K1", 201601, 201603 });

                Assert.Equal(2, panel.Controls.Count);
                Assert.Equal(panel.Controls[0].Left, panel.Controls[1].Left);
                // Equal Left and a Top below the first card's Bottom mean the second card went
                // onto a new row.
                Assert.True(panel.Controls[1].Top > panel.Controls[0].Bottom);
            }
        }
    }
}
