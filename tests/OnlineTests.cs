/*
 * Calls WebModel's online methods against the local server StubServer starts: login, month lists,
 * listing pages, icon and card downloads, confirm, reject, archive, search and archive caching.
 * Each change is checked afterwards by reading the relevant month listing again, the same way the
 * program reads it. A listing is read in two steps, FetchListingLinks with the page URL and then
 * ParseListingPage, which takes no URL and so works on what the fetch loaded.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace eQSLMaster.Tests
{
    /// <summary>
    /// Each online job through WebModel against the stand-in. The jobs that change a card use a
    /// card of their own, so the order of the tests does not matter.
    /// </summary>
    public class OnlineTests
    {
        public OnlineTests()
        {
            // xUnit builds a new instance for every test, but Start launches the server only once.
            StubServer.Start();
        }

        /// <summary>
        /// Month links are relative, so the base URL and the /qslcard/ path are put in front.
        /// </summary>
        private static ArrayList Listing(WebModel model, string url)
        {
            ArrayList cards = new ArrayList();
            Assert.True(model.FetchListingLinks(WebModel.EQSL_URL + "/qslcard/" + url));
            Assert.True(model.ParseListingPage(ref cards));
            return cards;
        }

        /// <summary>
        /// Returns null when no card has that id, which the reject test relies on.
        /// </summary>
        private static eQSL Find(ArrayList cards, string qslid)
        {
            return cards.Cast<eQSL>().FirstOrDefault(qsl => qsl.QSLID == qslid);
        }

        [Fact]
        public void LoginStoresTheSessionAndAWrongPasswordIsRefused()
        {
            WebModel model = StubServer.LoggedIn();

            Assert.Equal("EA4XYZ", model.GetCallsign());
            // A fresh model finds the session that the login saved.
            Assert.True(new WebModel().ReadCookies());
            // A refused login returns false rather than throwing.
            Assert.False(new WebModel().Login("EA4XYZ", "wrong"));
        }

        [Fact]
        public void InboxAndArchiveListTheirMonths()
        {
            WebModel model = StubServer.LoggedIn();
            ArrayList inbox = new ArrayList();
            ArrayList archive = new ArrayList();

            // true gives the inbox months (Archive=0) and false the archive months (Archive=1), as
            // the URLs below show.
            Assert.True(model.FetchInboxLinks(true, ref inbox));
            Assert.True(model.FetchInboxLinks(false, ref archive));

            PageLink january = (PageLink)inbox[0];
            Assert.Equal("InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2001", january.URL);
            // Adding 15 skips "LimitDateMonth=" (14 letters and the equals sign), which leaves
            // "2016%2001" and gives the title "2016 January".
            Assert.Equal("2016 January", model.GetDateLinkTitle(january.URL.Substring(january.URL.IndexOf("LimitDateMonth") + 15)));
            // Html holds the link text, which is the month's card count.
            Assert.Equal("3", january.Html);
            PageLink february = (PageLink)archive[1];
            Assert.Equal("InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2002", february.URL);
            Assert.Equal("3", february.Html);
        }

        [Fact]
        public void MonthListingIsReadIntoCards()
        {
            ArrayList cards = Listing(StubServer.LoggedIn(), "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2001");

            Assert.Equal(new[] { "1001", "1002", "1003" }, cards.Cast<eQSL>().Select(qsl => qsl.QSLID));
            eQSL portable = (eQSL)cards[1];
            // A portable call keeps its prefix and slash, and the date is compacted to yyyyMMdd.
            Assert.Equal("DL/K1ABC", portable.Call);
            Assert.Equal("20160112", portable.Date);
            Assert.Equal("Germany", portable.Country);
            // The second card can still be answered; the third cannot.
            Assert.True(portable.Buttons);
            Assert.False(((eQSL)cards[2]).Buttons);
        }

        [Fact]
        public void IconsAndFullCardsAreDownloadedIntoTheCache()
        {
            WebModel model = StubServer.LoggedIn();
            ArrayList january = Listing(model, "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2001");
            ArrayList february = Listing(model, "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2002");
            // Only carries the card whose images are requested.
            XThumbnail thumbnail = new XThumbnail();

            thumbnail.QSL = Find(january, "1002");
            CacheImage icon = model.GetIconImage(thumbnail);
            Assert.True(icon.LoadImage());
            // The icon is cached as a 64×40 JPEG.
            Assert.Equal(new Size(64, 40), icon.GetImage().Size);
            Assert.EndsWith(".jpg", icon.GetImagePath());

            CacheImage card = model.GetQSLImage(thumbnail);
            Assert.True(card.LoadImage());
            Assert.Equal(380, card.GetImage().Height);
            // Cards are stored under a folder named after the call's first letter, with the slash
            // in DL/K1ABC turned into a dash and the id appended.
            Assert.EndsWith(Path.Combine("qsl", "D", "DL-K1ABC-1002.png"), card.GetImagePath());

            // The JPEG card is stored as PNG.
            thumbnail.QSL = Find(february, "1004");
            string path = model.GetQSLImage(thumbnail).GetImagePath();
            FileType type;
            // FileTypeHelper checks the file's content, so the PNG result does not rest on the
            // file extension.
            Assert.True(FileTypeHelper.GetFileType(path, out type));
            Assert.Equal(FileType.Png, type);
        }

        [Fact]
        public void ConfirmingACardAnswersIt()
        {
            WebModel model = StubServer.LoggedIn();

            // The confirmation page must be loaded before its form is submitted.
            Assert.True(model.FetchConfirmationPage("1005"));
            Assert.True(model.SubmitConfirmationForm("0730", "57", "tnx"));

            // An answered card no longer offers its buttons.
            Assert.False(Find(Listing(model, "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2002"), "1005").Buttons);
        }

        [Fact]
        public void RejectingACardTakesItOutOfTheInbox()
        {
            WebModel model = StubServer.LoggedIn();

            Assert.True(model.FetchRejectPage("1006"));
            Assert.True(model.SubmitRejectForm("Not in my log", "", "N"));

            // A rejected card no longer appears in its inbox month.
            Assert.Null(Find(Listing(model, "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2003"), "1006"));
        }

        [Fact]
        public void ArchivingMovesACardAlsoAfterARestart()
        {
            WebModel model = StubServer.LoggedIn();
            // Archiving needs no page fetch first.
            Assert.True(model.SubmitArchiveForm("1007"));

            // A restarted program knows the ham id only from cookies.xml.
            WebModel restarted = new WebModel();
            Assert.True(restarted.ReadCookies());
            Assert.True(restarted.SubmitArchiveForm("1008"));

            // Both cards, one archived by the logged-in model and one after the restart, are now
            // in the March archive.
            ArrayList march = Listing(model, "InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2003");
            Assert.NotNull(Find(march, "1007"));
            Assert.NotNull(Find(march, "1008"));
        }

        [Fact]
        public void OnlineSearchFindsArchivedCardsByTheStartOfTheirCall()
        {
            WebModel model = StubServer.LoggedIn();
            ArrayList months = new ArrayList();
            Assert.True(model.FetchInboxLinks(true, ref months));

            string url = model.ObtainOnlineSearchUrl("K1");
            // The lower date bound is June 1, 2015, with its slashes encoded as %2F.
            Assert.Contains("LimitDateLo=06%2F01%2F2015", url);
            ArrayList cards = new ArrayList();
            Assert.True(model.FetchListingLinks(url));
            Assert.True(model.ParseListingPage(ref cards));

            // Only calls that start with K1 are returned.
            Assert.Equal(new[] { "K1ABC", "K1XYZ" }, cards.Cast<eQSL>().Select(qsl => qsl.Call));
        }

        [Fact]
        public void ReminderPageIsPassedForAnAccountThatDoesNotPay()
        {
            // A second account, whose listing first passes through a reminder page.
            WebModel model = StubServer.LoggedIn("G0NPY", "nopay");

            ArrayList cards = Listing(model, "InBox.cfm?Archive=0&Reject=0&LimitDateMonth=2016%2003");

            Assert.Equal(new[] { "2001", "2002" }, cards.Cast<eQSL>().Select(qsl => qsl.QSLID));
        }

        [Fact]
        public void ArchiveMonthIsKeptForOfflineMode()
        {
            WebModel model = StubServer.LoggedIn();
            string url = "InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2002";

            // Caches the month that was just read as 2016-02.xml under the account's archive
            // folder.
            model.SerializeArchive(url, Listing(model, url));

            ArrayList cached = new ArrayList();
            Assert.True(model.ParseOfflinePage(Path.Combine(StubServer.DataPath, "archive", "EA4XYZ", "2016-02.xml"), ref cached));
            Assert.Equal(new[] { "G4AAA", "I2BBB", "K1XYZ" }, cached.Cast<eQSL>().Select(qsl => qsl.Call));
            ArrayList offline = new ArrayList();
            Assert.True(model.FetchOfflineLinks(ref offline));
            // Contains is used because other months may also be cached; February is listed with
            // its count of 3.
            Assert.Contains(offline.Cast<PageLink>(), link => link.Title == "2016 February" && link.Html == "3");
        }
    }
}
