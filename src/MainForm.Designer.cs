namespace eQSLMaster
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mTimerReloadQSLs = new System.Windows.Forms.Timer(this.components);
			this.textBoxCallsign = new System.Windows.Forms.TextBox();
			this.toolTipToolbar = new System.Windows.Forms.ToolTip(this.components);
			this.buttonLogout = new eQSLMaster.ToolbarButton();
			this.buttonSearch = new eQSLMaster.ToolbarButton();
			this.buttonAbout = new eQSLMaster.ToolbarButton();
			this.buttonSettings = new eQSLMaster.ToolbarButton();
			this.buttonSaveADIF = new eQSLMaster.ToolbarButton();
			this.buttonSaveQSL = new eQSLMaster.ToolbarButton();
			this.buttonLogin = new eQSLMaster.ToolbarButton();
			this.buttonQSLUpdate = new eQSLMaster.ToolbarButton();
			this.buttonListUpdate = new eQSLMaster.ToolbarButton();
			this.buttonOnline = new eQSLMaster.ToolbarButton();
			this.buttonSearchOptions = new eQSLMaster.ToolbarButton();
			this.labelOfflineMode = new System.Windows.Forms.Label();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStatusReady = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStatusCount = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripDropDownFlagged = new System.Windows.Forms.ToolStripDropDownButton();
			this.showAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStatusProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.buttonInbox = new eQSLMaster.RoundButton();
			this.buttonArchive = new eQSLMaster.RoundButton();
			this.listViewNavigator = new eQSLMaster.XListView();
			this.panelQSLs = new System.Windows.Forms.Panel();
			this.mTimerContextMenu = new System.Windows.Forms.Timer(this.components);
			this.mTimerNavigateLatest = new System.Windows.Forms.Timer(this.components);
			this.textBoxSearchTarget = new System.Windows.Forms.TextBox();
			this.statusStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTimerReloadQSLs
			// 
			this.mTimerReloadQSLs.Interval = 1000;
			this.mTimerReloadQSLs.Tick += new System.EventHandler(this.OnTimerReloadQSLs);
			// 
			// textBoxCallsign
			// 
			this.textBoxCallsign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxCallsign.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.textBoxCallsign.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCallsign.Enabled = false;
			this.textBoxCallsign.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxCallsign.Location = new System.Drawing.Point(778, 17);
			this.textBoxCallsign.Name = "textBoxCallsign";
			this.textBoxCallsign.Size = new System.Drawing.Size(146, 20);
			this.textBoxCallsign.TabIndex = 11;
			this.textBoxCallsign.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// buttonLogout
			// 
			this.buttonLogout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLogout.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonLogout.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonLogout.FlatAppearance.BorderSize = 0;
			this.buttonLogout.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.buttonLogout.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.buttonLogout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLogout.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonLogout.Image = global::eQSLMaster.Properties.Resources.logout;
			this.buttonLogout.Location = new System.Drawing.Point(933, 4);
			this.buttonLogout.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonLogout.Name = "buttonLogout";
			this.buttonLogout.Size = new System.Drawing.Size(46, 46);
			this.buttonLogout.TabIndex = 29;
			this.toolTipToolbar.SetToolTip(this.buttonLogout, "Logout");
			this.buttonLogout.UseVisualStyleBackColor = false;
			this.buttonLogout.Click += new System.EventHandler(this.OnLogout);
			// 
			// buttonSearch
			// 
			this.buttonSearch.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSearch.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSearch.FlatAppearance.BorderSize = 0;
			this.buttonSearch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSearch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSearch.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonSearch.Image = global::eQSLMaster.Properties.Resources.find;
			this.buttonSearch.Location = new System.Drawing.Point(322, 4);
			this.buttonSearch.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.Size = new System.Drawing.Size(46, 46);
			this.buttonSearch.TabIndex = 26;
			this.toolTipToolbar.SetToolTip(this.buttonSearch, "Search");
			this.buttonSearch.UseVisualStyleBackColor = false;
			this.buttonSearch.Click += new System.EventHandler(this.OnSearch);
			// 
			// buttonAbout
			// 
			this.buttonAbout.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonAbout.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonAbout.FlatAppearance.BorderSize = 0;
			this.buttonAbout.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.buttonAbout.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.buttonAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonAbout.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonAbout.Image = global::eQSLMaster.Properties.Resources.info;
			this.buttonAbout.Location = new System.Drawing.Point(537, 4);
			this.buttonAbout.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonAbout.Name = "buttonAbout";
			this.buttonAbout.Size = new System.Drawing.Size(46, 46);
			this.buttonAbout.TabIndex = 22;
			this.toolTipToolbar.SetToolTip(this.buttonAbout, "About eQSLMaster");
			this.buttonAbout.UseVisualStyleBackColor = false;
			this.buttonAbout.Click += new System.EventHandler(this.OnAbout);
			// 
			// buttonSettings
			// 
			this.buttonSettings.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSettings.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSettings.FlatAppearance.BorderSize = 0;
			this.buttonSettings.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSettings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSettings.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonSettings.Image = global::eQSLMaster.Properties.Resources.settings;
			this.buttonSettings.Location = new System.Drawing.Point(488, 4);
			this.buttonSettings.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSettings.Name = "buttonSettings";
			this.buttonSettings.Size = new System.Drawing.Size(46, 46);
			this.buttonSettings.TabIndex = 21;
			this.toolTipToolbar.SetToolTip(this.buttonSettings, "Settings");
			this.buttonSettings.UseVisualStyleBackColor = false;
			this.buttonSettings.Click += new System.EventHandler(this.OnSettings);
			// 
			// buttonSaveADIF
			// 
			this.buttonSaveADIF.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSaveADIF.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSaveADIF.FlatAppearance.BorderSize = 0;
			this.buttonSaveADIF.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSaveADIF.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonSaveADIF.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSaveADIF.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonSaveADIF.Image = global::eQSLMaster.Properties.Resources.saveadif;
			this.buttonSaveADIF.Location = new System.Drawing.Point(390, 4);
			this.buttonSaveADIF.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSaveADIF.Name = "buttonSaveADIF";
			this.buttonSaveADIF.Size = new System.Drawing.Size(46, 46);
			this.buttonSaveADIF.TabIndex = 20;
			this.toolTipToolbar.SetToolTip(this.buttonSaveADIF, "Save eQSLs as ADIF log");
			this.buttonSaveADIF.UseVisualStyleBackColor = false;
			this.buttonSaveADIF.Click += new System.EventHandler(this.OnSaveAllAsADIF);
			// 
			// buttonSaveQSL
			// 
			this.buttonSaveQSL.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSaveQSL.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSaveQSL.FlatAppearance.BorderSize = 0;
			this.buttonSaveQSL.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSaveQSL.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonSaveQSL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSaveQSL.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonSaveQSL.Image = global::eQSLMaster.Properties.Resources.saveqsl;
			this.buttonSaveQSL.Location = new System.Drawing.Point(439, 4);
			this.buttonSaveQSL.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSaveQSL.Name = "buttonSaveQSL";
			this.buttonSaveQSL.Size = new System.Drawing.Size(46, 46);
			this.buttonSaveQSL.TabIndex = 19;
			this.toolTipToolbar.SetToolTip(this.buttonSaveQSL, "Save eQSLs as Images");
			this.buttonSaveQSL.UseVisualStyleBackColor = false;
			this.buttonSaveQSL.Click += new System.EventHandler(this.OnSaveAllAsImages);
			// 
			// buttonLogin
			// 
			this.buttonLogin.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonLogin.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonLogin.FlatAppearance.BorderSize = 0;
			this.buttonLogin.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonLogin.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonLogin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLogin.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonLogin.Image = global::eQSLMaster.Properties.Resources.login;
			this.buttonLogin.Location = new System.Drawing.Point(12, 4);
			this.buttonLogin.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonLogin.Name = "buttonLogin";
			this.buttonLogin.Size = new System.Drawing.Size(46, 46);
			this.buttonLogin.TabIndex = 18;
			this.toolTipToolbar.SetToolTip(this.buttonLogin, "Login");
			this.buttonLogin.UseVisualStyleBackColor = false;
			this.buttonLogin.Click += new System.EventHandler(this.OnLogin);
			// 
			// buttonQSLUpdate
			// 
			this.buttonQSLUpdate.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonQSLUpdate.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonQSLUpdate.FlatAppearance.BorderSize = 0;
			this.buttonQSLUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonQSLUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonQSLUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonQSLUpdate.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonQSLUpdate.Image = global::eQSLMaster.Properties.Resources.qslupdate;
			this.buttonQSLUpdate.Location = new System.Drawing.Point(159, 4);
			this.buttonQSLUpdate.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonQSLUpdate.Name = "buttonQSLUpdate";
			this.buttonQSLUpdate.Size = new System.Drawing.Size(46, 46);
			this.buttonQSLUpdate.TabIndex = 17;
			this.toolTipToolbar.SetToolTip(this.buttonQSLUpdate, "Reload QSLs");
			this.buttonQSLUpdate.UseVisualStyleBackColor = false;
			this.buttonQSLUpdate.Click += new System.EventHandler(this.OnUpdateQSL);
			// 
			// buttonListUpdate
			// 
			this.buttonListUpdate.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonListUpdate.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonListUpdate.FlatAppearance.BorderSize = 0;
			this.buttonListUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonListUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonListUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonListUpdate.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonListUpdate.Image = global::eQSLMaster.Properties.Resources.listupdate;
			this.buttonListUpdate.Location = new System.Drawing.Point(110, 4);
			this.buttonListUpdate.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonListUpdate.Name = "buttonListUpdate";
			this.buttonListUpdate.Size = new System.Drawing.Size(46, 46);
			this.buttonListUpdate.TabIndex = 16;
			this.toolTipToolbar.SetToolTip(this.buttonListUpdate, "Update List");
			this.buttonListUpdate.UseVisualStyleBackColor = false;
			this.buttonListUpdate.Click += new System.EventHandler(this.OnUpdateList);
			// 
			// buttonOnline
			// 
			this.buttonOnline.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonOnline.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonOnline.FlatAppearance.BorderSize = 0;
			this.buttonOnline.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonOnline.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonOnline.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOnline.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonOnline.Image = global::eQSLMaster.Properties.Resources.online;
			this.buttonOnline.Location = new System.Drawing.Point(61, 4);
			this.buttonOnline.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonOnline.Name = "buttonOnline";
			this.buttonOnline.Size = new System.Drawing.Size(46, 46);
			this.buttonOnline.TabIndex = 12;
			this.toolTipToolbar.SetToolTip(this.buttonOnline, "Toggle Online/Offline modes");
			this.buttonOnline.UseVisualStyleBackColor = false;
			this.buttonOnline.Click += new System.EventHandler(this.OnOnline);
			// 
			// buttonSearchOptions
			// 
			this.buttonSearchOptions.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSearchOptions.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.buttonSearchOptions.FlatAppearance.BorderSize = 0;
			this.buttonSearchOptions.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSearchOptions.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightCyan;
			this.buttonSearchOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSearchOptions.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonSearchOptions.Image = global::eQSLMaster.Properties.Resources.down;
			this.buttonSearchOptions.Location = new System.Drawing.Point(369, 4);
			this.buttonSearchOptions.MouseDownColor = System.Drawing.Color.LightSkyBlue;
			this.buttonSearchOptions.Name = "buttonSearchOptions";
			this.buttonSearchOptions.Size = new System.Drawing.Size(18, 46);
			this.buttonSearchOptions.TabIndex = 31;
			this.toolTipToolbar.SetToolTip(this.buttonSearchOptions, "Search Offline Options");
			this.buttonSearchOptions.UseVisualStyleBackColor = false;
			this.buttonSearchOptions.Click += new System.EventHandler(this.OnSearchOptions);
			// 
			// labelOfflineMode
			// 
			this.labelOfflineMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelOfflineMode.BackColor = System.Drawing.Color.LightCyan;
			this.labelOfflineMode.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelOfflineMode.Location = new System.Drawing.Point(2, 2);
			this.labelOfflineMode.Name = "labelOfflineMode";
			this.labelOfflineMode.Size = new System.Drawing.Size(252, 26);
			this.labelOfflineMode.TabIndex = 15;
			this.labelOfflineMode.Text = "OFFLINE MODE";
			this.labelOfflineMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelOfflineMode.Visible = false;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStatusReady,
			this.toolStatusCount,
			this.toolStripDropDownFlagged,
			this.toolStatusProgressBar});
			this.statusStrip.Location = new System.Drawing.Point(0, 689);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(984, 22);
			this.statusStrip.TabIndex = 27;
			// 
			// toolStatusReady
			// 
			this.toolStatusReady.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStatusReady.Margin = new System.Windows.Forms.Padding(3);
			this.toolStatusReady.Name = "toolStatusReady";
			this.toolStatusReady.Size = new System.Drawing.Size(39, 16);
			this.toolStatusReady.Text = "Ready";
			this.toolStatusReady.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStatusCount
			// 
			this.toolStatusCount.AutoSize = false;
			this.toolStatusCount.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStatusCount.Name = "toolStatusCount";
			this.toolStatusCount.Size = new System.Drawing.Size(783, 17);
			this.toolStatusCount.Spring = true;
			this.toolStatusCount.Text = "0/0";
			this.toolStatusCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripDropDownFlagged
			// 
			this.toolStripDropDownFlagged.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownFlagged.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.showAllToolStripMenuItem,
			this.showOnlyToolStripMenuItem});
			this.toolStripDropDownFlagged.Image = global::eQSLMaster.Properties.Resources.flag;
			this.toolStripDropDownFlagged.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownFlagged.Margin = new System.Windows.Forms.Padding(5, 2, 5, 0);
			this.toolStripDropDownFlagged.Name = "toolStripDropDownFlagged";
			this.toolStripDropDownFlagged.Size = new System.Drawing.Size(29, 20);
			this.toolStripDropDownFlagged.Text = "toolStripDropDownButton1";
			// 
			// showAllToolStripMenuItem
			// 
			this.showAllToolStripMenuItem.Checked = true;
			this.showAllToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showAllToolStripMenuItem.Name = "showAllToolStripMenuItem";
			this.showAllToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
			this.showAllToolStripMenuItem.Text = "Show All";
			this.showAllToolStripMenuItem.Click += new System.EventHandler(this.OnShowAll);
			// 
			// showOnlyToolStripMenuItem
			// 
			this.showOnlyToolStripMenuItem.Name = "showOnlyToolStripMenuItem";
			this.showOnlyToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
			this.showOnlyToolStripMenuItem.Text = "Show Not Confirmed only";
			this.showOnlyToolStripMenuItem.Click += new System.EventHandler(this.OnShowNotConfirmed);
			// 
			// toolStatusProgressBar
			// 
			this.toolStatusProgressBar.Name = "toolStatusProgressBar";
			this.toolStatusProgressBar.Size = new System.Drawing.Size(100, 16);
			this.toolStatusProgressBar.Step = 1;
			// 
			// pictureBoxProgress
			// 
			this.pictureBoxProgress.BackColor = System.Drawing.Color.White;
			this.pictureBoxProgress.Image = global::eQSLMaster.Properties.Resources.loading150;
			this.pictureBoxProgress.Location = new System.Drawing.Point(59, 250);
			this.pictureBoxProgress.Name = "pictureBoxProgress";
			this.pictureBoxProgress.Size = new System.Drawing.Size(144, 144);
			this.pictureBoxProgress.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxProgress.TabIndex = 7;
			this.pictureBoxProgress.TabStop = false;
			// 
			// splitContainer
			// 
			this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer.Location = new System.Drawing.Point(2, 54);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
			this.splitContainer.Panel1.Controls.Add(this.pictureBoxProgress);
			this.splitContainer.Panel1.Controls.Add(this.listViewNavigator);
			this.splitContainer.Panel1.Controls.Add(this.labelOfflineMode);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.panelQSLs);
			this.splitContainer.Size = new System.Drawing.Size(982, 634);
			this.splitContainer.SplitterDistance = 250;
			this.splitContainer.TabIndex = 28;
			this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.OnSplitterMoved);
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.Controls.Add(this.buttonInbox, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.buttonArchive, 1, 0);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, -3);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(252, 35);
			this.tableLayoutPanel.TabIndex = 16;
			// 
			// buttonInbox
			// 
			this.buttonInbox.Active = true;
			this.buttonInbox.ActiveColor = System.Drawing.Color.LightSkyBlue;
			this.buttonInbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonInbox.AutoSize = true;
			this.buttonInbox.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonInbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonInbox.ForeColor = System.Drawing.Color.Black;
			this.buttonInbox.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonInbox.Location = new System.Drawing.Point(3, 3);
			this.buttonInbox.Name = "buttonInbox";
			this.buttonInbox.Size = new System.Drawing.Size(120, 27);
			this.buttonInbox.TabIndex = 9;
			this.buttonInbox.Text = "Inbox";
			this.buttonInbox.TextColor = System.Drawing.Color.Black;
			this.buttonInbox.UseVisualStyleBackColor = false;
			this.buttonInbox.Click += new System.EventHandler(this.OnInboxClick);
			// 
			// buttonArchive
			// 
			this.buttonArchive.Active = false;
			this.buttonArchive.ActiveColor = System.Drawing.Color.LightSkyBlue;
			this.buttonArchive.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonArchive.AutoSize = true;
			this.buttonArchive.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonArchive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonArchive.ForeColor = System.Drawing.Color.Black;
			this.buttonArchive.HoverColor = System.Drawing.Color.LightCyan;
			this.buttonArchive.Location = new System.Drawing.Point(129, 3);
			this.buttonArchive.Name = "buttonArchive";
			this.buttonArchive.Size = new System.Drawing.Size(120, 27);
			this.buttonArchive.TabIndex = 10;
			this.buttonArchive.Text = "Archive";
			this.buttonArchive.TextColor = System.Drawing.Color.Black;
			this.buttonArchive.UseVisualStyleBackColor = false;
			this.buttonArchive.Click += new System.EventHandler(this.OnArchiveClick);
			// 
			// listViewNavigator
			// 
			this.listViewNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listViewNavigator.HideSelection = false;
			this.listViewNavigator.Location = new System.Drawing.Point(3, 34);
			this.listViewNavigator.MessageTarget = null;
			this.listViewNavigator.Name = "listViewNavigator";
			this.listViewNavigator.Size = new System.Drawing.Size(251, 597);
			this.listViewNavigator.TabIndex = 5;
			this.listViewNavigator.UseCompatibleStateImageBehavior = false;
			// 
			// panelQSLs
			// 
			this.panelQSLs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.panelQSLs.AutoScroll = true;
			this.panelQSLs.BackColor = System.Drawing.Color.Gainsboro;
			this.panelQSLs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelQSLs.Location = new System.Drawing.Point(3, 0);
			this.panelQSLs.Name = "panelQSLs";
			this.panelQSLs.Size = new System.Drawing.Size(722, 631);
			this.panelQSLs.TabIndex = 6;
			// 
			// mTimerContextMenu
			// 
			this.mTimerContextMenu.Tick += new System.EventHandler(this.OnTimerContextMenu);
			// 
			// mTimerNavigateLatest
			// 
			this.mTimerNavigateLatest.Interval = 1000;
			this.mTimerNavigateLatest.Tick += new System.EventHandler(this.OnTimerNavigateLastest);
			// 
			// textBoxSearchTarget
			// 
			this.textBoxSearchTarget.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxSearchTarget.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxSearchTarget.Location = new System.Drawing.Point(213, 13);
			this.textBoxSearchTarget.Name = "textBoxSearchTarget";
			this.textBoxSearchTarget.Size = new System.Drawing.Size(100, 29);
			this.textBoxSearchTarget.TabIndex = 30;
			this.textBoxSearchTarget.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnSearchKeyPress);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(984, 711);
			this.Controls.Add(this.buttonSearchOptions);
			this.Controls.Add(this.textBoxSearchTarget);
			this.Controls.Add(this.buttonLogout);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.buttonSearch);
			this.Controls.Add(this.buttonAbout);
			this.Controls.Add(this.buttonSettings);
			this.Controls.Add(this.buttonSaveADIF);
			this.Controls.Add(this.buttonSaveQSL);
			this.Controls.Add(this.buttonLogin);
			this.Controls.Add(this.buttonQSLUpdate);
			this.Controls.Add(this.buttonListUpdate);
			this.Controls.Add(this.buttonOnline);
			this.Controls.Add(this.textBoxCallsign);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "MainForm";
			this.Text = "eQSLMaster";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.Resize += new System.EventHandler(this.OnResize);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).EndInit();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private eQSLMaster.XListView listViewNavigator;
		private System.Windows.Forms.Timer mTimerReloadQSLs;
		private System.Windows.Forms.PictureBox pictureBoxProgress;
		private eQSLMaster.RoundButton buttonInbox;
		private eQSLMaster.RoundButton buttonArchive;
		private System.Windows.Forms.TextBox textBoxCallsign;
		private System.Windows.Forms.ToolTip toolTipToolbar;
		private System.Windows.Forms.Label labelOfflineMode;
		private eQSLMaster.ToolbarButton buttonOnline;
		private eQSLMaster.ToolbarButton buttonListUpdate;
		private eQSLMaster.ToolbarButton buttonQSLUpdate;
		private eQSLMaster.ToolbarButton buttonLogin;
		private eQSLMaster.ToolbarButton buttonSaveQSL;
		private eQSLMaster.ToolbarButton buttonSaveADIF;
		private eQSLMaster.ToolbarButton buttonSettings;
		private eQSLMaster.ToolbarButton buttonAbout;
		private eQSLMaster.ToolbarButton buttonSearch;
		private eQSLMaster.ToolbarButton buttonSearchOptions;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel toolStatusReady;
		private System.Windows.Forms.ToolStripStatusLabel toolStatusCount;
		private System.Windows.Forms.ToolStripProgressBar toolStatusProgressBar;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Panel panelQSLs;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Timer mTimerContextMenu;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownFlagged;
		private System.Windows.Forms.ToolStripMenuItem showOnlyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showAllToolStripMenuItem;
		private eQSLMaster.ToolbarButton buttonLogout;
		private System.Windows.Forms.Timer mTimerNavigateLatest;
		private System.Windows.Forms.TextBox textBoxSearchTarget;
	}
}
