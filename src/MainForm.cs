/*
 * Main window logic for browsing QSL cards. It fills the navigator with page links, either monthly
 * pages from the web or pages saved in the local cache. It loads the selected page's card listing
 * on a worker thread while a modal ProgressForm waits, and lays the cards out as XThumbnail
 * controls in a grid on panelQSLs. Cards whose images are not cached are then downloaded on a pool
 * task, and the reload timer retries any that are still missing. mOnlineMode and mHaveCookies
 * decide whether WebModel reads the web or the cache, and the Thread fields are tested with
 * IsAlive so the same operation is not started twice. Workers change controls through Invoke and
 * poll the volatile mContinue flag, which ThreadBreaker.Break clears to stop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Text;
using System.Drawing;
using eQSLMaster.Properties;

namespace eQSLMaster
{
	public partial class MainForm : Form, ThreadBreaker
	{
		/// <summary>
		/// Only builds the controls; every runtime field is first set in OnLoad, so nothing here
		/// may use them.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region MAIN_FORM_HANDLERS
		/// <summary>
		/// Resets all state, sets up the navigator list, and disables the actions that need loaded
		/// cards. It reads the settings before the mode is decided, because the startup test at the
		/// end depends on flags that GetSettings loads.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			mModel = new WebModel();
			mArraySearchResults = new ArrayList();
			mMargin = 10;
			mTries = 0;
			mThumbailAction = 0;
			mCurrentUrl = "";
			mThumbnailData = "";
			mContinue = true;
			mNotConfirmedOnly = false;
			mKeepLoggedIn = true;
			mDownloadQSL = false;
			mLoadInboxAtStartup = false;
			mLoadLatestQSLsAtStartup = false;
			mInSearch = false;
			mOnlineMode = true;
			mCancellationSource = null;
			mLoadQSLThread = null;
			mSaveQSLThread = null;
			mLoadImagesThread = null;
			mLoadListingThread = null;
			mSearchThread = null;
			mTimerReloadQSLs.Enabled = false;
			mTimerContextMenu.Enabled = false;
			mTimerNavigateLatest.Enabled = false;
			//
			// Initialize listview component for the navigation panel
			//
			listViewNavigator.View = View.Details;
			listViewNavigator.OwnerDraw = true;
			listViewNavigator.Columns.Add("Category", 100);
			listViewNavigator.Columns.Add("eQSLs", 50);
			listViewNavigator.GridLines = true;
			listViewNavigator.FullRowSelect = true;
			// DoubleBuffered is a protected Control property, so it is set through reflection with
			// NonPublic binding to reduce flicker in the owner-drawn list.
			listViewNavigator.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(listViewNavigator, true, null);
			ImageList listImages = new ImageList();
			// The image list holds no images; its 1x20 size only sets a 20-pixel row height in
			// Details view.
			listImages.ImageSize = new Size(1, 20);
			listViewNavigator.SmallImageList = listImages;
			listViewNavigator.MessageTarget = this;
			//
			// Hide the image and progress bar ...
			//
			pictureBoxProgress.Visible = false;
			toolStatusProgressBar.Step = 1;
			toolStatusProgressBar.Visible = false;
			toolStripDropDownFlagged.Visible = false;
			//
			// Configure the toolbar buttons...
			//
			buttonInbox.Active = true;
			buttonInbox.Enabled = false;
			buttonQSLUpdate.Enabled = false;
			buttonSaveQSL.Enabled = false;
			buttonSaveADIF.Enabled = false;
			buttonSearchOptions.Enabled = false;
			//
			GetSettings();
			// UpdateUI enables the online buttons from this flag. Online mode follows it, as after
			// a login.
			mHaveCookies = mModel.ReadCookies();
			// Online mode follows the cookie state, as it does after a login, and UpdateUI then
			// enables the online buttons from mHaveCookies.
			mOnlineMode = mHaveCookies;
			UpdateUI();
			// Both flags come from the registry through GetSettings. With neither set, the
			// navigator stays empty until the user logs in, toggles the mode or updates the list.
			if( mLoadInboxAtStartup || mLoadLatestQSLsAtStartup )
			{
				LoadNavigationList();
			}
			// Card-adding workers start only from Navigate or a search, which run after OnLoad
			// returns, so creating the delegate here is early enough for their Invoke calls.
			mDelegateAddThumbNail = new DelegateAddThumbNail(AddThumbnail);
		}

		/// <summary>
		/// Re-flows the existing cards into a grid for the new width. It does nothing while a
		/// listing load is alive, because that thread places the cards itself.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			if( ( mLoadQSLThread != null ) && mLoadQSLThread.IsAlive )
			{
				return;
			}
			// -1 means not yet computed; every card has the same size, so the count is worked out
			// once from the first control.
			int itemsInRow = -1;
			int controlCount = panelQSLs.Controls.Count;
			if( controlCount > 0 )
			{
				panelQSLs.SuspendLayout();
				Point pointScroll = panelQSLs.AutoScrollPosition;
				for( int loop = 0; loop < controlCount; loop++ )
				{
					XThumbnail thumb = panelQSLs.Controls[loop] as XThumbnail;
					//
					// OPTIMIZATION
					// Each card has a certain fixed heigh and width, then calculate
					// itemsInRow only when necessary.
					//
					if( itemsInRow < 0 )
					{
						// Example: a panel 722 wide with 200-wide cards and a margin of 10 gives
						// 722 / (200 + 15) = 3 cards per row. A panel narrower than one card gives
						// 0, and the guard below then leaves every card where it is.
						itemsInRow = panelQSLs.Width / ( thumb.Width + (int)( 1.5 * mMargin ) );
					}
					if( thumb != null && itemsInRow > 0 )
					{
						// Card 4 of the example goes to column 4 % 3 = 1 and row 4 / 3 = 1, so
						// Left = scroll.X + 10 + 210. AutoScrollPosition is negative when
						// scrolled, so adding it keeps the grid aligned with the scrolled content.
						thumb.Left = pointScroll.X + mMargin + ( thumb.Width + mMargin ) * ( loop % itemsInRow );
						thumb.Top = pointScroll.Y + mMargin + ( thumb.Height + mMargin ) * ( loop / itemsInRow );
					}
				}
				panelQSLs.ResumeLayout();
				// Repaints the panel, since only the positions changed.
				panelQSLs.Invalidate();
			}
		}

		private void OnClosing(Object sender, FormClosingEventArgs e)
		{
			// Persists the window geometry and, when keep-logged-in is off, logs out of the model.
			SaveSettings();
		}
		#endregion

		/// <summary>
		/// Event triggered when the user clicks on the thumbnail.
		/// </summary>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref Message m)
		{
			//
			// WM_COPYDATA received
			//
			if( m.Msg == 0x004A )
			{
				// lpData is used as a string. cbData and dwData carry small codes here rather than
				// a byte count.
				Win32.COPYDATASTRUCT copyData = (Win32.COPYDATASTRUCT)m.GetLParam( typeof(Win32.COPYDATASTRUCT) );
				//
				// Event comming from the Web.
				//
				if( (int)m.WParam == 1 )
				{
					// lpData may be a call and an id joined by '-', e.g. "XX1X-123". Only the text
					// after the last '-' is kept as the QSL id, so a call that itself contains '-'
					// still yields the id.
					string qslid = copyData.lpData;
					if( qslid.Contains("-") )
					{
						qslid = qslid.Substring( qslid.LastIndexOf("-") + 1 );
					}
					// Code 1 forces one card's image to download again. This happens only with
					// cookies, on mLoadListingThread, behind a modal progress form that the
					// download closes.
					if( copyData.cbData == 1 )
					{
						if( mHaveCookies )
						{
							mProgressForm = new ProgressForm(this );
							mProgressForm.MessageText = "Downloading, please wait...";
							mLoadListingThread = new Thread( delegate()
							{
								LoadOneImage( qslid );
							} );
							mLoadListingThread.Start();
							mProgressForm.ShowDialog();
						}
					}
					else
					{
						// The other codes are run later by mTimerContextMenu, so the save or
						// detail dialog opens after WndProc has returned to the sender. The full
						// lpData is kept because SaveAsImage builds the cache file name from the
						// call and id.
						mThumbnailData = copyData.lpData;
						mThumbailAction = copyData.cbData;
						mTimerContextMenu.Enabled = true;
					}
				}
				//
				// Direct request from one card.
				//
				else
				{
					// The third argument comes from dwData. The last is true only in online mode
					// while the current page URL contains Archive=0.
					ConfirmForm confirmForm = new ConfirmForm( mModel, copyData.lpData, ( copyData.dwData == 1 ), mOnlineMode && mCurrentUrl.Contains( "Archive=0" ) );
					confirmForm.ShowDialog();
					//
					// If something was updated refresh the thumbnails...
					//
					if( confirmForm.RefreshNeeded && ( mCurrentUrl != "" ) )
					{
						// Reloads the page so any changed card state shows.
						Navigate( mCurrentUrl );
					}
				}
			}
			// Every message, WM_COPYDATA included, still goes to the base handler.
			base.WndProc( ref m );
		}

		/// <summary>
		/// Loads the card listing in a different thread.
		/// </summary>
		public void Navigate( string url )
		{
			// Leaving search mode makes the flag filters reload this URL instead of the search
			// results. Resetting mTries gives the reload timer its full retry budget.
			mInSearch = false;
			mTries = 0;
			mCurrentUrl = url;
			// With no row selected, the status label keeps its previous text and icon.
			ListView.SelectedListViewItemCollection collection = listViewNavigator.SelectedItems;
			if( collection.Count > 0 )
			{
				ListViewItem item = collection[0];
				toolStatusReady.Text = "  " + item.Text;
				if( mOnlineMode )
				{
					toolStatusReady.Image = Resources.onurl;
				}
				else
				{
					toolStatusReady.Image = Resources.offurl;
				}
			}
			//
			// All this place should be done in a different thread.
			//
			if( mOnlineMode && mHaveCookies )
			{
				// Online, the URL is relative and is appended to the card site base.
				mLoadQSLThread = new Thread( delegate()
				{
					FetchQSLs( WebModel.EQSL_URL + "/qslcard/" + url );
				} );
			}
			else
			{
				mLoadQSLThread = new Thread( delegate()
				{
					// Offline, the URL is a cache file path that FetchQSLs passes to
					// ParseOfflinePage.
					FetchQSLs( url );
				} );
			}
			// mProgressForm is assigned before the worker starts, since the worker paths close it
			// through Invoke. ShowDialog then blocks this handler until they do.
			mProgressForm = new ProgressForm( this );
			mLoadQSLThread.Start();
			mProgressForm.ShowDialog();
		}

		/// <summary>
		/// Returns to the unfiltered view and hides the flag menu. Searches call it so that an
		/// earlier Not-Confirmed choice is not applied to fresh results.
		/// </summary>
		public void ResetFilters()
		{
			mNotConfirmedOnly = false;
			toolStripDropDownFlagged.Visible = false;
			showAllToolStripMenuItem.Checked = true;
			showOnlyToolStripMenuItem.Checked = false;
		}
		//
		// Event triggered when clicking on the button inbox.
		//
		private void OnInboxClick(object sender, EventArgs e)
		{
			if( mHaveCookies )
			{
				//
				// READING THE INBOX AND THE ARCHIVE
				//
				ToggleInbox( true );
			}
		}

		private void OnArchiveClick(object sender, EventArgs e)
		{
			if( mHaveCookies )
			{
				//
				// READING THE INBOX AND THE ARCHIVE
				//
				ToggleInbox( false );
			}
		}

		/// <summary>
		/// Ignored while a listing load runs. The chosen tab becomes active and disabled while the
		/// other becomes clickable, and the links load on mLoadListingThread with the spinner
		/// covering the navigator.
		/// </summary>
		private void ToggleInbox(bool inbox)
		{
			if( ( mLoadListingThread != null ) && mLoadListingThread.IsAlive )
			{
				return;
			}
			buttonInbox.Active = inbox;
			buttonInbox.Enabled = !inbox;
			buttonArchive.Active = !inbox;
			buttonArchive.Enabled = inbox;
			ShowProgressImage();
			mLoadListingThread = new Thread( delegate()
			{
				LoadInboxLinks( inbox );
			} );
			mLoadListingThread.Start();
		}

		/// <summary>
		/// Worker-thread body that lists the pages held in the local cache. On failure it hides the
		/// spinner and leaves the previous rows in place.
		/// </summary>
		private void LoadOfflineLinks()
		{
			ArrayList pageLinks = new ArrayList();
			if( !mModel.FetchOfflineLinks( ref pageLinks ) )
			{
				mLoadListingThread = null;
				pictureBoxProgress.Invoke( new MethodInvoker( delegate()
				{
					pictureBoxProgress.Visible = false;
				} ) );
				return;
			}
			Thread.Sleep( 10 );
			// SuspendLayout and Clear share this first Invoke and ResumeLayout comes in the last
			// one, so the list stays suspended while rows are added one Invoke at a time.
			listViewNavigator.Invoke(new MethodInvoker(delegate()
			{
				listViewNavigator.SuspendLayout();
				listViewNavigator.Items.Clear();
			} ) );
			if( pageLinks.Count > 0 )
			{
				foreach( PageLink item in pageLinks )
				{
					listViewNavigator.Invoke(new MethodInvoker(delegate()
					{
						// Column one holds the title, and the second subitem, named Link, holds
						// the Html text. The URL goes in that subitem's Tag, where
						// OnTimerNavigateLastest later reads SubItems[1].Tag.
						ListViewItem lvitem = new ListViewItem( item.Title );
						//
						// Each section except the color one has a different style.
						//
						lvitem.UseItemStyleForSubItems = false;
						ListViewItem.ListViewSubItem subItem = lvitem.SubItems.Add( item.Html );
						subItem.Name = "Link";
						subItem.Tag = item.URL;
						listViewNavigator.Items.Add(lvitem);
					} ) );
				}
			}
			listViewNavigator.Invoke(new MethodInvoker(delegate()
			{
				if( pageLinks.Count > 0 )
				{
					// Column sizing is skipped when no rows were added.
					listViewNavigator.AutoSizeColumnList();
				}
				listViewNavigator.ResumeLayout();
				pictureBoxProgress.Visible = false;
			} ) );
		}

		/// <summary>
		/// Online counterpart of LoadOfflineLinks for the inbox or archive. Only links whose URL
		/// contains LimitDateMonth become rows, titled through GetDateLinkTitle.
		/// </summary>
		private void LoadInboxLinks(bool inbox)
		{
			ArrayList pageLinks = new ArrayList();
			if( !mModel.FetchInboxLinks( inbox, ref pageLinks ) )
			{
				mLoadListingThread = null;
				pictureBoxProgress.Invoke( new MethodInvoker( delegate()
				{
					pictureBoxProgress.Visible = false;
				} ) );
				return;
			}
			Thread.Sleep( 10 );
			listViewNavigator.Invoke( new MethodInvoker( delegate()
			{
				listViewNavigator.SuspendLayout();
				listViewNavigator.Items.Clear();
			} ) );
			if( pageLinks.Count > 0 )
			{
				string month;
				foreach( PageLink item in pageLinks )
				{
					if( item.URL.Contains( "LimitDateMonth" ) )
					{
						// The offset 15 skips the 14-character LimitDateMonth name and the one
						// character after it, so GetDateLinkTitle receives the rest of the URL
						// from there.
						month = mModel.GetDateLinkTitle( item.URL.Substring( item.URL.IndexOf( "LimitDateMonth" ) + 15 ) );
						// A failed Invoke for one row is swallowed and the loop goes on with the
						// next link.
						try
						{
							listViewNavigator.Invoke( new MethodInvoker( delegate()
							{
								ListViewItem lvitem = new ListViewItem( month );
								//
								// Each section except the color one has a different style.
								//
								lvitem.UseItemStyleForSubItems = false;
								ListViewItem.ListViewSubItem subItem = lvitem.SubItems.Add( item.Html );
								subItem.Name = "Link";
								subItem.Tag = item.URL;
								listViewNavigator.Items.Add( lvitem );
							} ) );
						}
						catch( Exception )
						{
						}
					}
				}
			}
			listViewNavigator.Invoke( new MethodInvoker( delegate ()
			{
				if( pageLinks.Count > 0 )
				{
					listViewNavigator.AutoSizeColumnList();
				}
				listViewNavigator.ResumeLayout();
				//
				// Get latest month qsl cards at startup if configured.
				//
				if( mLoadLatestQSLsAtStartup && ( listViewNavigator.Items.Count > 0 ) )
				{
					listViewNavigator.Items[listViewNavigator.Items.Count - 1].EnsureVisible();
					mTimerNavigateLatest.Enabled = true;
				}
				pictureBoxProgress.Visible = false;
			} ) );
		}

		/// <summary>
		/// Gets the QSL collection and send a work to load all the
		/// thumbnails in the client area.
		/// </summary>
		/// <param name="url"></param>
		private void FetchQSLs(string url)
		{
			//
			// ACCORDING TO THE WORKING MODE YOU ONLY SHOULD SAVE ON ONLINE MODE.
			//
			if( mOnlineMode && mHaveCookies )
			{
				// On success, LoadQSLCards parses the page the model just fetched and takes over
				// the rest, including the closing of the progress form.
				if( mModel.FetchListingLinks( url ) )
				{
					LoadQSLCards();
					return;
				}
				else
				{
					// When the fetch fails, the progress form is closed and the count cleared.
					// Invoke errors are swallowed because the form may already be gone.
					try
					{
						mProgressForm.Invoke(new MethodInvoker(delegate()
						{
							mProgressForm.Close();
							toolStatusCount.Text = "";
						} ) );
					}
					catch( Exception )
					{
					}
				}
			}
			else
			{
				// Offline, the argument is a cache file path.
				LoadOfflineQSLCards( url );
				return;
			}
			mLoadQSLThread = null;
		}

		/// <summary>
		/// Runs on mSaveQSLThread and copies each card's cached PNG into the chosen folder.
		/// </summary>
		private void SaveQSLs(ref ArrayList eQSLs, string path)
		{
			foreach (eQSL item in eQSLs)
			{
				// The cache file name is the call with '/' and '\' turned into '-', then '-' plus
				// the id and ".png". For example, call "XX1X/P" with id 123 becomes
				// "XX1X-P-123.png" in the cache subfolder "X".
				string name = item.Call;
				if( name.Contains( "/" ) )
				{
					name = name.Replace( "/", "-" );
				}
				if( name.Contains( "\\" ) )
				{
					name = name.Replace( "\\", "-" );
				}
				name += "-" + item.QSLID;
				name += ".png";
				string filePath = Path.Combine( mModel.GetQSLCachePath(), name.Substring(0, 1), name );
				// Cards not in the cache are skipped without notice. The first failed copy shows a
				// message and ends the loop.
				if( File.Exists( filePath ) )
				{
					try
					{
						File.Copy( filePath, Path.Combine( path, name ), true );
					}
					catch( Exception ex )
					{
						MessageBox.Show( "Can't save the file: " + ex.Message, "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Warning );
						break;
					}
				}
			}
			//
			// Wait for the previous form to be closed.
			//
			Thread.Sleep( 200 );
			// Ends the modal progress dialog that OnSaveAllAsImages is waiting on.
			mProgressForm.Invoke(new MethodInvoker(delegate()
			{
				mProgressForm.Close();
			}));
			mSaveQSLThread = null;
		}

		/// <summary>
		/// Runs on the worker that fetched a listing page: online from Navigate or an online
		/// search. It builds all the cards first and then starts the image pass.
		/// </summary>
		private void LoadQSLCards()
		{
			ArrayList eQSLs = new ArrayList();
			//
			// Load the cards info from the internet.
			//
			if( !mModel.ParseListingPage( ref eQSLs ) )
			{
				mLoadQSLThread = null;
				try
				{
					mProgressForm.Invoke(new MethodInvoker(delegate()
					{
						mProgressForm.Close();
					}));
					panelQSLs.Invoke(new MethodInvoker(delegate()
					{
						panelQSLs.Controls.Clear();
					}));
				}
				catch( Exception )
				{
				}
				return;
			}
			Point pointScroll = new Point( 0, 0 );
			// The scroll offset is read before Clear, and the panel stays suspended until the last
			// Invoke below.
			panelQSLs.Invoke( new MethodInvoker(delegate()
			{
				panelQSLs.SuspendLayout();
				//
				// Get the scroll position...
				//
				pointScroll = panelQSLs.AutoScrollPosition;
				panelQSLs.Controls.Clear();
			} ) );
			int itemsInRow = -1;
			int loaded = 0;
			bool showStatusFlag = false;
			foreach (eQSL qsl in eQSLs)
			{
				// With the Not-Confirmed filter on, cards whose Buttons is false are skipped.
				// Their grid slots are not used, because positions are counted from the cards
				// actually added.
				if( mNotConfirmedOnly && !qsl.Buttons )
				{
					continue;
				}
				try
				{
					XThumbnail thumbnail = new XThumbnail();
					thumbnail.QSL = qsl;
					if( qsl.Buttons )
					{
						showStatusFlag = true;
					}
					// Counts the cards the XThumbnail already reports as loaded once QSL is set;
					// this becomes the progress bar's starting value.
					if (thumbnail.ImageLoaded)
					{
						loaded++;
					}
					if( itemsInRow < 0 )
					{
						// Math.Max keeps at least one card per row. Example: a panel 150 wide with
						// 200-wide cards gives 0, raised to 1.
						itemsInRow = Math.Max( 1, panelQSLs.Width / ( thumbnail.Width + (int)( 1.5 * mMargin ) ) );
					}
					// Same grid formula as OnResize, indexed by the number of cards already added,
					// so filtered cards leave no gaps. A panel narrower than one card gets one
					// card per row.
					thumbnail.Left = pointScroll.X + mMargin + ( thumbnail.Width + mMargin ) * ( panelQSLs.Controls.Count % itemsInRow );
					thumbnail.Top = pointScroll.Y + mMargin + ( thumbnail.Height + mMargin ) * ( panelQSLs.Controls.Count / itemsInRow );
					// Controls.Add has to run on the UI thread, so it goes through the delegate.
					// Controls.Count then grows by one before the next card is placed.
					this.Invoke( mDelegateAddThumbNail, thumbnail );
				}
				catch( Exception )
				{
				}
			}
			//
			// Avoid conflict between the previous dialog closing and the
			// second one openning.
			//
			Thread.Sleep( 200 );
			panelQSLs.Invoke(new MethodInvoker(delegate()
			{
				panelQSLs.ResumeLayout();
				panelQSLs.AutoScrollMargin = new Size( mMargin, mMargin );
				// The status starts at 0 of the parsed total. The bar's Maximum is eQSLs.Count and
				// its Value is the number already loaded.
				toolStatusCount.Text = string.Format( "0/{0}", eQSLs.Count );
				toolStatusProgressBar.Visible = true;
				toolStatusProgressBar.Minimum = 0;
				toolStatusProgressBar.Maximum = eQSLs.Count;
				toolStatusProgressBar.Value = loaded;
				toolStripDropDownFlagged.Visible = showStatusFlag;
			} ) );
			//
			//	Save the card in a local file cache. Search results belong to no month and are not saved.
			//
			if( !mInSearch && mCurrentUrl.Contains( "Archive=1" ) )	
			{
				// Only URLs containing Archive=1 are written to the cache, so inbox pages never
				// reach the offline store.
				mModel.SerializeArchive( mCurrentUrl , eQSLs );
			}
			// Clearing this before the image pass lets OnResize and the reload timer treat the
			// listing as finished while images keep arriving.
			mLoadQSLThread = null;
			//
			// Call the thread not working in the winform's specification.
			//
			mLoadImagesThread = new Thread( LoadImages );
			mLoadImagesThread.Start();
		}

		/// <summary>
		/// Offline counterpart of LoadQSLCards. Each card's image comes from the cache, then from
		/// its icon, then falls back to an error image, so no download pass follows.
		/// </summary>
		private void LoadOfflineQSLCards( string filePath )
		{
			ArrayList eQSLs = new ArrayList();
			//
			// Load the cards info from the offline cache.
			//
			if( !mModel.ParseOfflinePage( filePath, ref eQSLs ) )
			{
				// On a parse failure only the progress form is closed; the cards already on the
				// panel stay.
				Thread.Sleep( 10 );
				mLoadQSLThread = null;
				try
				{
					mProgressForm.Invoke(new MethodInvoker(delegate()
					{
						mProgressForm.Close();
					}));
				}
				catch( Exception )
				{
				}
				return;
			}
			Point pointScroll = new Point( 0, 0 );
			panelQSLs.Invoke( new MethodInvoker(delegate()
			{
				panelQSLs.SuspendLayout();
				//
				// Get the scroll position...
				//
				pointScroll = panelQSLs.AutoScrollPosition;
				panelQSLs.Controls.Clear();
			} ) );
			int itemsInRow = -1;
			bool showStatusFlag = false;
			foreach (eQSL qsl in eQSLs)
			{
				if( mNotConfirmedOnly && !qsl.Buttons )
				{
					continue;
				}
				try
				{
					XThumbnail thumbnail = new XThumbnail();
					thumbnail.QSL = qsl;
					if( qsl.Buttons )
					{
						showStatusFlag = true;
					}
					if( itemsInRow < 0 )
					{
						itemsInRow = Math.Max( 1, panelQSLs.Width / ( thumbnail.Width + (int)( 1.5 * mMargin ) ) );
					}
					thumbnail.Left = pointScroll.X + mMargin + ( thumbnail.Width + mMargin ) * ( panelQSLs.Controls.Count % itemsInRow );
					thumbnail.Top = pointScroll.Y + mMargin + ( thumbnail.Height + mMargin ) * ( panelQSLs.Controls.Count / itemsInRow );
					//
					// Check image exists and then set it to the control...
					//
					CacheImage image = new CacheImage( thumbnail.QSL.QSLID, thumbnail.QSL.Call, false );
					if( image.GetImage() != null )
					{
						thumbnail.QSLImage = image.GetImage();
						thumbnail.StretchImage();
						thumbnail.ImageLoaded = true;
					}
					else if( image.LoadIcon( thumbnail.QSL.Icon ) )
					{
						thumbnail.QSLImage = image.GetImage();
						thumbnail.ImageLoaded = true;
					}
					else
					{
						thumbnail.SetErrorImage();
					}
					this.Invoke( mDelegateAddThumbNail, thumbnail );
				}
				catch( Exception )
				{
				}
			}
			//
			// Avoid conflict between the previous dialog closing and the
			// second one openning.
			//
			Thread.Sleep( 200 );
			try
			{
				panelQSLs.Invoke(new MethodInvoker(delegate()
				{
					panelQSLs.ResumeLayout();
					panelQSLs.AutoScrollMargin = new Size( mMargin, mMargin );
					// "{0}/{0}" shows the parsed count twice, e.g. 12/12, since offline nothing is
					// left to download.
					toolStatusCount.Text = string.Format( "{0}/{0}", eQSLs.Count );
				} ) );
				mProgressForm.Invoke(new MethodInvoker(delegate()
				{
					mProgressForm.Close();
					// Offline there is no ProcessUrls run to enable these buttons, so they are
					// enabled here.
					buttonQSLUpdate.Enabled = true;
					buttonSaveQSL.Enabled = true;
					buttonSaveADIF.Enabled = true;
					toolStatusProgressBar.Visible = false;
					toolStripDropDownFlagged.Visible = showStatusFlag;
				} ) );
			}
			catch( Exception )
			{
			}			
			mLoadQSLThread = null;
		}

		/// <summary>
		/// Runs after a listing is laid out and again on each reload-timer pass. It sets the images
		/// already in the cache and hands every other card to ProcessUrls on a pool task.
		/// </summary>
		private void LoadImages()
		{
			Thread.Sleep( 200 );
			int controlCount = panelQSLs.Controls.Count;
			ArrayList arrayThumbs = new ArrayList();
			if( 0 < controlCount )
			{
				panelQSLs.SuspendLayout();
				for (int loop = 0; loop < controlCount; loop++)
				{
					XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
					//
					// Check image exists and then set it to the control...
					//
					CacheImage image = new CacheImage( thumbnail.QSL.QSLID, thumbnail.QSL.Call, false );
					if( image.GetImage() != null )
					{
						thumbnail.QSLImage = image.GetImage();
						thumbnail.StretchImage();
						thumbnail.ImageLoaded = true;
					}
					else
					{
						arrayThumbs.Add( thumbnail );
					}
				}
				panelQSLs.ResumeLayout();
			}
			// Each pass gets a fresh source, which Break cancels. The token given to Task.Run only
			// stops the task if it is cancelled before the task starts.
			mCancellationSource = new CancellationTokenSource();
			Task.Run(() => ProcessUrls(arrayThumbs, this, mCancellationSource), mCancellationSource.Token );
			mLoadImagesThread = null;
		}

		/// <summary>
		/// Downloads images for the cards not yet loaded, then either re-arms the reload timer or
		/// finishes the UI. In both cases it ends by setting mContinue back to true, so the next
		/// load is not stopped at once.
		/// </summary>
		private static async Task ProcessUrls( ArrayList arrayThumbs, MainForm form, CancellationTokenSource source, bool forceDownloadQSL = false )
		{
			var tasks = new List<Task>();
			using( var semaphore = new SemaphoreSlim(5))
			{
				foreach (XThumbnail thumbnail in arrayThumbs)
				{
					//
					// NOW THE CHECK HAS TO BE DONE OUTSIDE...
					//
					if( !thumbnail.ImageLoaded )
					{
						// Once Break has cleared mContinue, the queue is dropped and no further
						// requests start.
						if( ! form.mContinue )
						{
							tasks.Clear();
							Console.WriteLine( "cancelled..... " );
							break;
						}
						// MakeRequest does all its work before it returns and releases its slot in
						// finally. The wait therefore never blocks, and the requests run one after
						// another on this pool thread.
						await semaphore.WaitAsync();
						Console.WriteLine("add task..... ");
						tasks.Add( MakeRequest( form, semaphore, thumbnail, forceDownloadQSL ) );
					}
				}

				Console.WriteLine("waiting for all tasks WhenAll..... ");
				// When the token is already cancelled, the wait is skipped; the tasks that were
				// added have already completed anyway.
				if( ! source.Token.IsCancellationRequested )
				{
					await Task.WhenAll(tasks);
				}
				Console.WriteLine("waiting finished");
				bool somePending = false;
				foreach( object item in arrayThumbs )
				{
					if( !((XThumbnail)item).ImageLoaded )
					{
						somePending = true;
						break;
					}
				}

				// If some cards are still missing and no stop was requested, the timer starts
				// another pass. Otherwise the progress form is closed and the save and reload
				// buttons are enabled.
				if( somePending && form.mContinue )
				{
					form.Invoke(new MethodInvoker(delegate()
					{
						form.mTimerReloadQSLs.Enabled = true;
					} ) );
				}
				else
				{
					form.buttonQSLUpdate.Invoke(new MethodInvoker(delegate()
					{
						if( ( form.mProgressForm != null && form.mProgressForm.Visible ) )
						{
							form.mProgressForm.Close();
						}
						form.buttonQSLUpdate.Enabled = true;
						form.buttonSaveQSL.Enabled = true;
						form.buttonSaveADIF.Enabled = true;
						form.toolStatusProgressBar.Visible = false;
						// Refreshes the count and the status label from the selected navigator
						// row.
						form.UpdateStatusBar( false, true, false );
					} ) );
				}
			}
			// After a stop, each card still without an image shows the error image.
			if( ! form.mContinue )
			{
				foreach (XThumbnail thumbnail in arrayThumbs)
				{
					if( !thumbnail.ImageLoaded )
					{
						thumbnail.SetErrorImage();
					}
				}
			}
			Console.WriteLine("ProcessUrls done");
			form.mContinue = true;
		}

		/// <summary>
		/// Fetches one card: the full QSL when mDownloadQSL or forceDownloadQSL is set, otherwise
		/// only the icon. A null result or a missing file leaves the card unloaded for the next
		/// pass, and the semaphore is released in finally whatever happens.
		/// </summary>
		private static Task MakeRequest( MainForm form, SemaphoreSlim semaphore, XThumbnail thumbnail, bool forceDownloadQSL )
		{
			try
			{
				//
				// For the expanded cards we always need to reload the image
				// Regardless the content of the image cache.
				//
				CacheImage image = null;
				if ( form.mDownloadQSL || forceDownloadQSL )
				{
					image = form.mModel.GetQSLImage( thumbnail );
				}
				else
				{
					image = form.mModel.GetIconImage( thumbnail );
				}
				if( image == null )
				{
					return Task.CompletedTask;
				}
				string filePath = image.GetImagePath();
				// The image is accepted only once its file exists on disk at GetImagePath.
				if( File.Exists( filePath ) )
				{
					//
					// Save the scaled image comments for standard printing...
					//
					if( form.mDownloadQSL || forceDownloadQSL )
					{
						// Only full images get the field comments.
						SetThumbnailComments( filePath, thumbnail.QSL );
					}
					form.statusStrip.Invoke(new MethodInvoker(delegate()
					{
						form.toolStatusReady.Text = " Downloading " + thumbnail.QSL.Call + " card...";
					} ) );
					Console.WriteLine( "file exists: " + thumbnail.QSL.Call );
					// On success the image is set, only full images are stretched, and ImageLoaded
					// is set so later passes skip the card. The bar then steps and the count
					// updates on the UI thread.
					if( image.LoadImage() )
					{
						thumbnail.QSLImage = image.GetImage();
						if( form.mDownloadQSL || forceDownloadQSL )
						{
							thumbnail.StretchImage();
						}
						thumbnail.ImageLoaded = true;
						form.panelQSLs.Invoke(new MethodInvoker(delegate()
						{
							form.toolStatusProgressBar.PerformStep();
							form.UpdateStatusBar(false, false, false);
						}));
						Console.WriteLine( "done" );
					}
					else
					{
						Console.WriteLine( "image.LoadImage() failed" );
					}
				}
				else
				{
					Console.WriteLine( "----------------- NOFILE" );
				}
				//
				// With the whole download button given some breath context delay avoidance
				//
				Thread.Sleep( form.mDownloadQSL ? 2000: 20 );
			}
			catch( Exception ex )
			{
				Console.WriteLine( "----------------- EXCEPTION: " + ex.Message );
			}
			finally
			{
				semaphore.Release();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Update the qsl image for an already existing control in the panel.
		/// Get the image in a different thread and then call a refresh.
		/// </summary>
		private void LoadOneImage( string qslid )
		{
			Thread.Sleep( 200 );
			int controlCount = panelQSLs.Controls.Count;
			ArrayList arrayThumbs = new ArrayList();
			if( 0 < controlCount )
			{
				panelQSLs.SuspendLayout();
				for (int loop = 0; loop < controlCount; loop++)
				{
					XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
					// The first card with a matching id is reset to unloaded, so ProcessUrls does
					// not skip it, and shows a progress image. When no card matches, ProcessUrls
					// gets an empty list and goes straight to its finishing branch, which closes
					// the progress form.
					if( thumbnail.QSL.QSLID == qslid )
					{
						//
						// Invalidation should be forced to access download always the image...
						//
						thumbnail.ImageLoaded = false;
						thumbnail.SetProgressImage();
						arrayThumbs.Add( thumbnail );
						break;
					}
				}
				panelQSLs.ResumeLayout();
			}
			//
			// Call the thread not working in the winform's specification.
			//
			mTries = 0;
			mCancellationSource = new CancellationTokenSource();
			// forceDownloadQSL true makes MakeRequest fetch the full image even when icons are the
			// configured default.
			Task.Run(() => ProcessUrls(arrayThumbs, this, mCancellationSource, true ), mCancellationSource.Token );
			mLoadImagesThread = null;
		}

		private void AddThumbnail(XThumbnail thumbnail)
		{
			// Runs on the UI thread through mDelegateAddThumbNail; the card's Flagged state
			// mirrors its Buttons value.
			thumbnail.Flagged = thumbnail.QSL.Buttons;
			panelQSLs.Controls.Add(thumbnail);
		}


		//
		// Search with the thread created instead the on from Web.cs
		//
		private void SearchInThread(string call, int fileFrom, int fileTo)
		{
			// Makes the filter menu reload the stored results instead of a URL, and keeps
			// LoadQSLCards from writing the results to the archive cache.
			mInSearch = true;
			mArraySearchResults.Clear();
			Point pointScroll = new Point( 0, 0 );
			try
			{
				panelQSLs.Invoke(new MethodInvoker(delegate()
				{
					panelQSLs.SuspendLayout();
					//
					// Get the scroll position...
					//
					pointScroll = panelQSLs.AutoScrollPosition;
					panelQSLs.Controls.Clear();
				} ) );
			}
			catch( Exception )
			{
			}
			bool showStatusFlag = false;
			int resultAdded = 0;
			if( ! mOnlineMode )
			{
				ArrayList arrayToSearch = new ArrayList();
				if (mModel.FetchOfflineArrayToSearch( fileFrom, fileTo, ref arrayToSearch ) )
				{
					int itemsInRow = -1;
					foreach (string item in arrayToSearch)
					{
						if( ! mContinue )
						{
							break;
						}
						ArrayList arrayQSLs = new ArrayList();
						if( mModel.SearchOffline( call, item, ref arrayQSLs ) )
						{
							foreach (eQSL qsl in arrayQSLs)
							{
								// Clones of every match are kept, filtered or not, so
								// ReloadSearchResults can apply a different filter later without
								// searching again.
								mArraySearchResults.Add( qsl.Clone() );
							}
							resultAdded += FillSearchResults( ref itemsInRow, ref showStatusFlag, arrayQSLs, pointScroll );
						}
						// The cap is checked after each file, so every match of the file that
						// crosses the limit is kept.
						if( resultAdded >= WebModel.MAX_SEARCH_RESULT_COUNT )
						{
							break;
						}
					}
				}
			}
			//
			// Online search...
			//
			else
			{
				if( mModel.FetchListingLinks( call ) )
				{
					LoadQSLCards();
					return;
				}
				else
				{
					try
					{
						mProgressForm.Invoke(new MethodInvoker(delegate()
						{
							mProgressForm.Close();
							toolStatusCount.Text = "";
						} ) );
					}
					catch( Exception )
					{
					}
				}
			}
			try
			{
				panelQSLs.Invoke(new MethodInvoker(delegate()
				{
					panelQSLs.ResumeLayout();
					panelQSLs.AutoScrollMargin = new Size( mMargin, mMargin );
					// Search results show found/found, since every image comes from the cache or
					// is marked as an error.
					toolStatusCount.Text = string.Format( "{0}/{0}", resultAdded );
					toolStripDropDownFlagged.Visible = showStatusFlag;
					if( resultAdded > 0 )
					{
						buttonSaveQSL.Enabled = true;
						buttonSaveADIF.Enabled = true;
					}
					mProgressForm.Close();
				} ) );
			}
			catch( Exception )
			{
			}
			mSearchThread = null;
		}

		/// <summary>
		/// Rebuilds the panel from mArraySearchResults under the current filter, behind a modal
		/// progress form.
		/// </summary>
		private void ReloadSearchResults()
		{
			mContinue = true;
			mSearchThread = new Thread( delegate()
			{
				FillSearchFromCache();
			} );
			mProgressForm = new ProgressForm( this );
			mSearchThread.Start();
			mProgressForm.MessageText = "Searching...";
			mProgressForm.ShowDialog();
		}

		private void FillSearchFromCache()
		{
			// Only offline searches fill mArraySearchResults; in online mode the thread only closes
			// the progress form.
			if( ! mOnlineMode )
			{
				Point pointScroll = new Point( 0, 0 );
				try
				{
					panelQSLs.Invoke(new MethodInvoker(delegate()
					{
						panelQSLs.SuspendLayout();
						//
						// Get the scroll position...
						//
						pointScroll = panelQSLs.AutoScrollPosition;
						panelQSLs.Controls.Clear();
					} ) );
				}
				catch( Exception )
				{
				}
				int iremsInRow = -1;
				bool showStatusFlag = false;
				// Starts a new grid from an empty panel, using the same layout rules as
				// SearchInThread.
				int resultAdded = FillSearchResults( ref iremsInRow, ref showStatusFlag, mArraySearchResults, pointScroll );
				//
				// Close the progress form...
				//
				try
				{
					panelQSLs.Invoke(new MethodInvoker(delegate()
					{
						panelQSLs.ResumeLayout();
						panelQSLs.AutoScrollMargin = new Size( mMargin, mMargin );
						toolStatusCount.Text = string.Format( "{0}/{0}", resultAdded );
						toolStripDropDownFlagged.Visible = showStatusFlag;
						if( resultAdded > 0 )
						{
							buttonSaveQSL.Enabled = true;
							buttonSaveADIF.Enabled = true;
						}
						mProgressForm.Close();
					} ) );
				}
				catch( Exception )
				{
				}
			}
			else
			{
				try
				{
					panelQSLs.Invoke(new MethodInvoker(delegate()
					{
						mProgressForm.Close();
					} ) );
				}
				catch( Exception )
				{
				}
			}
			mSearchThread = null;
		}
		/// <summary>
		/// Set the eQSL.CC format of comments to the image.
		/// </summary>
		private static void SetThumbnailComments( string imagePath, eQSL qsl )
		{
			int result;
			int commentsCount;
			int comSize;
			string commentStr;
			StringBuilder builder = new StringBuilder();
			//
			// Read the existing comments...
			//
			result = ImageCommentHelper.ReadComments( imagePath, out commentsCount, out comSize, out commentStr );
			if( result >= 0 )
			{
				//
				// I didn't find any better way to add multiline comments to jpg...
				// apparently all comments though are treated as one line...
				//
				builder.Append( string.Format( "<CALL:{0}>{1} ", qsl.Call.Length, qsl.Call ) );
				builder.Append( string.Format( "<BAND:{0}>{1} ", qsl.Band.Length, qsl.Band ) );
				builder.Append( string.Format( "<MODE:{0}>{1} ", qsl.Mode.Length, qsl.Mode ) );
				builder.Append( string.Format( "<QSO_DATE:{0}>{1} ", qsl.Date.Length, qsl.Date ) );
				builder.Append( string.Format( "<TIME_ON:{0}>{1} ", qsl.Time.Length, qsl.Time ) );
				// Report, name, QTH and country are left out when null or empty.
				if( qsl.Report != null && qsl.Report.Length > 0 )	
				{
					builder.Append( string.Format( "<RST_RCVD:{0}>{1} ", qsl.Report.Length, qsl.Report ) );
				}
				if( qsl.Name != null && qsl.Name.Length > 0 )	
				{
					builder.Append( string.Format( "<NAME:{0}>{1} ", qsl.Name.Length, qsl.Name ) );
				}
				if( qsl.QTH != null && qsl.QTH.Length > 0 )	
				{
					builder.Append( string.Format( "<QTH:{0}>{1} ", qsl.QTH.Length, qsl.QTH ) );
				}
				if( qsl.Country != null && qsl.Country.Length > 0 )	
				{
					builder.Append( string.Format( "<COUNTRY:{0}>{1}", qsl.Country.Length, qsl.Country ) );
				}
				// The count, size and result read earlier are passed back unchanged with the new
				// text.
				ImageCommentHelper.WriteComments( imagePath, commentsCount, comSize, builder.ToString(), result );
			}
		}

		#region HANDLE_DOWNLOAD_TIMER
		/// <summary>
		/// Reload the QSL cards after some download process.
		/// </summary>
		private void OnTimerReloadQSLs(object sender, EventArgs e)
		{
			// One-shot: ProcessUrls enables the timer again when it needs another pass.
			mTimerReloadQSLs.Enabled = false;
			// && binds tighter than ||, so this gives up when mTries exceeds TRIES_COUNT or a
			// listing thread is alive. Starting from 0, passes run at mTries 0 through 5 and the
			// check at 6 stops them: six retries in all. Cards still missing then get the error
			// image.
			if( ( mTries > TRIES_COUNT ) || ( mLoadQSLThread != null ) && mLoadQSLThread.IsAlive )
			{
				mProgressForm.Close();
				buttonQSLUpdate.Enabled = true;
				toolStatusProgressBar.Visible = false;
				UpdateStatusBar( false, true, true );
			}
			else
			{
				toolStatusProgressBar.Visible = true;
				UpdateStatusBar( true );
				// Starts another LoadImages pass, which retries only the cards still without an
				// image.
				mLoadQSLThread = new Thread( LoadImages );
				mLoadQSLThread.Start();
				mTries++;
			}
		}
		#endregion

		#region CONTEXT_MENU_THUMBNAILS
		/// <summary>
		/// Runs the action WndProc stored: 2 saves the image, 3 saves ADIF, 4 shows the details.
		/// Other codes do nothing.
		/// </summary>
		private void OnTimerContextMenu(object sender, EventArgs e)
		{
			mTimerContextMenu.Enabled = false;
			switch( mThumbailAction )
			{
				case 2:
					SaveAsImage();
					break;
				case 3:
					SaveAsADIF();
					break;
				case 4:
					ShowDetail();
					break;
			}
		}
		#endregion

		#region NAV_PANEL_ACTION
		/// <summary>
		/// Need to move the selection item to the bottom of the list and get
		/// the URL from there.
		/// </summary>
		private void OnTimerNavigateLastest(object sender, EventArgs e)
		{
			mTimerNavigateLatest.Enabled = false;
			if( listViewNavigator.Items.Count > 0 )
			{
				ListViewItem item = listViewNavigator.Items[listViewNavigator.Items.Count - 1];
				if( item != null )
				{
					// The URL was stored by the link loaders in the Tag of the Link subitem; an
					// empty or missing URL is ignored.
					string url = (string)item.SubItems[1].Tag;
					if( url != null && url != "" )
					{
						Navigate( url );
					}
				}
			}
		}
		#endregion

		#region UTILITIES
		/// <summary>
		/// The defaults are a 1000x750 window centred in the working area. Example: a 1920x1040
		/// area gives Left 460 and Top 145. With readPosition false only the option flags are
		/// reloaded, which is how OnSettings uses it.
		/// </summary>
		private void GetSettings(bool readPosition = true)
		{
			Rectangle rect = SystemInformation.WorkingArea;
			int left = ( rect.Width - 1000 ) / 2;
			int top = ( rect.Height - 750 ) / 2;
			int width = 1000;
			int height = 750;
			FormWindowState windowState = FormWindowState.Normal;
			int splitterPosition = 250;
			RegistryKey key = Registry.CurrentUser.OpenSubKey( "Software\\ZaltaTia\\eQSLMaster" );
			if( key != null )
			{
				if( readPosition )
				{
					// A missing value falls back to the window's current geometry. The values are
					// stored as ints, so the cast expects a DWORD.
					left = (int)key.GetValue("Left", Left);
					top = (int)key.GetValue("Top", Top);
					width = (int)key.GetValue("Width", Width);
					height = (int)key.GetValue("Height", Height);
					windowState = (FormWindowState)key.GetValue("WindowState", (int)WindowState);
					splitterPosition = (int)key.GetValue( "Splitter", 250 );
				}
				// Any value above 0 means on. KeepLogged defaults to on, the others to off.
				mKeepLoggedIn = ((int)key.GetValue( "KeepLogged", 1 ) > 0);
				mLoadInboxAtStartup = ((int)key.GetValue("LoadInbox", 0) > 0);
				mLoadLatestQSLsAtStartup = ((int)key.GetValue("LoadLatest", 0) > 0);
				mDownloadQSL = ((int)key.GetValue( "DownloadQSL", 0) > 0 );
				key.Close();
			}
			if( readPosition )
			{
				Location = new Point( left, top );
				Size = new Size( width, height );
				WindowState = windowState;
				// The splitter is restored with the window, and SaveSettings writes it back on
				// close.
				splitContainer.SplitterDistance = splitterPosition;
			}
		}

		/// <summary>
		/// Adjust the button's availability according to the current state
		/// of the internet model: login, logout, cookies...
		/// </summary>
		private void UpdateUI()
		{
			buttonOnline.Enabled = mHaveCookies;
			buttonListUpdate.Enabled = mHaveCookies;
			buttonSearch.Enabled = mHaveCookies;
			buttonLogin.Enabled = !mHaveCookies;
			buttonLogout.Visible = mHaveCookies;
			//
			// You can search now offline without login...
			//
			if( !mOnlineMode && mHaveCookies )
			{
				buttonSearchOptions.Enabled = true;
			}
			else
			{
				buttonSearchOptions.Enabled = false;
			}
			// Without cookies, card actions are disabled. If the model still knows a callsign, the
			// offline navigator layout is shown and list update stays enabled so cached pages can
			// be browsed.
			if( !mHaveCookies )
			{
				buttonQSLUpdate.Enabled = false;
				buttonSaveQSL.Enabled = false;
				buttonSaveADIF.Enabled = false;
				textBoxCallsign.Text = mModel.GetCallsign();
				if( mModel.GetCallsign() != "" )
				{
					buttonOnline.Image = Resources.offline;
					buttonOnline.UpdateImage();
					buttonListUpdate.Enabled = true;
					tableLayoutPanel.Visible = false;
					buttonInbox.Visible = false;
					buttonArchive.Visible = false;
					labelOfflineMode.Visible = true;
				}
			}
			else
			{
				textBoxCallsign.Text = mModel.GetCallsign();
			}
		}

		/// <summary>
		/// Serialize the current state of the menus...
		/// </summary>
		private void SaveSettings()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey( "Software\\ZaltaTia\\eQSLMaster" );
			if( key != null )
			{
				key.SetValue( "Left", Location.X );
				key.SetValue( "Top", Location.Y );
				key.SetValue( "Width", Size.Width );
				key.SetValue( "Height", Size.Height );
				FormWindowState windowState = WindowState;
				// A minimized window is saved as Normal so the next start is not minimized.
				if( windowState == FormWindowState.Minimized )
				{
					windowState = FormWindowState.Normal;
				}
				key.SetValue( "WindowState", (int)windowState );
				key.SetValue( "Splitter", splitContainer.SplitterDistance );
				key.Close();
			}
			if( !mKeepLoggedIn )
			{
				// Logging out on close when keep-logged-in is off drops the cookies for the next
				// start.
				mModel.Logout();
			}
		}

		private void OnLogin(object sender, EventArgs e)
		{
			LoginForm loginForm = new LoginForm( mModel );
			// After a successful login, the cookies are read again, online mode follows them, and
			// the navigator reloads.
			if( loginForm.ShowDialog() == DialogResult.OK )
			{
				mHaveCookies = mModel.ReadCookies();
				mOnlineMode = mHaveCookies;
				UpdateUI();
				LoadNavigationList();
			}
		}
		
		private void OnOnline(object sender, EventArgs e)
		{
			if( ( mLoadListingThread != null ) && mLoadListingThread.IsAlive )
			{
				return;
			}
			// Clearing the URL stops OnUpdateQSL and the filters from reloading a page that
			// Navigate would read differently in the other mode.
			mCurrentUrl = "";
			mOnlineMode = !mOnlineMode;
			UpdateUI();
			LoadNavigationList();
		}

		/// <summary>
		/// Load the navigation panel again...
		/// </summary>
		private void OnUpdateList(object sender, EventArgs e)
		{
			if( ( mLoadListingThread != null ) && mLoadListingThread.IsAlive )
			{
				return;
			}
			if( mOnlineMode && mHaveCookies )
			{
				// Online, the tab that is currently active is reloaded.
				ToggleInbox( buttonInbox.Active );
			}
			else
			{
				ShowProgressImage();
				mLoadListingThread = new Thread( delegate()
				{
					LoadOfflineLinks();
				} );
				mLoadListingThread.Start();
			}
		}

		/// <summary>
		/// Refresh the installed card list...
		/// </summary>
		private void OnUpdateQSL(object sender, EventArgs e)
		{
			//
			// This situation happens the first time you enter the app and you
			// push the button within the qsl images loading...
			//
			if( mCurrentUrl != "" )
			{
				Navigate( mCurrentUrl );
			}
		}

		/// <summary>
		/// Search online or offline
		/// </summary>
		private void OnSearch(object sender, EventArgs e)
		{
			// Ignored while a search runs. Empty text only moves the focus to the search box.
			if( ( mSearchThread != null ) && mSearchThread.IsAlive )
			{
				return;
			}
			string callBegins = textBoxSearchTarget.Text.Trim();
			if( callBegins.Equals( "" ) )
			{
				textBoxSearchTarget.Focus();
				return;
			}
			//
			// Online search...
			//
			if( mOnlineMode && mHaveCookies )
			{
				// The model turns the call prefix into a search page URL, which SearchInThread
				// loads as a listing.
				string url = mModel.ObtainOnlineSearchUrl( callBegins );
				ResetFilters();
				mContinue = true;
				mSearchThread = new Thread( delegate()
				{
					SearchInThread( url, 0, 0 );
				} );
				mProgressForm = new ProgressForm( this );
				mSearchThread.Start();
				mProgressForm.MessageText = "Searching...";
				mProgressForm.ShowDialog();
			}
			//
			// Offline search
			//
			else
			{
				DateTime start = DateTime.Now;
				DateTime end = DateTime.Now;
				// The model's interval is the default; registry values, when present, override it.
				mModel.ObtainDateInterval( ref start, ref end );
				//
				// Obtain today's date and two months before...
				//
				int offLineFromYear = start.Year;
				int offLineToYear = end.Year;
				int offLineFromMonth = start.Month;
				int offLineToMonth = end.Month;
				RegistryKey key = Registry.CurrentUser.OpenSubKey( "Software\\ZaltaTia\\eQSLMaster" );
				if( key != null )
				{
					// A value of the wrong type fails the cast. The values read before it are
					// kept, and the rest stay at their defaults.
					try
					{
						offLineFromYear = (int)key.GetValue("OfflineYearFrom", start.Year);
						offLineFromMonth = (int)key.GetValue("OfflineMonthFrom", start.Month);
						offLineToYear = (int)key.GetValue("OfflineYearTo", end.Year);
						offLineToMonth = (int)key.GetValue("OfflineMonthTo", end.Month);
						key.Close();
					}
					catch( Exception )
					{
					}
				}
				// Year and month become one int that compares in calendar order. Example: month 7
				// of year Y gives Y*100+7, which is greater than (Y-1)*100+12.
				int fileFrom = offLineFromYear * 100 + offLineFromMonth;
				int fileTo = offLineToYear * 100 + offLineToMonth;
				ResetFilters();
				mContinue = true;
				mSearchThread = new Thread( delegate()
				{
					SearchInThread( callBegins, fileFrom, fileTo );
				} );
				mProgressForm = new ProgressForm( this );
				mSearchThread.Start();
				mProgressForm.MessageText = "Searching...";
				mProgressForm.ShowDialog();
			}
		}

		/// <summary>
		/// Search function when pushing enter
		/// </summary>
		private void OnSearchKeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter arrives in KeyPress as '\r'.
			if( e.KeyChar == '\r' )
			{
				OnSearch( sender, e );
			}
		}

		/// <summary>
		/// Show the search options popup screen
		/// </summary>
		private void OnSearchOptions(object sender, EventArgs e)
		{
			OfflineSearchForm searchOptions = new OfflineSearchForm( mModel );
			// The options window opens just under its button, as a non-modal child of this form.
			Point searchPos = new Point( buttonSearchOptions.Location.X, buttonSearchOptions.Location.Y + buttonSearchOptions.Height );
			searchOptions.StartPosition = FormStartPosition.Manual;
			searchOptions.Location = PointToScreen( searchPos );
			searchOptions.Show( this );
		}

		/// <summary>
		/// Save the qso information for both offline/online modes...
		/// </summary>
		private void OnSaveAllAsADIF(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "ADIF Files (*.adi)|*.adi|ADIF Files (*.*)|*.*";
			saveFileDialog.OverwritePrompt = true;
			// The suggested name comes from mCurrentUrl. A cache path "dir\name.ext" gives
			// "name.adi", and an online URL ending "=b%20c" gives "b-c.adi".
			if( mCurrentUrl != "" )
			{
				string fileName = mCurrentUrl;
				if( fileName.Contains( Path.DirectorySeparatorChar.ToString() ) )
				{
					fileName = fileName.Substring( fileName.LastIndexOf( Path.DirectorySeparatorChar ) + 1 );
					if( fileName.Contains( "." ) )
					{
						fileName = fileName.Substring( 0, fileName.IndexOf( "." ) );
					}
					saveFileDialog.FileName = fileName + ".adi";
				}
				else if( fileName.Contains( "=" ) )
				{
					fileName = fileName.Substring( fileName.LastIndexOf( "=" ) + 1 );
					if( fileName.Contains( "%20" ) )
					{
						fileName = fileName.Replace( "%20", "-" );
					}
					saveFileDialog.FileName = fileName + ".adi";					
				}
			}
			if( saveFileDialog.ShowDialog() == DialogResult.OK )
			{
				ArrayList eQSLs = new ArrayList();
				// Saves the cards currently on the panel, so filtered-out cards are left out.
				for( int controlCount = panelQSLs.Controls.Count, loop = 0; loop < controlCount; loop++ )
				{
					XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
					eQSLs.Add( thumbnail.QSL );
				}
				ADIFModel serializator = new ADIFModel( eQSLs );
				serializator.Save( saveFileDialog.FileName );
			}
		}

		/// <summary>
		/// Save all the thumbnails already downloaded...
		/// </summary>
		private void OnSaveAllAsImages(object sender, EventArgs e)
		{
			using (FolderBrowserDialog fbd = new FolderBrowserDialog())
			{
				if (fbd.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
				{
					ArrayList eQSLs = new ArrayList();
					for (int controlCount = panelQSLs.Controls.Count, loop = 0; loop < controlCount; loop++)
					{
						XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
						eQSLs.Add(thumbnail.QSL);
					}
					// ShowDialog below keeps the using block open until SaveQSLs closes the
					// progress form, so the dialog is not disposed while the worker runs.
					mSaveQSLThread = new Thread(delegate ()
					{
						SaveQSLs(ref eQSLs, fbd.SelectedPath);
					});
					mProgressForm = new ProgressForm(this);
					mSaveQSLThread.Start();
					mProgressForm.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Show the config dialog...
		/// </summary>
		private void OnSettings(object sender, EventArgs e)
		{
			SettingsForm settingsForm = new SettingsForm();
			if( settingsForm.ShowDialog() == DialogResult.OK )
			{
				//
				// Only saved parameter we want to let active ...
				//
				GetSettings( false );
			}
		}

		/// <summary>
		/// About form...
		/// </summary>
		private void OnAbout(object sender, EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog();
		}

		private void OnShowNotConfirmed(object sender, EventArgs e)
		{
			showAllToolStripMenuItem.Checked = false;
			showOnlyToolStripMenuItem.Checked = true;
			mNotConfirmedOnly = true;
			// In search mode, the stored results are refiltered. Otherwise the current page
			// reloads and LoadQSLCards applies the filter.
			if( mInSearch )
			{
				ReloadSearchResults();
			}
			else
			{
				if( mCurrentUrl != "" )
				{
					Navigate( mCurrentUrl );
				}
			}
		}

		private void OnShowAll(object sender, EventArgs e)
		{
			showAllToolStripMenuItem.Checked = true;
			showOnlyToolStripMenuItem.Checked = false;
			mNotConfirmedOnly = false;
			if( mInSearch )
			{
				ReloadSearchResults();
			}
			else
			{
				if( mCurrentUrl != "" )
				{
					Navigate( mCurrentUrl );
				}
			}
		}

		private void OnLogout(object sender, EventArgs e)
		{
			// Drops the session, switches to offline, empties the card panel and lists the cached
			// pages.
			mModel.Logout();
			mHaveCookies = false;
			UpdateUI();
			//
			// When entering in offline mode, the navigation bar should be the simple one...
			// Unlike online mode where we have primary links...
			//
			buttonInbox.Visible = false;
			buttonArchive.Visible = false;
			labelOfflineMode.Visible = true;
			mCurrentUrl = "";
			mOnlineMode = false;
			panelQSLs.Controls.Clear();
			LoadNavigationList();
		}

		private void OnSplitterMoved(object sender, SplitterEventArgs e)
		{
			listViewNavigator.AutoSizeColumnList();
		}
		#endregion

		/// <summary>
		/// Counts the loaded cards into "loaded/total", e.g. 7 of 12 gives "7/12". updateImages
		/// marks unloaded cards with the error image, updateProgress resets the bar, and
		/// updateReady restores the label from the selected row.
		/// </summary>
		private void UpdateStatusBar( bool updateProgress, bool updateReady = false, bool updateImages = false )
		{
			int loaded = 0;
			int controlCount = panelQSLs.Controls.Count;
			for( int loop = 0; loop < controlCount; loop++ )
			{
				XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
				if( thumbnail.ImageLoaded )
				{
					loaded++;
				}
				else if( updateImages )
				{
					thumbnail.SetErrorImage();
				}
			}
			toolStatusCount.Text = string.Format( "{0}/{1}", loaded, controlCount );
			if( updateProgress )
			{
				toolStatusProgressBar.Maximum = controlCount;
				toolStatusProgressBar.Value = loaded;
			}
			if( updateReady )
			{
				ListView.SelectedListViewItemCollection collection = listViewNavigator.SelectedItems;
				if( collection.Count > 0 )
				{
					ListViewItem item = collection[0];
					toolStatusReady.Text = "  " + item.Text;
					if( mOnlineMode )
					{
						toolStatusReady.Image = Resources.onurl;
					}
					else
					{
						toolStatusReady.Image = Resources.offurl;
					}
				}
			}
		}

		private void SaveAsADIF()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "ADIF Files (*.adi)|*.adi|ADIF Files (*.*)|*.*";
			saveFileDialog.OverwritePrompt = true;
			// mThumbnailData is the call and id from WndProc. The whole value is the suggested
			// name, and the id after the last '-' picks the card.
			saveFileDialog.FileName = mThumbnailData + ".adi";
			if( saveFileDialog.ShowDialog() == DialogResult.OK )
			{
				string qslId = mThumbnailData;
				if( qslId.Contains( "-" ) )
				{
					qslId = qslId.Substring( qslId.LastIndexOf( "-" ) + 1 );
				}
				//
				// Look for the thumbnail to save...
				//
				for( int controlCount = panelQSLs.Controls.Count, loop = 0; loop < controlCount; loop++ )
				{
					XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
					// Only the first card with that id is saved; when no card matches, nothing is
					// written.
					if( thumbnail.QSL.QSLID == qslId )
					{
						ADIFModel serializator = new ADIFModel( thumbnail.QSL );
						serializator.Save( saveFileDialog.FileName );
						break;
					}
				}
			}
		}

		private void SaveAsImage()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "PNG Files (*.png)|*.png";
			saveFileDialog.OverwritePrompt = true;
			// Uses the same cache layout as SaveQSLs, with '/' and '\' in the call turned into '-'
			// as CacheImage names the file. mThumbnailData has to be non-empty.
			string name = mThumbnailData.Replace( "/", "-" ).Replace( "\\", "-" );
			saveFileDialog.FileName = name + ".png";
			if( saveFileDialog.ShowDialog() == DialogResult.OK )
			{
				string filePath = Path.Combine( mModel.GetQSLCachePath(), name.Substring(0, 1), name + ".png" );
				// When the PNG is not in the cache, nothing is copied and no message is shown.
				if( File.Exists( filePath ) )
				{
					try
					{
						File.Copy( filePath, saveFileDialog.FileName, true );
					}
					catch( Exception ex )
					{
						MessageBox.Show( "Can't save the file: " + ex.Message, "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					}
				}
			}
		}

		private void ShowDetail()
		{
			string qslId = mThumbnailData;
			if( qslId.Contains( "-" ) )
			{
				qslId = qslId.Substring( qslId.LastIndexOf( "-" ) + 1 );
			}
			//
			// Look for the thumbnail to save...
			//
			for( int controlCount = panelQSLs.Controls.Count, loop = 0; loop < controlCount; loop++ )
			{
				XThumbnail thumbnail = panelQSLs.Controls[loop] as XThumbnail;
				// Shows the details of the first card whose id matches; no match shows nothing.
				if( thumbnail.QSL.QSLID == qslId )
				{
					DetailForm detailForm = new DetailForm( thumbnail.QSL );
					detailForm.ShowDialog();
					break;
				}
			}
		}

		private void ShowProgressImage()
		{
			// The spinner covers the navigator exactly; the listing workers hide it again when
			// they finish or fail.
			pictureBoxProgress.Top = listViewNavigator.Top;
			pictureBoxProgress.Left = listViewNavigator.Left;
			pictureBoxProgress.Width = listViewNavigator.Width;
			pictureBoxProgress.Height = listViewNavigator.Height;
			pictureBoxProgress.Visible = true;
		}

		private void LoadNavigationList()
		{
			// Ignored while a listing load is alive. Online, it shows the tabs and loads the
			// inbox; offline, it shows the offline label and lists the cached pages.
			if( ( mLoadListingThread != null ) && mLoadListingThread.IsAlive )
			{
				return;
			}
			if( mOnlineMode )
			{
				buttonOnline.Image = Resources.online;
				tableLayoutPanel.Visible = true;
				buttonInbox.Visible = true;
				buttonArchive.Visible = true;
				labelOfflineMode.Visible = false;
				ToggleInbox( true );
			}
			else
			{
				buttonOnline.Image = Resources.offline;
				//
				// Special navigation when entering offline mode ...
				//
				tableLayoutPanel.Visible = false;
				buttonInbox.Visible = false;
				buttonArchive.Visible = false;
				labelOfflineMode.Visible = true;
				ShowProgressImage();
				//
				// Only check which data we have, no dates at all, its
				// all offline.
				//
				mLoadListingThread = new Thread( delegate()
				{
					LoadOfflineLinks();
				} );
				mLoadListingThread.Start();
			}
			// The button redraws only after UpdateImage, so both branches' image changes go
			// through it.
			buttonOnline.UpdateImage();
		}

		/// <summary>
		/// Shared by the offline search and the result reload. itemsInRow and showStatusFlag are
		/// passed by ref, so the grid width is computed once and the flag builds up across files.
		/// Positions follow Controls.Count, so later calls continue the grid.
		/// </summary>
		private int FillSearchResults(ref int itemsInRow, ref bool showStatusFlag, ArrayList arrayQSLs, Point pointScroll)
		{
			int resultAdded = 0;
			foreach (eQSL qsl in arrayQSLs )
			{
				if( !mContinue )
				{
					break;
				}
				if( mNotConfirmedOnly && !qsl.Buttons )
				{
					continue;
				}
				XThumbnail thumbnail = new XThumbnail();
				thumbnail.QSL = qsl;
				if( qsl.Buttons )
				{
					showStatusFlag = true;
				}
				if( itemsInRow < 0 )
				{
					itemsInRow = Math.Max( 1, panelQSLs.Width / ( thumbnail.Width + (int)( 1.5 * mMargin ) ) );
				}
				thumbnail.Left = pointScroll.X + mMargin + ( thumbnail.Width + mMargin ) * ( panelQSLs.Controls.Count % itemsInRow );
				thumbnail.Top = pointScroll.Y + mMargin + ( thumbnail.Height + mMargin ) * ( panelQSLs.Controls.Count / itemsInRow );
				//
				// Check image exists and then set it to the control...
				//
				CacheImage image = new CacheImage( thumbnail.QSL.QSLID, thumbnail.QSL.Call, false );
				// Only the cached image is used, with no icon fallback; a card without one shows
				// the error image.
				if( image.GetImage() != null )
				{
					thumbnail.QSLImage = image.GetImage();
					thumbnail.StretchImage();
					thumbnail.ImageLoaded = true;
				}
				else
				{
					thumbnail.SetErrorImage();
				}
				this.Invoke( mDelegateAddThumbNail, thumbnail );
				// Filtered-out cards are not counted, so the result is the number of cards
				// actually added.
				resultAdded++;
			}
			return resultAdded;
		}

		#region ThreadBreaker_INTERFACE_IMPLEMENTATION
		void ThreadBreaker.Break()
		{
			// mContinue is true except after an earlier Break that ProcessUrls has not yet reset.
			// So a first call only clears the flag, and a second call while it is still false also
			// closes the progress form and cancels the token after one second.
			if( !mContinue && mProgressForm != null && mProgressForm.Visible
				&& mCancellationSource != null && !mCancellationSource.IsCancellationRequested )
			{
				Console.WriteLine( "Break !mContinue" );
				if( mLoadImagesThread != null && mLoadImagesThread.IsAlive )
				{
					Console.WriteLine( "Break mLoadImagesThread.IsAlive" );
					mLoadImagesThread.Abort();
				}
				try
				{
					mProgressForm.Close();
					buttonQSLUpdate.Enabled = true;
					toolStatusProgressBar.Visible = false;
					UpdateStatusBar( false, true );
					mCancellationSource.CancelAfter(TimeSpan.FromSeconds(1));
				}
				catch( Exception e )
				{
					Console.WriteLine("Break exception:" + e.Message );
				}
			}
			// Every call clears the flag, which the search loops and ProcessUrls poll.
			mContinue = false;
		}
		#endregion

		#region MEMBER_CONST
		/// <summary>
		/// Upper bound used by OnTimerReloadQSLs; with 5, six retry passes run before it gives up.
		/// </summary>
		const int				TRIES_COUNT = 5;
		#endregion

		#region MEMBER_DATA
		/// <summary>
		/// Chooses between reading the web and reading the local cache.
		/// </summary>
		bool					mOnlineMode;
		/// <summary>
		/// Set from ReadCookies at load and after login, cleared at logout; the online buttons are
		/// enabled only while it is true.
		/// </summary>
		bool					mHaveCookies;
		bool					mNotConfirmedOnly;
		/// <summary>
		/// True after a search, false after Navigate; decides what the filter menu reloads.
		/// </summary>
		bool					mInSearch;
		/// <summary>
		/// Pixel gap used both around and between the cards in the grid.
		/// </summary>
		int 					mMargin;
		int 					mTries;
		/// <summary>
		/// Action code from WM_COPYDATA, read by OnTimerContextMenu.
		/// </summary>
		int						mThumbailAction;
		/// <summary>
		/// Online, a relative page URL; offline, a cache file path. An empty string means no page
		/// is loaded.
		/// </summary>
		string 					mCurrentUrl;
		/// <summary>
		/// Call and id text from the last WM_COPYDATA action.
		/// </summary>
		string					mThumbnailData;
		WebModel				mModel;
		Thread					mLoadQSLThread;
		Thread					mSaveQSLThread;
		Thread					mLoadImagesThread;
		Thread					mLoadListingThread;
		Thread					mSearchThread;
		//
		// flag used to cancel async threads...
		//
		public volatile bool 	mContinue;
		/// <summary>
		/// Set at the end of OnLoad; used with Invoke to add cards on the UI thread.
		/// </summary>
		DelegateAddThumbNail	mDelegateAddThumbNail;
		/// <summary>
		/// Replaced on each image pass; Break cancels the current one.
		/// </summary>
		CancellationTokenSource	mCancellationSource;
		//
		// External app configuration options...
		//
		bool					mKeepLoggedIn;
		/// <summary>
		/// When set, full card images are downloaded instead of icons, with a longer pause between
		/// requests.
		/// </summary>
		bool					mDownloadQSL;
		bool					mLoadInboxAtStartup;
		bool					mLoadLatestQSLsAtStartup;
		//
		// Array containing all search results for saving them after.
		//
		ArrayList				mArraySearchResults;
		/// <summary>
		/// Modal dialog for the running operation, replaced each time. Workers close it through
		/// Invoke.
		/// </summary>
		ProgressForm			mProgressForm;

		#endregion
	}
}
