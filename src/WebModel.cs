/*
 * Wraps the card web service and a local cache under the user's application-data folder. Login
 * posts the credentials, saves the returned cookies to an XML file and builds the Cookie header
 * string that every later request sends; ReadCookies rebuilds that string from the file. The Fetch
 * methods download pages into fixed cache files, and the matching Parse and Submit methods read
 * those files back. A fetch therefore has to run before the parse or submit that uses its file.
 * Archived months are stored per callsign as "YYYY-MM.xml" files plus an index.idx; the offline
 * methods read the index first and scan the month files when it yields nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Xml.Serialization;

namespace eQSLMaster
{
	public class WebModel
	{
		public static int MAX_SEARCH_RESULT_COUNT = 500;


		/// <summary>
		/// The card service's address, which the EQSL_URL environment variable can replace.
		/// </summary>
		public static readonly string EQSL_URL = Environment.GetEnvironmentVariable("EQSL_URL") ?? "https://www.eqsl.cc";

		/// <summary>
		/// These URLs are built once, when the class is first initialized, from EQSL_URL, so the
		/// environment variable must be set before the type is first used.
		/// </summary>
		private static readonly string LOGIN_URL = EQSL_URL + "/QSLCard/LoginFinish.cfm";
		private static readonly string INBOX_URL = EQSL_URL + @"/qslcard/InBoxSelector.cfm?Archive=0&Reject=0";
		private static readonly string ARCHIVE_URL = EQSL_URL + @"/qslcard/InBoxSelector.cfm?Archive=1&Reject=0";
		private static readonly string CONFIRM_URL = EQSL_URL + @"/qslcard/ConfirmQSO.cfm?QSLID=";
		private static readonly string REJECT_URL = EQSL_URL + @"/qslcard/RejectQSO.cfm?QSLID=";
		private static readonly string MOVEA_URL = EQSL_URL + @"/qslcard/ArchiveeQSLs.cfm";
		private static readonly string SUBMIT_URL = EQSL_URL + @"/qslcard/UpdateLog.cfm";
		/// <summary>
		/// Ends with "LimitCallsign=" because ObtainOnlineSearchUrl appends the call directly and
		/// then adds the date and band parameters.
		/// </summary>
		private static readonly string SEARCH_URL = EQSL_URL + @"/qslcard/Inbox.cfm?Archive=1&Reject=0&SortOrder=2&DateSort=DESC&LimitCallsign=";

		/// <summary>
		/// Each name starts with a backslash because it is joined to mDataPath by plain string
		/// concatenation, not by Path.Combine.
		/// </summary>
		private const string COOKIE_FILE = "\\cookies.xml";
		private const string INDEX_FILE = "\\index.cache";
		private const string QSL_FILE = "\\qsl.cache";
		private const string CFM_FILE = "\\confirm.cache";
		private const string REJECT_FILE = "\\reject.cache";

		/// <summary>
		/// The archive folder sits under mDataPath and holds one subfolder per callsign. Each
		/// subfolder has the month files and ARCHIVE_IDX, which lists ArchiveLink entries of month
		/// name and record count.
		/// </summary>
		private const string ARCHIVE = "archive";
		private const string ARCHIVE_IDX = "index.idx";

		private const string APP_FOLDER = "eQSLMaster";

		/// <summary>
		/// Root for every cache file: the ApplicationData folder plus APP_FOLDER. The constructor
		/// sets it.
		/// </summary>
		private string mDataPath;
		/// <summary>
		/// Holds "name=value; " pairs sent as the Cookie header on every request. Empty means no
		/// login and no restored cookie file.
		/// </summary>
		private string mCookieString;
		/// <summary>
		/// Taken from the LOGINCALLSIGN cookie, or else from the first archive subfolder's name. It
		/// picks the per-callsign archive folder; when empty, the archive root is used directly.
		/// </summary>
		private string mCallsign;
		private string mUserID;
		private PageLink mInboxLink;
		private PageLink mArchiveLink;
		private WebSiteParser mWebSiteParser;

		/// <summary>
		/// On first run the data folder is created; on later runs the saved cookies are restored.
		/// An IO failure is swallowed, so construction still succeeds, with whatever session state
		/// was read before the failure.
		/// </summary>
		public WebModel()
		{
			mWebSiteParser = new WebSiteParser();

			mDataPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				APP_FOLDER);

			try
			{
				if (!Directory.Exists(mDataPath))
				{
					Directory.CreateDirectory(mDataPath);
				}
				else
				{
					ReadCookies();
				}
			}
			catch (Exception ex)
			{
			}

			mInboxLink = new PageLink(INBOX_URL, "Inbox", "");
			mArchiveLink = new PageLink(ARCHIVE_URL, "Archive", "");

			mCallsign = "";
			mUserID = "";
		}


		/// <summary>
		/// Success is judged only by whether the server set any cookies; the response body is
		/// decoded but never checked. Example: server cookies A=1 and B=2 give mCookieString "A=1;
		/// B=2; USE5G=Set; ".
		/// </summary>
		public bool Login(string strCallsign, string strPassword)
		{
			using (var wc = new CookieAwareWebClient())
			{
				// Cleared before the request, so a failed login leaves no stale header even though
				// an older cookie file may remain on disk.
				mCookieString = "";

				// preform the login
				var values = new NameValueCollection
				{
					{ "Callsign",  strCallsign },
					{ "EnteredPassword", strPassword },
					{ "Login", "Go" }
				};

				var response = wc.UploadValues(LOGIN_URL, "POST", values);
				var responseString = Encoding.UTF8.GetString(response);

				// Reads the cookies the client's container now holds for the login address, not
				// the raw Set-Cookie headers.
				var responseCookies = wc.GetCookieContainer().GetCookies(new Uri(LOGIN_URL));

				if (responseCookies.Count > 0)
				{
					// save cookies
					var cookie = new LoginCookies();

					cookie.CollectionName = "cookies";
					for (int i = 0; i < responseCookies.Count; i++)
					{
						Cookie httpcookie = responseCookies[i];

						// avoid non-unique cookies on first time
						if (httpcookie.Name != "USE5G")
						{
							LoginCookie newcookie = new LoginCookie(httpcookie.Name, httpcookie.Value, httpcookie.TimeStamp, httpcookie.Expires);
							mCookieString += httpcookie.Name + "=" + httpcookie.Value + "; ";
							cookie.Add(newcookie);

							if (httpcookie.Name == "LOGINCALLSIGN")
							{
								mCallsign = httpcookie.Value;
							}
							if (httpcookie.Name == "LOGINHAMID")
							{
								mUserID = httpcookie.Value;
							}

							if (i == responseCookies.Count - 1)
							{
								// generate the last cookie not sent by the server
								newcookie = new LoginCookie("USE5G", "Set", httpcookie.TimeStamp, httpcookie.Expires);
								mCookieString += "USE5G=Set; ";
								cookie.Add(newcookie);
							}
						}
					}

					// write cookies to the app folder
					using (TextWriter writer = new StreamWriter(mDataPath + COOKIE_FILE))
					{
						XmlSerializer serializer = new XmlSerializer(typeof(LoginCookies));
						serializer.Serialize(writer, cookie);
						writer.Close();
					}
				}



				return responseCookies.Count > 0;
			}


		}


		/// <summary>
		/// The callsign falls back to the first archive subfolder so offline browsing still finds a
		/// folder. Deleting the cookie file stops the next start or GetCookieString from restoring
		/// the session.
		/// </summary>
		public void Logout()
		{
			mCookieString = "";
			mCallsign = "";

			var archPath = Path.Combine(mDataPath, ARCHIVE);
			if (Directory.Exists(archPath))
			{
				List<string> callfolders = new List<string>(Directory.EnumerateDirectories(archPath));

				if (callfolders.Count > 0)
				{
					mCallsign = callfolders[0];
					mCallsign = mCallsign.Substring(mCallsign.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				}
			}


			if (File.Exists(mDataPath + COOKIE_FILE))
			{
				File.Delete(mDataPath + COOKIE_FILE);
			}
		}




		/// <summary>
		/// The selector page is downloaded into index.cache. A random seed parameter and the
		/// no-cache header keep a cached copy from being served. A download failure is only logged,
		/// and parsing then runs on any index.cache left by an earlier call. pageLinks is replaced
		/// by the parser's list, and the result is true when that list is non-empty.
		/// </summary>
		public bool FetchInboxLinks(bool inbox, ref ArrayList pageLinks)
		{
			using (var wc = new QSLWebClient())
			{
				string indexPath = mDataPath + INDEX_FILE;

				try
				{
					wc.Headers.Add("Cache-Control", "no-cache");
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

					Random rand = new Random();
					if (inbox)
					{
						wc.DownloadFile(mInboxLink.URL + "&seed=" + rand.Next().ToString(), indexPath);
					}
					else
					{
						wc.DownloadFile(mArchiveLink.URL + "&seed=" + rand.Next().ToString(), indexPath);
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}

				if (File.Exists(indexPath))
				{
					// parse date links and compute count
					try
					{
						using (TextReader reader = new StreamReader(indexPath))
						{
							pageLinks = mWebSiteParser.GetInboxPageLinks(reader.ReadToEnd());

							reader.Close();
						}
					}
					catch (Exception ex)
					{
					}
				}
				else
				{
					// failed
					Console.WriteLine("Index.cache is not found");
				}
			}

			return pageLinks.Count > 0;
		}

		/// <summary>
		/// Page links are built from index.idx first. Each link points at the full path of a month
		/// file, shows a title and carries the count stored in the index. Example: "2016-02"
		/// becomes "2016%2002", which GetDateLinkTitle turns into "2016 February". Links are
		/// appended to pageLinks, which is never cleared here.
		/// </summary>
		public bool FetchOfflineLinks(ref ArrayList pageLinks)
		{
			var archPath = Path.Combine(mDataPath, ARCHIVE);

			if (mCallsign != "")
			{
				archPath = Path.Combine(archPath, mCallsign);
			}

			if (!Directory.Exists(archPath))
			{
				return false;
			}

			var exists = false;
			string path;

			var idxfile = Path.Combine(archPath, ARCHIVE_IDX);
			if (File.Exists(idxfile))
			{
				using (TextReader textReader = new StreamReader(idxfile))
				{
					try
					{
						XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(ArchiveLink) });
						ArrayList myObj = (ArrayList)deserializer.Deserialize(textReader);

						foreach (ArchiveLink link in myObj)
						{
							path = Path.Combine(archPath, link.Name + ".xml");
							PageLink newLink = new PageLink(path, GetDateLinkTitle(link.Name.Replace("-", "%20")), link.Value);
							pageLinks.Add(newLink);
							exists = true;
						}
					}
					catch (Exception ex)
					{
					}

					textReader.Close();
				}
			}

			// exists is true only if the index gave at least one entry. A missing, unreadable or
			// empty index therefore falls back to scanning the month files, and each file is
			// deserialized to count its records.
			if (!exists)
			{
				// get the xml files
				foreach (var file in Directory.EnumerateFiles(archPath, "*.xml", SearchOption.TopDirectoryOnly))
				{
					using (TextReader textReader = new StreamReader(file))
					{
						try
						{
							XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(eQSL) });
							var eQSLs = (ArrayList)deserializer.Deserialize(textReader);

							path = file;
							path = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							path = path.Substring(0, path.IndexOf(".xml"));
							path = GetDateLinkTitle(path.Replace("-", "%20"));
							PageLink link = new PageLink(file, path, eQSLs.Count.ToString());
							pageLinks.Add(link);
						}
						catch (Exception ex)
						{
						}

						textReader.Close();
					}
				}
			}

			return pageLinks.Count > 0;
		}

		/// <summary>
		/// Saves the given listing URL into qsl.cache for ParseListingPage. Returns true only if
		/// the download did not throw and the file is present.
		/// </summary>
		public bool FetchListingLinks(string url)
		{
			bool bRes = false;

			using (var wc = new QSLWebClient())
			{
				string qslPath = mDataPath + QSL_FILE;

				try
				{
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);
					wc.DownloadFile(url, qslPath);

					// check local file
					if (File.Exists(qslPath))
					{
						bRes = true;
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}

			return bRes;
		}


		/// <summary>
		/// Saves the confirmation page for this QSLID into confirm.cache. SubmitConfirmationForm
		/// reads that file, so this call must come first for the same card.
		/// </summary>
		public bool FetchConfirmationPage(string qslid)
		{
			bool bRes = false;

			using (var wc = new QSLWebClient())
			{
				string cfmPath = mDataPath + CFM_FILE;

				try
				{
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);
					wc.DownloadFile(CONFIRM_URL + qslid, cfmPath);

					// check local file
					if (File.Exists(cfmPath))
					{
						bRes = true;
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}

			return bRes;
		}

		/// <summary>
		/// Saves the rejection page for this QSLID into reject.cache, which SubmitRejectForm reads
		/// afterwards.
		/// </summary>
		public bool FetchRejectPage(string qslid)
		{
			bool bRes = false;

			using (var wc = new QSLWebClient())
			{
				string rejectPath = mDataPath + REJECT_FILE;

				try
				{
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);
					wc.DownloadFile(REJECT_URL + qslid, rejectPath);

					// check local file
					if (File.Exists(rejectPath))
					{
						bRes = true;
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}

			return bRes;
		}


		/// <summary>
		/// Reads qsl.cache, trims it to the rows that follow the first QSLIDLine1 marker, splits
		/// them on &lt;TR&gt; and appends one eQSL per row that has a call. Returns true when the
		/// split gave any pieces, even if no row was added.
		/// </summary>
		public bool ParseListingPage(ref ArrayList eQSLs)
		{
			bool bRes = false;

			string qslPath = mDataPath + QSL_FILE;

			if (File.Exists(qslPath))
			{
				using (TextReader reader = new StreamReader(qslPath))
				{
					var answer = reader.ReadToEnd();

					// Without the row marker, the page is accepted only if it contains the text
					// checked below. In that case the listing is requested again and the response
					// replaces answer in memory only; qsl.cache is not rewritten.
					if (!answer.Contains("QSLIDLine1"))
					{
						// No result
						if (answer.Contains("No I cannot afford"))
						{
							// act as F5 key
							if (answer.Contains("SetReminder="))
							{
								// Takes the text after "SetReminder=" (12 characters) up to the
								// next quote. Example: SetReminder=3" gives "3". A value longer
								// than 5 characters is dropped, and the request is then sent with
								// an empty value.
								answer = answer.Substring(answer.IndexOf("SetReminder=") + 12);

								if (answer.Contains("\""))
								{
									answer = answer.Substring(0, answer.IndexOf("\""));
								}

								if (answer.Length > 5)
								{
									answer = "";
								}
							}

							using (var wc = new QSLWebClient())
							{
								try
								{
									wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);
									answer = wc.DownloadString(EQSL_URL + @"/qslcard/Inbox.cfm?SetReminder=" + answer);
								}
								catch (Exception ex)
								{
									Console.WriteLine(ex.Message);

									return false;
								}
							}
						}
						else
						{
							return false;
						}
					}

					// must contains results from now
					if (!answer.Contains("QSLIDLine1"))
					{
						// A message box is shown here, so this path needs a UI thread.
						MessageBox.Show("The QSL list is empty", APP_FOLDER, MessageBoxButtons.OK, MessageBoxIcon.Warning);

						return false;
					}

					// The cut starts at QSLIDLine1 itself, so the first piece has lost its leading
					// tag. The prefix added below restores it for the parser.
					answer = answer.Substring(answer.IndexOf("QSLIDLine1"));
					var idx = answer.IndexOf("</TABLE>");
					if (idx != -1)
					{
						answer = answer.Substring(0, idx);
					}
					// table rows

					string[] separator = { "<TR>" };
					var strTempArray = answer.Split(separator, StringSplitOptions.RemoveEmptyEntries);

					foreach (var str in strTempArray)
					{
						eQSL eqsl = mWebSiteParser.GetQSLData("<INPUT NAME=\"" + str); // the first record doesn't begin with <TR>
						if (eqsl.Call != null && eqsl.Call != "") // only the first is null
						{
							eQSLs.Add(eqsl);
						}
					}

					bRes = strTempArray.Length > 0;

					reader.Close();
				}
			}
			else
			{
				Console.WriteLine("qsl.cache is not found");
			}

			return bRes;
		}

		/// <summary>
		/// eQSLs is replaced by the deserialized list. If reading or deserializing fails, the
		/// caller's list is left as it was, and the result reflects that list's count.
		/// </summary>
		public bool ParseOfflinePage(string filePath, ref ArrayList eQSLs)
		{
			try
			{
				using (TextReader reader = new StreamReader(filePath))
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(eQSL) });

					try
					{
						eQSLs = (ArrayList)deserializer.Deserialize(reader);
					}
					catch (Exception ex)
					{
					}

					reader.Close();
				}
			}
			catch (Exception ex)
			{

			}


			return eQSLs.Count > 0;
		}

		public string ParseQSLDetailPage(string content)
		{
			var qslPageUrl = mWebSiteParser.GetQSLImageUrl(content);

			return qslPageUrl;
		}

		/// <summary>
		/// Month names become yyyymm numbers, for example "2016-02" becomes 201602. from is set to
		/// the first day of the earliest month and to to the first day of the latest. When no names
		/// are found it returns false and leaves both unchanged.
		/// </summary>
		public bool ObtainDateInterval(ref DateTime from, ref DateTime to)
		{
			var archPath = Path.Combine(mDataPath, ARCHIVE);

			if (mCallsign != "")
			{
				archPath = Path.Combine(archPath, mCallsign);
			}

			if (!Directory.Exists(archPath))
			{
				return false;
			}

			// get the xml files
			string path;
			string maxStr = "";
			string minStr = "";
			// The starting bounds sit outside any normal month, so the first real value replaces
			// both.
			var max = 197001;
			var min = 299912;
			var exists = false;

			var idxfile = Path.Combine(archPath, ARCHIVE_IDX);

			if (File.Exists(idxfile))
			{
				using (TextReader textReader = new StreamReader(idxfile))
				{
					try
					{
						XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(ArchiveLink) });
						ArrayList myObj = (ArrayList)deserializer.Deserialize(textReader);

						foreach (ArchiveLink link in myObj)
						{
							var value = Convert.ToInt32(link.Name.Replace("-", ""));

							// The names are stored crosswise: a new high goes into minStr and a
							// new low into maxStr. Trace with 2015-11 then 2016-02: 201511 sets
							// both strings to "2015-11"; then 201602 beats 201511, so minStr
							// becomes "2016-02". The result is from = 2015-11-01 and to =
							// 2016-02-01.
							if (value > max)
							{
								max = value;
								minStr = link.Name;
							}
							if (value < min)
							{
								min = value;
								maxStr = link.Name;
							}

							exists = true;
						}
					}
					catch (Exception ex)
					{
					}

					textReader.Close();
				}
			}


			if (!exists)
			{
				foreach (var file in Directory.EnumerateFiles(archPath, "*.xml", SearchOption.TopDirectoryOnly))
				{
					// Only the file name is parsed here. A name that is not a number throws inside
					// the try and is skipped.
					using (TextReader textReader = new StreamReader(file))
					{
						try
						{
							path = file;
							path = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							path = path.Substring(0, path.IndexOf(".xml"));

							var value = Convert.ToInt32(path.Replace("-", ""));

							if (value > max)
							{
								max = value;
								minStr = path;
							}
							if (value < min)
							{
								min = value;
								maxStr = path;
							}
						}
						catch (Exception ex)
						{
						}

						textReader.Close();
					}
				}
			}

			if (!maxStr.Equals("") && !minStr.Equals(""))
			{
				int year, month;

				// A name without "-" leaves the matching date unchanged, but the method still
				// returns true.
				if (maxStr.Contains("-"))
				{
					year = Convert.ToInt32(maxStr.Substring(0, maxStr.IndexOf("-")));
					month = Convert.ToInt32(maxStr.Substring(maxStr.IndexOf("-") + 1));
					from = new DateTime(year, month, 1);
				}

				if (minStr.Contains("-"))
				{
					year = Convert.ToInt32(minStr.Substring(0, maxStr.IndexOf("-")));
					month = Convert.ToInt32(minStr.Substring(maxStr.IndexOf("-") + 1));
					to = new DateTime(year, month, 1);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// The lower date bound defaults to one year ago and is replaced by the parser's effective
		/// date from index.cache, or from qsl.cache when no index exists. The upper bound is
		/// tomorrow. The call is appended without URL encoding.
		/// </summary>
		public string ObtainOnlineSearchUrl(string call)
		{
			var effective = DateTime.Now.AddYears(-1);
			var expiration = DateTime.Now.AddDays(1);
			// read effective and expiration from qsl.cache
			var pagePath = mDataPath + INDEX_FILE;

			if (!File.Exists(pagePath))
			{
				pagePath = mDataPath + QSL_FILE; // still log in
			}

			if (File.Exists(pagePath))
			{
				using (TextReader reader = new StreamReader(pagePath))
				{
					effective = mWebSiteParser.GetEffectiveDate(reader.ReadToEnd());
					reader.Close();
				}
			}

			StringBuilder builder = new StringBuilder();
			builder.Append(SEARCH_URL);
			builder.Append(call);
			builder.Append("&LimitDateLo=");
			// 11%2F23%2F2016 means November 23
			builder.Append(string.Format("{0:D2}%2F{1:D2}%2F{2}", effective.Month, effective.Day, effective.Year));
			builder.Append("&LimitDateHi=");
			builder.Append(string.Format("{0:D2}%2F{1:D2}%2F{2}", expiration.Month, expiration.Day, expiration.Year));
			builder.Append("&LimitBand=&LimitMode=");

			return builder.ToString();
		}

		/// <summary>
		/// fileFrom and fileTo are yyyymm numbers and both ends are inclusive. Example: 201512 to
		/// 201602 includes "2016-01". Month names are added without folder or extension, which is
		/// the form SearchOffline expects. arrayPaths is appended to, and the result counts its
		/// earlier entries too.
		/// </summary>
		public bool FetchOfflineArrayToSearch(int fileFrom, int fileTo, ref ArrayList arrayPaths)
		{
			var archPath = Path.Combine(mDataPath, ARCHIVE);

			if (mCallsign != "")
			{
				archPath = Path.Combine(archPath, mCallsign);
			}

			if (!Directory.Exists(archPath))
			{
				return false;
			}

			int ym;
			bool exists = false;
			string path;

			var idxfile = Path.Combine(archPath, ARCHIVE_IDX);

			if (File.Exists(idxfile))
			{
				using (TextReader textReader = new StreamReader(idxfile))
				{
					try
					{
						XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(ArchiveLink) });
						ArrayList myObj = (ArrayList)deserializer.Deserialize(textReader);

						foreach (ArchiveLink link in myObj)
						{
							ym = Convert.ToInt32(link.Name.Replace("-", ""));

							if (ym >= fileFrom && ym <= fileTo)
							{
								arrayPaths.Add(link.Name);
							}

							exists = true;
						}
					}
					catch (Exception ex)
					{
					}

					textReader.Close();
				}
			}

			if (!exists)
			{
				// get the xml files
				foreach (var file in Directory.EnumerateFiles(archPath, "*.xml", SearchOption.TopDirectoryOnly))
				{
					using (TextReader reader = new StreamReader(file))
					{
						try
						{
							path = file;
							path = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							path = path.Substring(0, path.IndexOf(".xml"));

							// search depends on date interval but not effective date now
							ym = Convert.ToInt32(path.Replace("-", ""));

							if (ym >= fileFrom && ym <= fileTo)
							{
								arrayPaths.Add(path);
							}
						}
						catch (Exception ex)
						{
						}

						reader.Close();
					}
				}
			}

			return arrayPaths.Count > 0;
		}

		/// <summary>
		/// fileName is a month name such as "2016-02". Matching uses String.Contains, so it is
		/// case-sensitive and partial: "K1" matches any call containing it. Matches are cloned and
		/// appended, and the result counts everything in eQSLs, including entries from earlier
		/// calls.
		/// </summary>
		public bool SearchOffline(string call, string fileName, ref ArrayList eQSLs)
		{
			var archPath = Path.Combine(mDataPath, ARCHIVE);

			if (mCallsign != "")
			{
				archPath = Path.Combine(archPath, mCallsign);
			}

			if (!Directory.Exists(archPath))
			{
				return false;
			}

			// read a xml file
			fileName = Path.Combine(archPath, fileName + ".xml");

			if (File.Exists(fileName))
			{
				ArrayList readList = new ArrayList();

				if (ParseOfflinePage(fileName, ref readList))
				{
					foreach (eQSL qsl in readList)
					{
						if (qsl.Call.Contains(call))
						{
							eQSLs.Add(qsl.Clone());
						}
					}
				}

				readList.Clear();
			}

			return eQSLs.Count > 0;
		}

		/// <summary>
		/// Takes the first &lt;form&gt; in confirm.cache and cuts it before "/form&gt;". The parser
		/// fills the form's fields, and the user's time, report and comment are then posted to the
		/// log-update URL. Returns true only when the lowercased reply contains "log entry added".
		/// </summary>
		public bool SubmitConfirmationForm(string time, string rst, string comments)
		{
			string cfmPath = mDataPath + CFM_FILE;

			try
			{
				// check local file
				if (File.Exists(cfmPath))
				{
					using (TextReader reader = new StreamReader(cfmPath))
					{
						var confirm = reader.ReadToEnd();

						if (!confirm.Contains("<form"))
						{
							return false;
						}

						confirm = confirm.Substring(confirm.IndexOf("<form"));
						var idx = confirm.IndexOf("/form>");
						if (idx != -1)
						{
							confirm = confirm.Substring(0, idx);
						}

						NameValueCollection nameValueCollection = new NameValueCollection();
						mWebSiteParser.GetConfirmData(confirm, ref nameValueCollection);

						if (nameValueCollection.HasKeys())
						{
							// update keys
							nameValueCollection.Add("QSOTime", time);
							nameValueCollection.Add("RSTSent", rst);
							nameValueCollection.Add("Comment", comments);

							using (var wc = new QSLWebClient())
							{
								wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

								byte[] response = wc.UploadValues(SUBMIT_URL, "POST", nameValueCollection);

								string result = Encoding.UTF8.GetString(response);

								if (result != "")
								{
									result = result.ToLower();

									if (result.Contains("log entry added"))
									{
										return true;
									}
									else if (result.Contains("duplicate entry"))
									{
										MessageBox.Show("Duplicate Entry!", APP_FOLDER, MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}
								}
							}
						}

						reader.Close();
					}
				}
			}
			catch (Exception ex)
			{
			}

			return false;
		}

		/// <summary>
		/// Uses the same steps as SubmitConfirmationForm on reject.cache, adds the reason, free
		/// text, notify flag and button value, and posts to REJECT_URL. Success requires "done!" in
		/// the lowercased reply.
		/// </summary>
		public bool SubmitRejectForm(string reason, string other, string notify)
		{
			string rejectPath = mDataPath + REJECT_FILE;

			try
			{
				// check local file
				if (File.Exists(rejectPath))
				{
					using (TextReader reader = new StreamReader(rejectPath))
					{
						var reject = reader.ReadToEnd();

						if (!reject.Contains("<form"))
						{
							return false;
						}

						reject = reject.Substring(reject.IndexOf("<form"));
						var idx = reject.IndexOf("/form>");
						if (idx != -1)
						{
							reject = reject.Substring(0, idx);
						}

						NameValueCollection nameValueCollection = new NameValueCollection();
						mWebSiteParser.GetConfirmData(reject, ref nameValueCollection);

						if (nameValueCollection.HasKeys())
						{
							// update keys
							nameValueCollection.Add("RejectionReason", reason);
							nameValueCollection.Add("OtherReasonText", other);
							nameValueCollection.Add("NotifyOriginator", notify);
							nameValueCollection.Add("RejectQSOButton", "Reject eQSL");

							using (var wc = new QSLWebClient())
							{
								wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

								byte[] response = wc.UploadValues(REJECT_URL, "POST", nameValueCollection);

								string result = Encoding.UTF8.GetString(response);

								if (result != "")
								{
									result = result.ToLower();

									if (result.Contains("done!"))
									{
										return true;
									}
								}
							}
						}

						reader.Close();
					}
				}
			}
			catch (Exception ex)
			{
			}

			return false;
		}

		/// <summary>
		/// Posts a one-row archive form: row 1 carries the QSLID and its checked flag, and MaxLines
		/// is 1. Success requires "archived" in the lowercased reply; any exception returns false.
		/// </summary>
		public bool SubmitArchiveForm(string qslid)
		{
			try
			{
				var nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("QSLIDLine1", qslid);
				nameValueCollection.Add("CheckedLine1", "on");
				// mUserID comes from the LOGINHAMID cookie, set by Login or read back from the
				// cookie file by ReadCookies.
				nameValueCollection.Add("CrossCheck", mUserID);
				nameValueCollection.Add("MaxLines", "1");
				nameValueCollection.Add("ArchiveButton", "Move checked eQSLs to ARCHIVE");

				using (var wc = new QSLWebClient())
				{
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

					byte[] response = wc.UploadValues(MOVEA_URL, "POST", nameValueCollection);

					string result = Encoding.UTF8.GetString(response);

					if (result != "")
					{
						result = result.ToLower();

						if (result.Contains("archived"))
						{
							return true;
						}
					}

				}
			}
			catch (Exception ex)
			{
			}

			return false;
		}


		/// <summary>
		/// Reloads from the cookie file only when the string is empty. After Logout has deleted the
		/// file, it stays empty.
		/// </summary>
		public string GetCookieString()
		{
			if (mCookieString == "")
			{
				ReadCookies();
			}

			return mCookieString;
		}

		/// <summary>
		/// Rebuilds mCookieString from cookies.xml in saved order, including the USE5G entry Login
		/// stored, and picks up the callsign and user ID cookies. A missing or unreadable file is
		/// only logged. Returns true when at least one cookie was read.
		/// </summary>
		public bool ReadCookies()
		{
			mCookieString = "";

			try
			{
				using (TextReader reader = new StreamReader(mDataPath + COOKIE_FILE))
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(LoginCookies));
					var cookies = (LoginCookies)deserializer.Deserialize(reader);

					if (cookies != null && cookies.Count > 0)
					{
						for (int i = 0; i < cookies.Count; i++)
						{
							mCookieString += cookies[i].Name + "=" + cookies[i].Value + "; ";

							if (cookies[i].Name == "LOGINCALLSIGN")
							{
								mCallsign = cookies[i].Value;
							}
							if (cookies[i].Name == "LOGINHAMID")
							{
								mUserID = cookies[i].Value;
							}
						}
					}

					reader.Close();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}

			// Uses the same fallback as Logout: without a callsign cookie, the first archive
			// subfolder's name is used.
			if (mCallsign == "")
			{
				var archPath = Path.Combine(mDataPath, ARCHIVE);
				if (Directory.Exists(archPath))
				{
					List<string> callfolders = new List<string>(Directory.EnumerateDirectories(archPath));

					if (callfolders.Count > 0)
					{
						mCallsign = callfolders[0];
						mCallsign = mCallsign.Substring(mCallsign.LastIndexOf(Path.DirectorySeparatorChar) + 1);
					}
				}
			}

			return mCookieString != "";
		}

		public string GetCallsign()
		{
			return mCallsign;
		}

		/// <summary>
		/// Saves one month of records and keeps index.idx in step with the month files on disk.
		/// </summary>
		public void SerializeArchive(string url, ArrayList eQSLs)
		{
			// Takes everything after "LimitDateMonth=" (15 characters) and URL-decodes it.
			// Example: "2016%2002" decodes to "2016 02", which becomes dateNum "2016-02" and the
			// file "2016-02.xml".
			var date = HttpUtility.UrlDecode(url.Substring(url.IndexOf("LimitDateMonth=") + 15));

			// save archive online records to local cache 
			var dateNum = date.Replace(" ", "-");
			date = dateNum + ".xml";
			var archive = Path.Combine(mDataPath, ARCHIVE);

			if (mCallsign != "")
			{
				archive = Path.Combine(archive, mCallsign);
			}

			// the month file has to stay inside the archive folder
			var archiveRoot = Path.GetFullPath(archive).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var monthFile = Path.GetFullPath(Path.Combine(archive, date));
			if (!monthFile.StartsWith(archiveRoot, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			// create archive folder
			if (!Directory.Exists(archive))
			{
				Directory.CreateDirectory(archive);
			}


			// write month file
			using (TextWriter writer = new StreamWriter(monthFile))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(eQSL) });
				serializer.Serialize(writer, eQSLs);
				writer.Close();
			}


			// write index file
			bool flag = true;
			var indexFile = Path.Combine(archive, ARCHIVE_IDX);
			if (File.Exists(indexFile))
			{
				using (TextReader textReader = new StreamReader(indexFile))
				{
					try
					{
						string count = eQSLs.Count.ToString();
						XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(ArchiveLink) });
						ArrayList myObj = (ArrayList)deserializer.Deserialize(textReader);

						foreach (ArchiveLink link in myObj)
						{
							if (link.Name == dateNum && link.Value == count)
							{
								flag = false;
								break;
							}
						}
					}
					catch (Exception ex)
					{
					}


					textReader.Close();
				}
			}


			// update index file
			if (flag)
			{
				// The rebuild scans every month file and counts its records, so the new index
				// reflects the files on disk, not only this month.
				ArrayList idxList = new ArrayList();

				foreach (var file in Directory.EnumerateFiles(archive, "*.xml", SearchOption.TopDirectoryOnly))
				{
					using (TextReader textReader = new StreamReader(file))
					{
						try
						{
							XmlSerializer deserializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(eQSL) });
							ArrayList monthQSLs = (ArrayList)deserializer.Deserialize(textReader);
							string path = file;
							path = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							path = path.Substring(0, path.IndexOf(".xml"));

							idxList.Add(new ArchiveLink(path, monthQSLs.Count.ToString()));
						}
						catch (Exception ex)
						{
						}

						textReader.Close();
					}
				}

				using (TextWriter writer = new StreamWriter(indexFile))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(ArchiveLink) });
					serializer.Serialize(writer, idxList);
					writer.Close();
				}
			}


		}

		/// <summary>
		/// Works in two steps. First the detail page at the card's URL under /qslcard/ is
		/// downloaded and parsed for the image address; then that image is saved to the CacheImage
		/// path. Returns the CacheImage even when the file was deleted as HTML, and null only when
		/// an exception occurs.
		/// </summary>
		public CacheImage GetQSLImage(XThumbnail thumbnail)
		{
			try
			{
				using (var wc = new QSLWebClient())
				{
					wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

					var answer = wc.DownloadString(EQSL_URL + @"/qslcard/" + thumbnail.QSL.URL);
					var image = ParseQSLDetailPage(answer);

					var ci = new CacheImage(thumbnail.QSL.QSLID, thumbnail.QSL.Call, false);
					var destPath = ci.GetImagePath();


					wc.DownloadFile(new System.Uri(EQSL_URL + image), destPath);

					using (FileStream fs = new FileStream(destPath, FileMode.Open, FileAccess.Read))
					{
						// Only the first 100 bytes are checked. A shorter file leaves the rest of
						// the buffer as zeros.
						byte[] start = new byte[100];
						fs.Read(start, 0, 100);
						fs.Close();

						// remove invalid file, HTML is returned
						if (System.Text.Encoding.UTF8.GetString(start).Contains("HTML"))
						{
							try
							{
								File.Delete(destPath);
							}
							catch (Exception ex)
							{
							}
						}
						else
						{
							// convert to png
							FileType type;
							// Conversion runs only when the header bytes identify a known type
							// other than PNG; an unrecognized header leaves the file as
							// downloaded.
							if (FileTypeHelper.GetFileType(start, out type) && type != FileType.Png)
							{
								ci.ConvertToPng();
							}
						}
					}

					return ci;
				}
			}
			catch (Exception ex)
			{
			}

			return null;
		}

		/// <summary>
		/// Downloads the icon, relative to the site root, only when the cache has no image for it
		/// yet. The result goes through the same HTML check as GetQSLImage, and the CacheImage is
		/// returned unless an exception occurs.
		/// </summary>
		public CacheImage GetIconImage(XThumbnail thumbnail)
		{
			try
			{
				var ci = new CacheImage(thumbnail.QSL.QSLID, thumbnail.QSL.Icon, true);
				if (ci.GetImage() == null)
				{
					var destPath = ci.GetImagePath();
					using (var wc = new QSLWebClient())
					{
						wc.Headers.Add(HttpRequestHeader.Cookie, mCookieString);

						wc.DownloadFile(new Uri(EQSL_URL + "/" + thumbnail.QSL.Icon), destPath);

						using (FileStream fs = new FileStream(destPath, FileMode.Open, FileAccess.Read))
						{
							byte[] start = new byte[100];
							fs.Read(start, 0, 100);
							fs.Close();

							// remove invalid file, HTML is returned
							if (System.Text.Encoding.UTF8.GetString(start).Contains("HTML"))
							{
								try
								{
									File.Delete(destPath);
								}
								catch (Exception ex)
								{
								}
							}
							else
							{
								// convert to jpeg
								// some QSLs are in JPEG
								if (!destPath.Contains(thumbnail.QSL.Call)) // mycall.upd.jpg, don't convert
								{
									ci.ConvertToJpegIcon();
								}
							}
						}
					}
				}

				return ci;
			}
			catch (Exception ex)
			{
			}

			return null;
		}

		public string GetQSLCachePath()
		{
			return Path.Combine(mDataPath, "qsl");
		}


		/// <summary>
		/// Splits at the last space and keeps the year part with its trailing space, so "2016 02"
		/// becomes "2016 February". An unknown month leaves only "2016 ". With no space, the whole
		/// input is treated as the month, so "02" gives "February".
		/// </summary>
		public string GetDateLinkTitle(string date) // input is from date href: 2016%2002
		{
			var str = date.Replace("%20", " "); // 2016 02
			var tt = str.Substring(str.LastIndexOf(' ') + 1);
			str = str.Substring(0, str.LastIndexOf(' ') + 1);

			switch (tt)
			{
				case "01": { str += "January"; }; break;
				case "02": { str += "February"; }; break;
				case "03": { str += "March"; }; break;
				case "04": { str += "April"; }; break;
				case "05": { str += "May"; }; break;
				case "06": { str += "June"; }; break;
				case "07": { str += "July"; }; break;
				case "08": { str += "August"; }; break;
				case "09": { str += "September"; }; break;
				case "10": { str += "October"; }; break;
				case "11": { str += "November"; }; break;
				case "12": { str += "December"; }; break;
			}

			return str;
		}


	}
}
