/*
 * Feeds WebSiteParser hand-written HTML and checks what it extracts. A listing row becomes a
 * complete eQSL record, and month tables and image maps become PageLinks. Truncated or malformed
 * input yields empty fields or an empty list rather than an exception.
 */
using System.Collections;
using Xunit;

namespace eQSLMaster.Tests
{
    public class WebSiteParserTests
    {
        [Fact]
        public void ListingRowIsReadIntoTheCardRecord()
        {
            // ParseListingPage splits the table at <TR> and puts "<INPUT NAME=\"" before every
            // piece, so a row after the first starts with an unclosed quote that swallows its
            // first cell.
            string row = "<TD><INPUT TYPE=\"HIDDEN\" NAME=\"QSLIDLine2\" VALUE=\"1006\"><INPUT TYPE=\"CHECKBOX\" NAME=\"CheckedLine2\"></TD>"
                + "<TD><IMG SRC=\"../icons/icon_1006.png\"></TD>"
                + "<TD><A HREF=\"DisplayeQSL.cfm?Callsign=DL%2FW2XX&VisitorCallsign=EA4XYZ&QSODate=2016-03-03%2022%3A10%3A00.0&Band=10M&Mode=SSB\">DL/W2XX</A></TD>"
                + "<TD>2016-03-03 22:10</TD>"
                + "<TD><A HREF=\"SendMail.cfm?ContactHamID=7006\" onmouseover=\"showAltMsg('DL/W2XX, Bob, New York, NY, USA Kings NY FN30')\">Mail</A></TD>"
                + "<TD> 59 </TD><TD><A HREF=\"ConfirmQSO.cfm?QSLID=1006\">Confirm</A></TD></TR>";

            // The prefix repeats what ParseListingPage adds, so the row is parsed the way it is in
            // a real listing.
            eQSL qsl = new WebSiteParser().GetQSLData("<INPUT NAME=\"" + row);

            Assert.Equal("1006", qsl.QSLID);
            Assert.Equal("DL/W2XX", qsl.Call);
            // The row's 2016-03-03 22:10 comes out compacted as 20160303 and 221000.
            Assert.Equal("20160303", qsl.Date);
            Assert.Equal("221000", qsl.Time);
            Assert.Equal("10M", qsl.Band);
            Assert.Equal("SSB", qsl.Mode);
            // Taken from ContactHamID in the mail link.
            Assert.Equal("7006", qsl.HamID);
            Assert.Equal("Bob", qsl.Name);
            Assert.Equal("New York, NY", qsl.QTH);
            // The mouseover text is split at commas: the call, then the name, then a QTH that
            // keeps its own comma, and finally the country.
            Assert.Equal("USA Kings NY FN30", qsl.Country);
            // The spaces around the report cell are removed.
            Assert.Equal("59", qsl.Report);
            // The leading "../" of the image source is dropped.
            Assert.Equal("icons/icon_1006.png", qsl.Icon);
            Assert.StartsWith("DisplayeQSL.cfm?Callsign=DL%2FW2XX&", qsl.URL);
            // The row has a ConfirmQSO link.
            Assert.True(qsl.Buttons);
        }

        [Fact]
        public void MonthPageGivesEachMonthLinkWithItsCount()
        {
            // The anchor inside the HTML comment must not become a link; the real links use
            // single-quoted and unquoted href values.
            string page = "<HTML><BODY><!-- Effective '2015-06-01' <a href=\"x\"> -->\n<TABLE>"
                + "<TR><TD>2016 01</TD><TD><A HREF='InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2001'>3</A></TD></TR>"
                + "<TR><TD>2016 02</TD><TD><a href=InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2002>12</a></TD></TR></TABLE></BODY></HTML>";

            ArrayList links = new WebSiteParser().GetInboxPageLinks(page);

            // Two links show that the commented-out anchor was skipped.
            Assert.Equal(2, links.Count);
            Assert.Equal("InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2001", ((PageLink)links[0]).URL);
            Assert.Equal("3", ((PageLink)links[0]).Html);
            Assert.Equal("InBox.cfm?Archive=1&Reject=0&LimitDateMonth=2016%2002", ((PageLink)links[1]).URL);
            Assert.Equal("12", ((PageLink)links[1]).Html);

            // An image map's areas, which carry no attribute named html.
            links = new WebSiteParser().GetIndexPageLinks("<MAP><AREA HREF=\"InBox.cfm?Archive=0\" TITLE=\"Inbox\"></MAP>");
            // An AREA element's href is still taken as a link.
            Assert.Equal("InBox.cfm?Archive=0", ((PageLink)Assert.Single(links)).URL);
        }

        [Fact]
        public void MalformedPagesEndWithoutACard()
        {
            WebSiteParser parser = new WebSiteParser();

            // An unterminated VALUE leaves the later fields unset rather than throwing.
            Assert.Null(parser.GetQSLData("<INPUT NAME=\"QSLIDLine1\" VALUE=\"1001").Call);
            Assert.Null(parser.GetQSLData("<A HREF=\"DisplayeQSL.cfm?Callsign=K1ABC").QSLID);
            // A stray '<' with no tag after it yields no links.
            Assert.Empty(parser.GetInboxPageLinks("a < b <"));
        }
    }
}
