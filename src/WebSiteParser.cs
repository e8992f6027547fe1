/*
 * Scrapes eQSL web pages into page links, QSL records, hidden form fields, an image URL and an
 * effective date. Most methods hand the page to a fresh HtmlParser, call DoParse until IsEnd and
 * act only on TAG results read through GetTag. GetEffectiveDate searches the raw text instead. The
 * class holds no fields, so calls are independent and may come in any order.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;

namespace eQSLMaster {
  internal class WebSiteParser {
    /// <summary>
    /// Only area tags carrying both href and title become a PageLink; a tag with a null Html gets
    /// an empty string, and a page without such tags yields an empty list.
    /// </summary>
    public ArrayList GetIndexPageLinks(string htmlData) {
      ArrayList myList = new ArrayList();
      HtmlParser myParser = new HtmlParser(htmlData);

      while (!myParser.IsEnd()) {
        if (myParser.DoParse() == HtmlParser.Parse.TAG) {
          HtmlAttributeList myList2 = myParser.GetTag();
          if (myList2.Name == "area") {
            if (myList2["href"] != null && myList2["title"] != null) {
              myList.Add(new PageLink(myList2["href"].Value, myList2["title"].Value, myList2.Html != null ? myList2.Html : ""));
            }
          }
        }
      }
      return myList;
    }

    /// <summary>
    /// Every anchor with an href is kept, in page order and with an empty title, with no removal of
    /// duplicates.
    /// </summary>
    public ArrayList GetInboxPageLinks(string htmlData) {
      ArrayList myList = new ArrayList();
      HtmlParser myParser = new HtmlParser(htmlData);

      while (!myParser.IsEnd()) {
        if (myParser.DoParse() == HtmlParser.Parse.TAG) {
          HtmlAttributeList myList2 = myParser.GetTag();
          if (myList2 != null) {
            if (myList2.Name == "a" && myList2["href"] != null) {
              myList.Add(new PageLink(myList2["href"].Value, "", myList2.Html != null ? myList2.Html : ""));
            }
          }
        }
      }
      return myList;
    }

    /// <summary>
    /// Tags are read in page order and later matches overwrite earlier ones, so QSLID and Report
    /// come from their last match; only Icon keeps its first.
    /// </summary>
    public eQSL GetQSLData(string htmlData) {
      var qsl = new eQSL();

      HtmlParser myParser = new HtmlParser(htmlData);

      // Comma is the split character for the mouse-over text
      var delimiters = new string[] { "," };
      // Accepts only digits, '-' and '+'. With the length check below, cells such as "59", "599"
      // or "-10" qualify.
      System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[0-9-+]*$");

      while (!myParser.IsEnd()) {
        if (myParser.DoParse() == HtmlParser.Parse.TAG) {
          HtmlAttributeList myList = myParser.GetTag();
          if (myList != null) {
            if (myList.Name == "input") {
              // QSLID
              if (myList["value"] != null) {
                qsl.QSLID = myList["value"].Value;
              }
            }
            else if (myList.Name == "a") {
              // URL & HamID
              if (myList["href"] != null) {
                string href = myList["href"].Value;
                if (href.Contains("DisplayeQSL")) {
                  if (href.Contains("Callsign=")) {
                    // Call must be set before the SendMail link is read, because the mouse-over
                    // details are taken only when their first field equals it.
                    qsl.Call = GetValueFromHref(href, "Callsign=", true).Trim().ToUpper();
                  }
                  if (href.Contains("QSODate=")) {
                    // Trace: "YYYY-MM-DD hh:mm:ss.f" gives Time "hhmmss" and Date "YYYYMMDD".
                    // Without a fraction, the colons stay in Time.
                    qsl.Date = GetValueFromHref(href, "QSODate=", true);
                    if (qsl.Date.Contains(" ")) {
                      qsl.Time = qsl.Date.Substring(qsl.Date.IndexOf(" ") + 1).Trim();
                      if (qsl.Time.Contains(".")) {
                        qsl.Time = qsl.Time.Substring(0, qsl.Time.IndexOf(".")).Replace(":", "");
                      }
                      qsl.Date = qsl.Date.Substring(0, qsl.Date.IndexOf(" ")).Replace("-", "").Trim();
                    }
                  }
                  if (href.Contains("Band=")) {
                    qsl.Band = GetValueFromHref(href, "Band=", false);
                  }
                  if (href.Contains("Mode=")) {
                    qsl.Mode = GetValueFromHref(href, "Mode=", false);
                  }
                  // Everything before DisplayeQSL is dropped and the rest is cut at the first
                  // apostrophe, leaving a relative page path.
                  qsl.URL = href.Substring(href.IndexOf("DisplayeQSL"));
                  if (qsl.URL.Contains("'")) {
                    qsl.URL = qsl.URL.Substring(0, qsl.URL.IndexOf("'"));
                  }
                }
                else if (href.Contains("SendMail")) {
                  if (href.Contains("ContactHamID=")) {
                    qsl.HamID = GetValueFromHref(href, "ContactHamID=", false);
                  }
                  // Name, QTH & Country
                  if (myList["onmouseover"] != null) {
                    string onmouseover = myList["onmouseover"].Value;
                    if (onmouseover.Contains("showAltMsg('")) {
                      onmouseover = GetValueFromHref(onmouseover, "showAltMsg('", false);
                      if (onmouseover.Contains(",")) {
                        // Empty parts are dropped, so positions shift when a field is blank.
                        // "CALL,Name,Town,Region,Land" gives QTH "Town, Region" and Country
                        // "Land". "CALL,Name,Jr.,Town,Land" gives QTH "Town".
                        var values = onmouseover.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
                        if (values[0].ToUpper().Trim() == qsl.Call) {
                          // Name
                          if (values.Length > 1) {
                            qsl.Name = values[1].Trim();
                            if (qsl.Name.Contains("<")) {
                              qsl.Name = qsl.Name.Replace("<", "'");
                            }
                            if (qsl.Name.Contains(">")) {
                              qsl.Name = qsl.Name.Replace(">", "'");
                            }
                          }

                          // QTH
                          if (values.Length > 2) {
                            if (values.Length > 4) {
                              if (!values[2].Contains("Jr.")) {
                                qsl.QTH = values[2].Trim() + ", " + values[3].Trim();
                              }
                              else {
                                qsl.QTH = values[3].Trim();
                              }
                            }
                            else {
                              qsl.QTH = values[2].Trim();
                            }
                            if (qsl.QTH.Contains("<")) {
                              qsl.QTH = qsl.QTH.Replace("<", "'");
                            }
                            if (qsl.QTH.Contains(">")) {
                              qsl.QTH = qsl.QTH.Replace(">", "'");
                            }
                          }

                          // Country
                          if (values.Length > 3) {
                            // The last part is the country, so with six or more parts, those
                            // between index 3 and the last are ignored.
                            qsl.Country = values[values.Length - 1].Trim();
                          }
                        }
                      }
                    }
                  }
                }
                // Confirm/reject buttons are available
                else if (href.Contains("ConfirmQSO.cfm") || href.Contains("RejectQSO.cfm")) {
                  qsl.Buttons = true;
                }
              }
            }
            // Icon
            else if (myList.Name == "img" && string.IsNullOrEmpty(qsl.Icon)) {
              if (myList["src"] != null) {
                qsl.Icon = myList["src"].Value;
                if (qsl.Icon.Contains("../")) {
                  qsl.Icon = qsl.Icon.Substring(qsl.Icon.IndexOf("../") + 3);
                }
              }
            }
            // Report
            else if (myList.Name == "td") {
              // Every td in the page is tested, so any short numeric cell can become the report.
              var value = myList.Html.Trim();
              if (value.Length == 2 || value.Length == 3) {
                if (reg.IsMatch(value)) {
                  qsl.Report = value;
                }
              }
            }
          }
        }
      }
      return qsl;
    }

    // Collect the hidden input fields of the confirm page
    public void GetConfirmData(string htmlData, ref NameValueCollection values) {
      HtmlParser myParser = new HtmlParser(htmlData);

      while (!myParser.IsEnd()) {
        if (myParser.DoParse() == HtmlParser.Parse.TAG) {
          HtmlAttributeList myList = myParser.GetTag();
          if (myList != null) {
            // The type test is case-sensitive, so only inputs written as HIDDEN are collected.
            if (myList.Name == "input" && myList["type"] != null && myList["type"].Value == "HIDDEN" && myList["name"] != null && myList["value"] != null) {
              // NameValueCollection.Add appends rather than replaces, so a repeated name keeps
              // every value. The caller's collection must already exist.
              values.Add(myList["name"].Value, myList["value"].Value);
            }
          }
        }
      }
    }

    // Return the img src="" URL for the confirmed QSL
    public string GetQSLImageUrl(string htmlData) {
      string result = "";

      HtmlParser myParser = new HtmlParser(htmlData);

      while (!myParser.IsEnd()) {
        if (myParser.DoParse() == HtmlParser.Parse.TAG) {
          HtmlAttributeList myList = myParser.GetTag();
          if (myList != null) {
            // Each src overwrites the result. The loop stops at the first src containing
            // "_cf_image" or "_cfi"; otherwise the last image's src is returned.
            if (myList.Name == "img" && myList["src"] != null) {
              result = myList["src"].Value;
              if (result.Contains("_cf_image") || result.Contains("_cfi")) {
                break;
              }
            }
          }
        }
      }
      return result;
    }

    // Get the effective date from the "<!-- Effective" page comment
    public DateTime GetEffectiveDate(string htmlData) {
      // This fallback is returned when the marker is missing or the quoted text is empty or
      // unparsable.
      DateTime result = DateTime.Now.AddYears(-1);
      if (htmlData.Contains("<!-- Effective")) {
        // Keeps the text between the first two apostrophes after the marker. With none, the marker
        // text itself is parsed, fails, and leaves the fallback.
        htmlData = htmlData.Substring(htmlData.IndexOf("<!-- Effective"));
        if (htmlData.Contains("'")) {
          htmlData = htmlData.Substring(htmlData.IndexOf("'") + 1);
        }
        if (htmlData.Contains("'")) {
          htmlData = htmlData.Substring(0, htmlData.IndexOf("'"));
        }
        if (!string.IsNullOrEmpty(htmlData)) {
          try {
            // DateTime.Parse follows the current culture, and only a FormatException is caught.
            result = DateTime.Parse(htmlData);
          }
          catch (System.FormatException) {
            // Do nothing, we use the defined default
          }
        }

      }
      return result;
    }

    // Help function: value after pattern, up to "&" or "'"
    private string GetValueFromHref(string href, string pattern, bool decode) {
      string result = href.Substring(href.IndexOf(pattern) + pattern.Length);
      // An '&' anywhere in the remainder takes precedence over the apostrophe, even when it lies
      // after it.
      if (result.Contains("&")) {
        result = result.Substring(0, result.IndexOf("&"));
      }
      else if (result.Contains("'")) {
        result = result.Substring(0, result.IndexOf("'"));
      }
      if (decode) {
        // UrlDecode turns %xx escapes and '+' into characters, e.g. "A%2FB+C" becomes "A/B C".
        result = HttpUtility.UrlDecode(result);
      }
      return result;
    }
  }
}
