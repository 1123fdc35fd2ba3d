namespace PlutoManager
{
    partial class FormMain
    {
        /// <summary>
        /// 设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.toolStrip_Main = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_ClientManager = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_EditList = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_PublishList = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_PlayManager = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_UpgradeClient = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_ClientControl = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_SelfTest = new System.Windows.Forms.ToolStripButton();
            this.timer_DetectIP = new System.Windows.Forms.Timer(this.components);
            this.ToolStripMenuItem_OperationsGuide = new System.Windows.Forms.ToolStripMenuItem();
            this.dbfTableLayoutPanel_Main = new Nova.Control.DoubleBufferControl.DoubleBufferTableLayoutPanel();
            this.menuStrip_Main = new System.Windows.Forms.MenuStrip();
            this.ToolStripMenuItem_Operate = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_ClientManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_PlayListEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_PublishPlayList = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_PlayManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Upgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_SyncCorrectTime = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_FontManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_LangManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_ClientControl = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Config = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_ConfigEditMode = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_PlayListSaveFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_AuthorizeConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_ServerConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Lang = new System.Windows.Forms.ToolStripMenuItem();
            this.简体中文ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.英文ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Doctument = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_CheckUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Compatibility = new System.Windows.Forms.ToolStripMenuItem();
            this.doubleBufferPanel1 = new Nova.Control.DoubleBufferControl.DoubleBufferPanel();
            this.ServerInfoError_UC = new PlutoManager.UC_ServerInfoError();
            this.SimpleClientInfo_UC = new PlutoManager.UC_SimpleClientInfo();
            this.ClientListView_UC = new PlutoManager.UC_ClientListView();
            this.toolStrip_Main.SuspendLayout();
            this.dbfTableLayoutPanel_Main.SuspendLayout();
            this.menuStrip_Main.SuspendLayout();
            this.doubleBufferPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip_Main
            // 
            this.toolStrip_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip_Main.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip_Main.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.toolStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_ClientManager,
            this.toolStripSeparator1,
            this.toolStripButton_EditList,
            this.toolStripSeparator2,
            this.toolStripButton_PublishList,
            this.toolStripSeparator3,
            this.toolStripButton_PlayManager,
            this.toolStripSeparator4,
            this.toolStripButton_UpgradeClient,
            this.toolStripSeparator6,
            this.toolStripButton_ClientControl,
            this.toolStripSeparator5,
            this.toolStripButton_SelfTest});
            this.toolStrip_Main.Location = new System.Drawing.Point(0, 25);
            this.toolStrip_Main.Name = "toolStrip_Main";
            this.toolStrip_Main.Size = new System.Drawing.Size(608, 75);
            this.toolStrip_Main.TabIndex = 0;
            this.toolStrip_Main.Text = "toolStrip1";
            // 
            // toolStripButton_ClientManager
            // 
            this.toolStripButton_ClientManager.Image = global::PlutoManager.Properties.Resources.ClientManager;
            this.toolStripButton_ClientManager.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ClientManager.Name = "toolStripButton_ClientManager";
            this.toolStripButton_ClientManager.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_ClientManager.Text = "终端管理";
            this.toolStripButton_ClientManager.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_ClientManager.Visible = false;
            this.toolStripButton_ClientManager.Click += new System.EventHandler(this.toolStripButton_ClientManager_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 75);
            this.toolStripSeparator1.Visible = false;
            // 
            // toolStripButton_EditList
            // 
            this.toolStripButton_EditList.Image = global::PlutoManager.Properties.Resources.EditList;
            this.toolStripButton_EditList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_EditList.Name = "toolStripButton_EditList";
            this.toolStripButton_EditList.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_EditList.Text = "清单编辑";
            this.toolStripButton_EditList.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_EditList.Click += new System.EventHandler(this.toolStripButton_EditList_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 75);
            // 
            // toolStripButton_PublishList
            // 
            this.toolStripButton_PublishList.Image = global::PlutoManager.Properties.Resources.Publish;
            this.toolStripButton_PublishList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_PublishList.Name = "toolStripButton_PublishList";
            this.toolStripButton_PublishList.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_PublishList.Text = "清单发布";
            this.toolStripButton_PublishList.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_PublishList.Click += new System.EventHandler(this.toolStripButton_PublishList_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 75);
            // 
            // toolStripButton_PlayManager
            // 
            this.toolStripButton_PlayManager.Image = global::PlutoManager.Properties.Resources.PlayManager;
            this.toolStripButton_PlayManager.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_PlayManager.Name = "toolStripButton_PlayManager";
            this.toolStripButton_PlayManager.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_PlayManager.Text = "播放管理";
            this.toolStripButton_PlayManager.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_PlayManager.Click += new System.EventHandler(this.toolStripButton_PlayManager_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 75);
            this.toolStripSeparator4.Visible = false;
            // 
            // toolStripButton_UpgradeClient
            // 
            this.toolStripButton_UpgradeClient.Image = global::PlutoManager.Properties.Resources.Upgrade;
            this.toolStripButton_UpgradeClient.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_UpgradeClient.Name = "toolStripButton_UpgradeClient";
            this.toolStripButton_UpgradeClient.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_UpgradeClient.Text = "在线升级";
            this.toolStripButton_UpgradeClient.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_UpgradeClient.Visible = false;
            this.toolStripButton_UpgradeClient.Click += new System.EventHandler(this.toolStripButton_UpgradeClient_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 75);
            // 
            // toolStripButton_ClientControl
            // 
            this.toolStripButton_ClientControl.Image = global::PlutoManager.Properties.Resources.ClientControl;
            this.toolStripButton_ClientControl.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ClientControl.Name = "toolStripButton_ClientControl";
            this.toolStripButton_ClientControl.Size = new System.Drawing.Size(73, 72);
            this.toolStripButton_ClientControl.Text = "终端控制";
            this.toolStripButton_ClientControl.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_ClientControl.Click += new System.EventHandler(this.toolStripButton_ClientControl_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 75);
            this.toolStripSeparator5.Visible = false;
            // 
            // toolStripButton_SelfTest
            // 
            this.toolStripButton_SelfTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_SelfTest.Image")));
            this.toolStripButton_SelfTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_SelfTest.Name = "toolStripButton_SelfTest";
            this.toolStripButton_SelfTest.Size = new System.Drawing.Size(52, 72);
            this.toolStripButton_SelfTest.Text = "Test";
            this.toolStripButton_SelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_SelfTest.Visible = false;
            this.toolStripButton_SelfTest.Click += new System.EventHandler(this.toolStripButton_SelfTest_Click);
            // 
            // timer_DetectIP
            // 
            this.timer_DetectIP.Interval = 10000;
            this.timer_DetectIP.Tick += new System.EventHandler(this.timer_DetectIP_Tick);
            // 
            // ToolStripMenuItem_OperationsGuide
            // 
            this.ToolStripMenuItem_OperationsGuide.Name = "ToolStripMenuItem_OperationsGuide";
            this.ToolStripMenuItem_OperationsGuide.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_OperationsGuide.Text = "操作指南";
            this.ToolStripMenuItem_OperationsGuide.Visible = false;
            // 
            // dbfTableLayoutPanel_Main
            // 
            this.dbfTableLayoutPanel_Main.ColumnCount = 1;
            this.dbfTableLayoutPanel_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.dbfTableLayoutPanel_Main.Controls.Add(this.menuStrip_Main, 0, 0);
            this.dbfTableLayoutPanel_Main.Controls.Add(this.toolStrip_Main, 0, 1);
            this.dbfTableLayoutPanel_Main.Controls.Add(this.doubleBufferPanel1, 0, 3);
            this.dbfTableLayoutPanel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbfTableLayoutPanel_Main.Location = new System.Drawing.Point(0, 0);
            this.dbfTableLayoutPanel_Main.Name = "dbfTableLayoutPanel_Main";
            this.dbfTableLayoutPanel_Main.RowCount = 4;
            this.dbfTableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.dbfTableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 75F));
            this.dbfTableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.dbfTableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.dbfTableLayoutPanel_Main.Size = new System.Drawing.Size(608, 321);
            this.dbfTableLayoutPanel_Main.TabIndex = 3;
            // 
            // menuStrip_Main
            // 
            this.menuStrip_Main.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
            this.menuStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_Operate,
            this.ToolStripMenuItem_Config,
            this.ToolStripMenuItem_Lang,
            this.ToolStripMenuItem_Help});
            this.menuStrip_Main.Location = new System.Drawing.Point(0, 0);
            this.menuStrip_Main.Name = "menuStrip_Main";
            this.menuStrip_Main.Size = new System.Drawing.Size(608, 25);
            this.menuStrip_Main.TabIndex = 2;
            this.menuStrip_Main.Text = "menuStrip1";
            // 
            // ToolStripMenuItem_Operate
            // 
            this.ToolStripMenuItem_Operate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_ClientManagement,
            this.ToolStripMenuItem_PlayListEdit,
            this.ToolStripMenuItem_PublishPlayList,
            this.ToolStripMenuItem_PlayManagement,
            this.ToolStripMenuItem_Upgrade,
            this.ToolStripMenuItem_SyncCorrectTime,
            this.ToolStripMenuItem_FontManagement,
            this.ToolStripMenuItem_LangManagement,
            this.ToolStripMenuItem_ClientControl});
            this.ToolStripMenuItem_Operate.Name = "ToolStripMenuItem_Operate";
            this.ToolStripMenuItem_Operate.Size = new System.Drawing.Size(51, 21);
            this.ToolStripMenuItem_Operate.Text = "操作";
            // 
            // ToolStripMenuItem_ClientManagement
            // 
            this.ToolStripMenuItem_ClientManagement.Name = "ToolStripMenuItem_ClientManagement";
            this.ToolStripMenuItem_ClientManagement.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_ClientManagement.Text = "终端管理";
            this.ToolStripMenuItem_ClientManagement.Click += new System.EventHandler(this.ToolStripMenuItem_ClientManagement_Click);
            // 
            // ToolStripMenuItem_PlayListEdit
            // 
            this.ToolStripMenuItem_PlayListEdit.Name = "ToolStripMenuItem_PlayListEdit";
            this.ToolStripMenuItem_PlayListEdit.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_PlayListEdit.Text = "清单编辑";
            this.ToolStripMenuItem_PlayListEdit.Click += new System.EventHandler(this.ToolStripMenuItem_PlayListEdit_Click);
            // 
            // ToolStripMenuItem_PublishPlayList
            // 
            this.ToolStripMenuItem_PublishPlayList.Name = "ToolStripMenuItem_PublishPlayList";
            this.ToolStripMenuItem_PublishPlayList.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_PublishPlayList.Text = "清单发布";
            this.ToolStripMenuItem_PublishPlayList.Click += new System.EventHandler(this.ToolStripMenuItem_PublishPlayList_Click);
            // 
            // ToolStripMenuItem_PlayManagement
            // 
            this.ToolStripMenuItem_PlayManagement.Name = "ToolStripMenuItem_PlayManagement";
            this.ToolStripMenuItem_PlayManagement.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_PlayManagement.Text = "播放管理";
            this.ToolStripMenuItem_PlayManagement.Click += new System.EventHandler(this.ToolStripMenuItem_PlayManagement_Click);
            // 
            // ToolStripMenuItem_Upgrade
            // 
            this.ToolStripMenuItem_Upgrade.Name = "ToolStripMenuItem_Upgrade";
            this.ToolStripMenuItem_Upgrade.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_Upgrade.Text = "在线升级";
            this.ToolStripMenuItem_Upgrade.Click += new System.EventHandler(this.ToolStripMenuItem_Upgrade_Click);
            // 
            // ToolStripMenuItem_SyncCorrectTime
            // 
            this.ToolStripMenuItem_SyncCorrectTime.Name = "ToolStripMenuItem_SyncCorrectTime";
            this.ToolStripMenuItem_SyncCorrectTime.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_SyncCorrectTime.Text = "同步对时";
            this.ToolStripMenuItem_SyncCorrectTime.Click += new System.EventHandler(this.ToolStripMenuItem_SyncCorrectTime_Click);
            // 
            // ToolStripMenuItem_FontManagement
            // 
            this.ToolStripMenuItem_FontManagement.Name = "ToolStripMenuItem_FontManagement";
            this.ToolStripMenuItem_FontManagement.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_FontManagement.Text = "字体管理";
            this.ToolStripMenuItem_FontManagement.Click += new System.EventHandler(this.ToolStripMenuItem_FontManagement_Click);
            // 
            // ToolStripMenuItem_LangManagement
            // 
            this.ToolStripMenuItem_LangManagement.Name = "ToolStripMenuItem_LangManagement";
            this.ToolStripMenuItem_LangManagement.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_LangManagement.Text = "语言管理";
            this.ToolStripMenuItem_LangManagement.Click += new System.EventHandler(this.ToolStripMenuItem_LangManagement_Click);
            // 
            // ToolStripMenuItem_ClientControl
            // 
            this.ToolStripMenuItem_ClientControl.Name = "ToolStripMenuItem_ClientControl";
            this.ToolStripMenuItem_ClientControl.Size = new System.Drawing.Size(138, 24);
            this.ToolStripMenuItem_ClientControl.Text = "终端控制";
            this.ToolStripMenuItem_ClientControl.Click += new System.EventHandler(this.ToolStripMenuItem_ClientControl_Click);
            // 
            // ToolStripMenuItem_Config
            // 
            this.ToolStripMenuItem_Config.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_ConfigEditMode,
            this.ToolStripMenuItem_PlayListSaveFolder,
            this.ToolStripMenuItem_AuthorizeConfig,
            this.ToolStripMenuItem_ServerConfig});
            this.ToolStripMenuItem_Config.Name = "ToolStripMenuItem_Config";
            this.ToolStripMenuItem_Config.Size = new System.Drawing.Size(51, 21);
            this.ToolStripMenuItem_Config.Text = "配置";
            // 
            // ToolStripMenuItem_ConfigEditMode
            // 
            this.ToolStripMenuItem_ConfigEditMode.Name = "ToolStripMenuItem_ConfigEditMode";
            this.ToolStripMenuItem_ConfigEditMode.Size = new System.Drawing.Size(211, 24);
            this.ToolStripMenuItem_ConfigEditMode.Text = "Config edit mode";
            this.ToolStripMenuItem_ConfigEditMode.Click += new System.EventHandler(this.ToolStripMenuItem_ConfigEditMode_Click);
            // 
            // ToolStripMenuItem_PlayListSaveFolder
            // 
            this.ToolStripMenuItem_PlayListSaveFolder.Name = "ToolStripMenuItem_PlayListSaveFolder";
            this.ToolStripMenuItem_PlayListSaveFolder.Size = new System.Drawing.Size(211, 24);
            this.ToolStripMenuItem_PlayListSaveFolder.Text = "清单存储位置";
            this.ToolStripMenuItem_PlayListSaveFolder.Click += new System.EventHandler(this.ToolStripMenuItem_PlayListSaveFolder_Click);
            // 
            // ToolStripMenuItem_AuthorizeConfig
            // 
            this.ToolStripMenuItem_AuthorizeConfig.Name = "ToolStripMenuItem_AuthorizeConfig";
            this.ToolStripMenuItem_AuthorizeConfig.Size = new System.Drawing.Size(211, 24);
            this.ToolStripMenuItem_AuthorizeConfig.Text = "授权配置";
            this.ToolStripMenuItem_AuthorizeConfig.Click += new System.EventHandler(this.ToolStripMenuItem_AuthorizeConfig_Click);
            // 
            // ToolStripMenuItem_ServerConfig
            // 
            this.ToolStripMenuItem_ServerConfig.Name = "ToolStripMenuItem_ServerConfig";
            this.ToolStripMenuItem_ServerConfig.Size = new System.Drawing.Size(211, 24);
            this.ToolStripMenuItem_ServerConfig.Text = "连接IP和端口的配置";
            this.ToolStripMenuItem_ServerConfig.Click += new System.EventHandler(this.ToolStripMenuItem_ServerConfig_Click);
            // 
            // ToolStripMenuItem_Lang
            // 
            this.ToolStripMenuItem_Lang.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.简体中文ToolStripMenuItem,
            this.英文ToolStripMenuItem});
            this.ToolStripMenuItem_Lang.Name = "ToolStripMenuItem_Lang";
            this.ToolStripMenuItem_Lang.Size = new System.Drawing.Size(51, 21);
            this.ToolStripMenuItem_Lang.Text = "语言";
            // 
            // 简体中文ToolStripMenuItem
            // 
            this.简体中文ToolStripMenuItem.Name = "简体中文ToolStripMenuItem";
            this.简体中文ToolStripMenuItem.Size = new System.Drawing.Size(138, 24);
            this.简体中文ToolStripMenuItem.Text = "简体中文";
            // 
            // 英文ToolStripMenuItem
            // 
            this.英文ToolStripMenuItem.Name = "英文ToolStripMenuItem";
            this.英文ToolStripMenuItem.Size = new System.Drawing.Size(138, 24);
            this.英文ToolStripMenuItem.Text = "英文";
            // 
            // ToolStripMenuItem_Help
            // 
            this.ToolStripMenuItem_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_Doctument,
            this.ToolStripMenuItem_CheckUpdate,
            this.ToolStripMenuItem_About,
            this.ToolStripMenuItem_Compatibility});
            this.ToolStripMenuItem_Help.Name = "ToolStripMenuItem_Help";
            this.ToolStripMenuItem_Help.Size = new System.Drawing.Size(51, 21);
            this.ToolStripMenuItem_Help.Text = "帮助";
            // 
            // ToolStripMenuItem_Doctument
            // 
            this.ToolStripMenuItem_Doctument.Name = "ToolStripMenuItem_Doctument";
            this.ToolStripMenuItem_Doctument.Size = new System.Drawing.Size(150, 24);
            this.ToolStripMenuItem_Doctument.Text = "说明文档";
            // 
            // ToolStripMenuItem_CheckUpdate
            // 
            this.ToolStripMenuItem_CheckUpdate.Name = "ToolStripMenuItem_CheckUpdate";
            this.ToolStripMenuItem_CheckUpdate.Size = new System.Drawing.Size(150, 24);
            this.ToolStripMenuItem_CheckUpdate.Text = "检测更新...";
            this.ToolStripMenuItem_CheckUpdate.Click += new System.EventHandler(this.ToolStripMenuItem_CheckUpdate_Click);
            // 
            // ToolStripMenuItem_About
            // 
            this.ToolStripMenuItem_About.Name = "ToolStripMenuItem_About";
            this.ToolStripMenuItem_About.Size = new System.Drawing.Size(150, 24);
            this.ToolStripMenuItem_About.Text = "关于";
            this.ToolStripMenuItem_About.Click += new System.EventHandler(this.ToolStripMenuItem_About_Click_1);
            // 
            // ToolStripMenuItem_Compatibility
            // 
            this.ToolStripMenuItem_Compatibility.Name = "ToolStripMenuItem_Compatibility";
            this.ToolStripMenuItem_Compatibility.Size = new System.Drawing.Size(150, 24);
            this.ToolStripMenuItem_Compatibility.Text = "兼容性";
            this.ToolStripMenuItem_Compatibility.Click += new System.EventHandler(this.ToolStripMenuItem_Compatibility_Click);
            // 
            // doubleBufferPanel1
            // 
            this.doubleBufferPanel1.Controls.Add(this.ServerInfoError_UC);
            this.doubleBufferPanel1.Controls.Add(this.SimpleClientInfo_UC);
            this.doubleBufferPanel1.Controls.Add(this.ClientListView_UC);
            this.doubleBufferPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.doubleBufferPanel1.Location = new System.Drawing.Point(3, 108);
            this.doubleBufferPanel1.Name = "doubleBufferPanel1";
            this.doubleBufferPanel1.Size = new System.Drawing.Size(602, 210);
            this.doubleBufferPanel1.TabIndex = 1;
            // 
            // ServerInfoError_UC
            // 
            this.ServerInfoError_UC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ServerInfoError_UC.Location = new System.Drawing.Point(0, 0);
            this.ServerInfoError_UC.Margin = new System.Windows.Forms.Padding(4);
            this.ServerInfoError_UC.Name = "ServerInfoError_UC";
            this.ServerInfoError_UC.Size = new System.Drawing.Size(602, 210);
            this.ServerInfoError_UC.TabIndex = 4;
            this.ServerInfoError_UC.ClickConfigServerEvent += new System.EventHandler(this.ServerInfoError_UC_ClickConfigServerEvent);
            // 
            // SimpleClientInfo_UC
            // 
            this.SimpleClientInfo_UC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SimpleClientInfo_UC.Location = new System.Drawing.Point(0, 0);
            this.SimpleClientInfo_UC.Margin = new System.Windows.Forms.Padding(4);
            this.SimpleClientInfo_UC.Name = "SimpleClientInfo_UC";
            this.SimpleClientInfo_UC.Size = new System.Drawing.Size(602, 210);
            this.SimpleClientInfo_UC.TabIndex = 3;
            this.SimpleClientInfo_UC.ViewClientDetailEvent += new System.EventHandler(this.SimpleClientInfo_UC_ViewClientDetailEvent);
            this.SimpleClientInfo_UC.ClickToAddClientEvent += new System.EventHandler(this.SimpleClientInfo_UC_ClickToAddClientEvent);
            this.SimpleClientInfo_UC.ConfigServerEvent += new System.EventHandler(this.SimpleClientInfo_UC_ConfigServerEvent);
            // 
            // ClientListView_UC
            // 
            this.ClientListView_UC.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientListView_UC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ClientListView_UC.Location = new System.Drawing.Point(0, 0);
            this.ClientListView_UC.Margin = new System.Windows.Forms.Padding(4);
            this.ClientListView_UC.Name = "ClientListView_UC";
            this.ClientListView_UC.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ClientListView_UC.Size = new System.Drawing.Size(602, 210);
            this.ClientListView_UC.TabIndex = 1;
            this.ClientListView_UC.RestartSelectedClientEvent += new Nova.Pluto.PlutoManager.UI.OperateSelectedClientEventHandler(this.ClientListView_UC_RestartSelectedClientEvent);
            this.ClientListView_UC.RenameClientEvent += new Nova.Pluto.PlutoManager.UI.RenameClientEventHandler(this.ClientListView_UC_RenameClientEvent);
            this.ClientListView_UC.ModifyIPSelectedClientEvent += new Nova.Pluto.PlutoManager.UI.OperateSelectedClientEventHandler(this.ClientListView_UC_ModifyIPSelectedClientEvent);
            this.ClientListView_UC.ConfigServerEvent += new System.EventHandler(this.ClientListView_UC_ConfigServerEvent);
            this.ClientListView_UC.ClickToAddClientEvent += new System.EventHandler(this.ClientListView_UC_ClickToAddClientEvent);
            this.ClientListView_UC.RefreshSelectedClientEvent += new Nova.Pluto.PlutoManager.UI.OperateSelectedClientEventHandler(this.ClientListView_UC_RefreshSelectedClientEvent);
            this.ClientListView_UC.AllClientSortNotifyEvent += new PlutoManager.AllClientSortNotifyEventHandler(this.ClientListView_UC_AllClientSortNotifyEvent);
            this.ClientListView_UC.ExitViewDetailEvent += new System.EventHandler(this.ClientListView_UC_ExitViewDetailEvent);
            this.ClientListView_UC.ModifyClientGroupEvent += new System.EventHandler(this.ClientListView_UC_ModifyClientGroupEvent);
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(608, 321);
            this.Controls.Add(this.dbfTableLayoutPanel_Main);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PlutoManager";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormMain_KeyPress);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.toolStrip_Main.ResumeLayout(false);
            this.toolStrip_Main.PerformLayout();
            this.dbfTableLayoutPanel_Main.ResumeLayout(false);
            this.dbfTableLayoutPanel_Main.PerformLayout();
            this.menuStrip_Main.ResumeLayout(false);
            this.menuStrip_Main.PerformLayout();
            this.doubleBufferPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
