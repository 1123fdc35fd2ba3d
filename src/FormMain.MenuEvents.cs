/*
 * Runs the main window's startup, shutdown and menu handling, along with converting old playlist
 * files and reading the product and compatibility settings files. FormMain_Load reads the product
 * XML and corrects the playlist folder, then loads the client config and stops a second instance.
 * It then shows an optional splash, wires the system, play and remote managers to this form's
 * handlers, sets static limits on editor controls, and ends by calling InitAllInfo. Most module
 * buttons and menu items share _stripBtLockState through Interlocked.Exchange, so only one module
 * switch runs at a time; each calls an Init method, asks HideOtherModules whether to show, then
 * centers the child form. Closing asks for confirmation once loading is done, lets CloseAllModules
 * refuse, and hands off to a background CloseProgram while _srcIsDisposeFinished is false. A timer
 * compares the local IP list with the connected server's list and reconfigures the server when
 * they differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Nova.Resource.Language;
using Nova.Diagnostics;
using Nova.Windows.Forms;
using Nova.Xml.Serialization;

using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;

using Nova.Pluto.Files;
using Nova.Updater;
using Nova.Control;
using Nova.Weather;
using Nova.Studio.UI;
using Nova.Sign.UI;

using Nova.Pluto.SDK;

namespace PlutoManager
{
    public partial class FormMain : Nova.Pluto.PlutoManager.Control.ModifyFontOffice2007Form
    {
        #region   成员变量

        #region   转换旧文件

        /// <summary>
        /// 将先前版本的Playlist数据类型修改编码，以适应能够支持更多的数据类型
        /// </summary>
        /// <param name="dirOfPlayFilefolder">播放文件目录</param>
        private void ConvertOldPlayFileToNew(string dirOfPlayFilefolder, ConvertOldFileReason reason)
        {
            // The base tip text is kept so each loop step can append its own counter to it.
            string tipText = UpdateLanguageInfo.GetLangControlText(LangHashTable
                                                                   , "IsInitConvertOldFileToNew"
                                                                   , "正在将旧版本的文件转换为新版本,请等待...");
            // The progress notice is shown before the folder is scanned, so it is already visible
            // while the list of playlist paths is built.
            NoticePercentProcess.ProcessFormEnable(this, true, tipText);

            string playFolder = PlayFilePathInfo.GetPlayListSaveFolder(dirOfPlayFilefolder);
            List<string> playPathList = PlayFilePathInfo.GetPlayListPathList(playFolder);
            // A missing or empty list still runs CompleteConvertPlayFiles, so the InitAllInfo
            // follow-up (time correction and server setup) is not skipped when there is nothing to
            // convert.
            if ((playPathList == null) || (playPathList.Count <= 0))
            {
                NoticePercentProcess.ProcessFormEnable(this, false, "");
                CompleteConvertPlayFiles(reason);
                return;
            }
            // One error string is shared by reference across every conversion and is not checked
            // here, so a failing file does not stop the remaining ones.
            string errorMsg = "";
            for (int index = 0; index < playPathList.Count; index++)
            {
                // With three files, the second pass shows the tip text followed by "( 2/3 )"; the
                // index is shifted by one so the counter starts at 1.
                string text = tipText + "( " + (index + 1).ToString() + "/" + playPathList.Count.ToString() + " )";
                NoticePercentProcess.ProcessFormEnable(this, true, text);
                // Each playlist path is converted together with the folder it was listed from.
                PlayFileOperate.ConvertOldFileToNewFile(playPathList[index], playFolder, ref errorMsg);
            }
            // The notice is hidden before the completion step, because that step can go on to
            // reconfigure the server connection.
            NoticePercentProcess.ProcessFormEnable(this, false, "");
            CompleteConvertPlayFiles(reason);
        }

        /// <summary>
        /// 处理完播放文件后的操作
        /// </summary>
        /// <param name="reason"></param>
        private void CompleteConvertPlayFiles(ConvertOldFileReason reason)
        {
            // The conversion can be reached from a worker thread, so the completion step re-enters
            // itself on the UI thread. Invoke blocks the calling thread until that UI-thread call
            // has finished.
            if (this.InvokeRequired)
            {
                CompleteConvertPlayFilesDele dele = new CompleteConvertPlayFilesDele(CompleteConvertPlayFiles);
                this.Invoke(dele, reason);
                return;
            }
            // Only the InitAllInfo reason has a follow-up step; every other reason returns without
            // doing anything.
            switch(reason)
            {
                case ConvertOldFileReason.InitAllInfo:
                    // Cycle time correction is started first; the server is then reconfigured with
                    // the local IP list as it is read at this moment.
                    InitCycleCorrectTime();
                    List<ServerParameter> ipParaList = IPHelper.GetIPParameterList();

                    ReConfigServerInfo(ipParaList);
                    break;
                default:
                    return;
            }
        }

        #endregion

        #region   信息转换

        /// <summary>
        /// 加载该程序的信息文件
        /// </summary>
        private void LoadProductInfo()
        {
            try
            {
                if (File.Exists(PRODUCT_INFOFILE))
                {
                    DataSet xmlData = new DataSet();
                    xmlData.ReadXml(PRODUCT_INFOFILE);
                    this._windowsName = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[0];
                    FormTitle = this._windowsName;

                    // A product version string that Version cannot parse throws into the outer
                    // catch, which skips the remaining fields and the icon.
                    string version = Application.ProductVersion;
                    //右边是版本
                    Version verNumber = new Version(version);
                    this._productCompany = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[1];
                    this._productCopyRight = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[2];
                    this._companyURLAddress = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[3];
                    this._playListSaveFolder = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[4];

                    try
                    {
                        // Column 5 is optional. A missing column, or text that bool.Parse rejects,
                        // turns updating on, which makes the check-update menu item visible.
                        this._isUpdateSoftware = bool.Parse(xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[5].ToString());
                    }
                    catch (Exception)
                    {
                        this._isUpdateSoftware = true;
                    }
                    
                    try
                    {
                        // Column 6 is optional. When it cannot be read, the name shown in the
                        // About dialog falls back to the window name.
                        this._softwareName = (string)xmlData.Tables["CopyRightInfo"].Rows[0].ItemArray[6];
                    }
                    catch (Exception)
                    {
                        this._softwareName = this._windowsName;
                    }
                }

                // The icon is loaded even when there is no product file. Any exception in this
                // method is swallowed, so the form keeps whatever values it had before.
                string iconPath = Application.StartupPath + "\\Resource\\logo.ico";
                if (File.Exists(iconPath))
                {
                    this.Icon = new Icon(iconPath);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 加载兼容性信息
        /// </summary>
        private void LoadCompatibilityInfo(out bool isNotice)
        {
            // isNotice ends up false only when the file exists and its first line parses as
            // "False". A missing file, an empty file, unparsable text or any I/O error all mean
            // the notice is shown.
            try
            {
                if (File.Exists(COMPATIBLENOTICE_INFOFILE))
                {
                    string boolStr;
                    // The second argument detects the encoding from a byte order mark, which
                    // matches the UTF-8 file that SaveCompatibilityInfo writes.
                    StreamReader reader = new StreamReader(COMPATIBLENOTICE_INFOFILE, true);

                    // Only the first line is read; any further lines in the file are ignored.
                    boolStr = reader.ReadLine();
                    if (boolStr != null)
                    {
                        if (!bool.TryParse(boolStr, out isNotice))
                        {
                            isNotice = true;
                        }
                    }
                    else
                    {
                        isNotice = true;
                    }
                    reader.Close();
                }
                else
                {
                    isNotice = true;
                }
            }
            catch (Exception)
            {
                isNotice = true;
            }
        }

        /// <summary>
        /// 保存兼容性信息
        /// </summary>
        private void SaveCompatibilityInfo(bool isNotice)
        {
            try
            {
                // Passing false overwrites the file, so it holds only the latest value as "True"
                // or "False", which is the form that bool.TryParse in LoadCompatibilityInfo reads
                // back.
                StreamWriter writer = new StreamWriter(COMPATIBLENOTICE_INFOFILE, false, Encoding.UTF8);
                writer.Flush();
                writer.WriteLine(isNotice.ToString());
                writer.Flush();
                writer.Close();
            }
            catch (Exception)
            {
                isNotice = true;
            }
        }

        #endregion

        #endregion

        #region   全局函数

        /// <summary>
        /// 输出Debug信息
        /// </summary>
        /// <param name="info"></param>
        private void OutputDebugInfo(string info)
        {
        }

        #endregion

        #region   事件处理函数

        #region   窗口事件

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_Load(object sender, EventArgs e)
        {         
            // The firewall setting is applied before any file or network setup runs.
            this.SetNetFirewall();
            // This call has to come before the folder check below, because it is what sets
            // _playListSaveFolder.
            this.LoadProductInfo();

            // GetFileName returns an empty string for a path that ends in a backslash, so the
            // parent name is used instead; "C:\Docs\Lists\" gives "Lists".
            string playSaveFolderName = Path.GetFileName(ConstInfo.MYDOCUMENT_PATH);
            if (ConstInfo.MYDOCUMENT_PATH.EndsWith("\\"))
            {
                playSaveFolderName = Path.GetFileName(Path.GetDirectoryName(ConstInfo.MYDOCUMENT_PATH));
            }
            // When the configured folder name differs, the documents path is rebuilt under the
            // system documents path with a trailing backslash. That trailing backslash is the case
            // handled just above.
            if (!playSaveFolderName.Equals(this._playListSaveFolder))
            {
                ConstInfo.MYDOCUMENT_PATH = ConstInfo.SYSTEMDOCUMENT_PATH + "\\"
                                            + this._playListSaveFolder + "\\";
            }

            //加载客户端配置信息
            StaticFunction.LoadSystemConfigFile(this._configFilePath, out this._curConfigInfo, out this._clientStatusDic);
            // The language folder is set from the config before any localized text is read, since
            // LanFileName decides which resource file every later lookup uses.
            if (this._curConfigInfo != null)
            {
                LanguageFile.LanguageTypeFolder = this._curConfigInfo.LangTypeKey;   //初始化程序语言类型
                LanFileName = LanguageFile.PlutoManagerLangFile;
            }
            
            // LoadSystemConfigFile hands back a new config when the file is missing or cannot be
            // read, so _curConfigInfo is never null here.
            if (!this._curConfigInfo.CurPlayEditModeInfo.EditModeIsConfig)
            {
                // When no edit mode has been configured, the default mode is applied again on each
                // start.
                this._curConfigInfo.CurPlayEditModeInfo.CurPlayEditMode = s_DefaultPlayEditMode;
            }
            // Missing sub-settings are replaced with new default objects before they are handed to
            // the client manager and publish forms, so those forms never receive null.
            if (this._curConfigInfo.CurSearchClientsInfo == null)
            {
                this._curConfigInfo.CurSearchClientsInfo = new SearchClientsInfo();
            }
            if (this._curConfigInfo.CurMediaConvertPara == null)
            {
                this._curConfigInfo.CurMediaConvertPara = new MediaConvertParameter();
            }
            Frm_ClientManager.CurSearchClientsInfo = this._curConfigInfo.CurSearchClientsInfo;
            Frm_PlayListPublish.CurMediaConvertPara = this._curConfigInfo.CurMediaConvertPara;

            //-------------------程序只允许启动一次
            if (this.GetCurrentProcessCount() > 1)
            {
                // This branch returns before the normal language setup runs, so the resource table
                // is read here so that the message can be localized.
                MultiLanguageUtils.ReadLanguageResource(LanFileName, "PlutoManager_Info", ref LangHashTable);
                CustomMessageBox.LangFileName = LanFileName;

                string strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable, "PlutoManagerIsStarted", "PlutoManager已经启动!");
                CustomMessageBox.ShowTopMostCustomMessageBox(this, strMsg, "", MessageBoxButtons.OK, MessageBoxIconType.Information);
                // The form is closed while _frmIsLoaded is still false, so FormMain_FormClosing
                // does not ask for confirmation.
                this.Close();
                return;
            }
            //--------------------程序只允许启动一次
            FrmInitial frm = null;
            // The splash is shown only when this image exists; otherwise frm stays null, and the
            // later splash steps check for that.
            string initialPicPath = Application.StartupPath + "\\Resource\\main.jpg";
            if (File.Exists(initialPicPath))
            {
                Image curInitailPic;
                // The image is read from a stream so the file is not locked. It is copied into a new
                // bitmap while the stream is open, since an image read from a stream needs it for
                // its whole life; the copy is cloned for the splash and then disposed.
                using (FileStream fsIn = new FileStream(initialPicPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image srcPic = Image.FromStream(fsIn))
                {
                    curInitailPic = new Bitmap(srcPic);
                }
                // The language table may already have been read by the single-instance branch; it
                // is only read here when it is still null.
                if (LangHashTable == null)
                {
                    MultiLanguageUtils.ReadLanguageResource(LanFileName, "PlutoManager_Info", ref LangHashTable);
                }
                string infotext = UpdateLanguageInfo.GetLangControlText(LangHashTable
                                                                      , "IsInitInfo"
                                                                      , "正在加载信息......");
                frm = new FrmInitial();
                frm.TopMost = true;
                frm.ShowInTaskbar = false;
                frm.StartPosition = FormStartPosition.CenterScreen;
                // The splash gets its own clone, so disposing curInitailPic right after does not
                // remove the picture it shows.
                frm.SetImage((Image)curInitailPic.Clone());
                frm.SetInfo(infotext);
                frm.Show();
                curInitailPic.Dispose();
                // DoEvents lets the splash paint before the long setup below, which runs on the UI
                // thread.
                Application.DoEvents();
            }

            //初始化界面上的语言
            this.AddLanguageItem();
            // Language items are added first and then filled with text, so the update step has
            // entries to work on.
            this.UpdateLanguageItem();

            //初始化主窗口的标题
            this.Text = FormTitle;

            //初始化各个侦听事件
            this._plutoSystemManager = new PlutoSystemManager();
            this._plutoSystemManager.SystemConnectChangedEvent += new SystemConnectChangedEventHandler(this.SystemConnectInfoIsChanged);
            this._plutoSystemManager.GetSystemInfoEvent += new GetSystemInfoEventHandler(this.GetClientInfoComplete);
            this._plutoSystemManager.UDPSearchClientInfoChangedEvent += new UDPSearchClientInfoChangedEventHandler(this.UDPSearchClientInfoChanged);
            this._plutoSystemManager.UDPRestartClientEvent += new UDPOperateResultArgsEventHandler(this.UDPRestartClientEvent);
            this._plutoSystemManager.UDPSetClientIPEvent += new UDPOperateResultArgsEventHandler(this.UDPSetClientIPEvent);
            this._plutoSystemManager.UDPReadClientIPEvent += new UDPReadClientIPEventHandler(this.UDPReadClientIPEvent);
            this._plutoSystemManager.SetSystemNameEvent += new OperateResultEventHandler(this.SetClientNameComplete);
            // The play and remote managers are built around the system manager, so the system
            // manager has to be created and wired before them.
            this._plutoPlayManager = new PlutoPlayManager(this._plutoSystemManager);
            this._remoteManager = new PlutoRemoteControl(this._plutoSystemManager);
            this._remoteManager.RestartPlutoSystemEvent += new OperateResultEventHandler(this.RestartPlutoClientSystemEvent);
            this._remoteManager.SetSystemIPConfingEvent += new OperateResultEventHandler(this.SetSystemIPConfingEvent);
            this._remoteManager.GetSystemIPConfigEvent += new GetSystemIPConfigInfoEventHandler(this.GetSystemIPConfigEvent);

            //初始化异常情况处理
            ExceptionHandle.InitializeNonUIUnhandledExceptionHandler();
            // Exceptions from the UI thread and from other threads are sent to two separate
            // handlers.
            ExceptionHandle.UIExceptionEvent += new ExceptionHandle.ExceptionEventHandler(OnExceptionProcess);
            ExceptionHandle.NonUIExceptionEvent += new ExceptionHandle.ExceptionEventHandler(OnExceptionProcessNonUI);

            #region   初始化第三方库

            RegisteCOMAndDecoder.RegisteDecoderAndCOM();
            CityWeatherCodeLoader.Initialize(Application.StartupPath + "\\weatherData.xml");

            #region   控件MediaPlayer需要设置的参数

            FileMediaCreator.EFFECT_DEFAULT_TIME = 10;  //分屏控件上，插入动态库的默认时间
            UC_PlayProgram.MAX_FONT_SIZE = 128;
            UC_PlayList.MAX_FONT_SIZE = 128;
            this.InitEffectInfo();
            this.InitMerryGoRound();
            this.InitColorButton();
            FileMediaCreator.VideoFileFilter = PlutoPlayCommonInfo.VideoFileFilter;
            UC_PlayProgram.MIN_WINDOW_HEIGHT = PlutoPlayCommonInfo.MediaWindowMinSize.Height;
            UC_PlayProgram.MIN_WINDOW_WIDTH = PlutoPlayCommonInfo.MediaWindowMinSize.Width;
            UC_PlayProgram.MAC_CHAR_COUNT = 700;
            DisplayForm.MIN_WINDOW_HEIGHT = PlutoPlayCommonInfo.MediaWindowMinSize.Height;
            DisplayForm.MIN_WINDOW_WIDTH = PlutoPlayCommonInfo.MediaWindowMinSize.Width;
            DisplayForm.MIN_SCREEN_HEIGHT = PlutoPlayCommonInfo.ScreenMinSize.Height;
            DisplayForm.MIN_SCREEN_WIDTH = PlutoPlayCommonInfo.ScreenMinSize.Width;
            SerializableFont.IsSerializaByChinaCulture = true;

            // The picture size limits for program, playlist, publish and both editors all come
            // from ScreenMaxSize, so changing it moves every one of these limits together.
            UC_PlayProgram.MAX_PICTURE_WIDTH = ScreenMaxSize.Width;
            UC_PlayProgram.MAX_PICTURE_HEIGHT = ScreenMaxSize.Height;

            UC_PlayList.MAX_PICTURE_WIDTH = ScreenMaxSize.Width;
            UC_PlayList.MAX_PICTURE_HEIGHT = ScreenMaxSize.Height;
            UC_PlayList.IsDefaultTransparentBackClr = true;

            Frm_PlayListPublish.MAX_PICTURE_WIDTH = ScreenMaxSize.Width;
            Frm_PlayListPublish.MAX_PICTURE_HEIGHT = ScreenMaxSize.Height;

            Frm_MakePlayList.ScreenMaxSize = ScreenMaxSize;
            Frm_MakeSignPlayList.ScreenMaxSize = ScreenMaxSize;

            //特殊颜色序列化处理
            SerializebleColor.SepecialSerialize = new PlutoSerializeColor();

            NumericUpDownWithoutNull.IsDeleteToNull = true;

            #endregion

            #endregion

            // This second DoEvents runs only when a splash is on screen, letting it repaint after
            // the library setup.
            if (frm != null)
            {
                Application.DoEvents();
            }

            //加载各个国家地区的时区信息
            WorldTimeZoneLoader.LoadSystemTimeAreaInfo();
            WorldTimeZoneLoader.GetCurrentTimeZone();

            //检查授权码
            GetAuthorizeInfo(out this._curAuthorizeInfo);

            //不检测是否有新的IP并配置
            this._isInitServer = false;
            // IP polling stays off, and _isInitServer stays false, until other code turns the
            // timer back on.
            this.timer_DetectIP.Enabled = false;

            //初始化子窗口
            this.ClientListView_UC_ExitViewDetailEvent(null, null);
            // The check-update item follows column 5 of the product file, which defaults to
            // visible.
            this.ToolStripMenuItem_CheckUpdate.Visible = this._isUpdateSoftware;
            // The TopMost splash is closed and disposed before the edit mode dialog below can
            // appear.
            if (frm != null)
            {
                frm.Close();
                frm.Dispose();
                frm = null;
            }

            // When the config asks for a mode choice, the dialog is shown. Only OK stores the
            // choice and rewrites the config file; cancelling keeps the current mode for this run.
            if (this._curConfigInfo.CurPlayEditModeInfo.IsNoticeChooseMode)
            {
                Frm_EditModeConfig modeConfig = new Frm_EditModeConfig(this._curConfigInfo.CurPlayEditModeInfo, this._curConfigInfo.CurPlayEditModeInfo.IsNoticeChooseMode);
                modeConfig.UpdateLanguage(LanguageFile.PlutoManagerConfigLangFile);
                modeConfig.UpdateFont(CurFont);
                modeConfig.TopMost = true;
                if (modeConfig.ShowDialog(this) == DialogResult.OK)
                {
                    this._curConfigInfo.CurPlayEditModeInfo = modeConfig.CurEditModeInfo;
                    //保存配置信息到文件
                    StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
                }
            }

            // _frmIsLoaded is set only after InitAllInfo returns; from then on, closing the window
            // asks for confirmation.
            InitAllInfo();
            this._frmIsLoaded = true;
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            //确认是否关闭程序
            string dialogInfo = "";
            // The question is asked only after loading has finished and before a close has been
            // confirmed. A close during startup, or one made after confirmation, skips it.
            if (this._frmIsLoaded && !this._isClosePM)
            {
                dialogInfo = UpdateLanguageInfo.GetLangControlText(LangHashTable
                                                                 , "AreYouSureToClosePM"
                                                                 , "确认要关闭PlutoManager?");
                if (CustomMessageBox.ShowTopMostCustomMessageBox(this, dialogInfo, "", MessageBoxButtons.YesNo, MessageBoxIconType.Question)
                    != DialogResult.Yes)
                {
                    this._isClosePM = false;
                    e.Cancel = true;
                    return;
                }
            }
            // Setting the flag before the modules are closed means that any later close of this
            // form goes through without asking again.
            this._isClosePM = true;

            //关闭PM
            this.OutputDebugInfo("FormMain_FormClosing-窗口关闭");
            // Any module can refuse to close, which cancels the window close.
            if (!this.CloseAllModules())   //不允许关闭当前窗口
            {
                e.Cancel = true;
                return;
            }

            //如果SrcFinder 的客户端对象未释放完毕，则需要由下面的后台线程继续关闭PM
            if (!this._srcIsDisposeFinished)
            {
                // This close attempt is cancelled while disposal is still unfinished. CloseProgram
                // then runs on a thread pool thread through the delegate's BeginInvoke, and a
                // progress notice is shown in the meantime.
                e.Cancel = true;

                dialogInfo = UpdateLanguageInfo.GetLangControlText(LangHashTable
                                                                 , "IsSaveClientInfo"
                                                                 , "正在保存信息,请等待...");
                NoticePercentProcess.ProcessFormEnable(this, true, dialogInfo);

                CloseProgramDele dele = new CloseProgramDele(CloseProgram);
                dele.BeginInvoke(null, null);
                return;
            }
        }

        /// <summary>
        /// Typed characters are lowercased and matched one at a time against TestControlPwd; a
        /// complete run toggles the self-test button. If the sequence had four characters, four
        /// matching keys in a row would toggle it, and a wrong key on the third would reset the
        /// index to 0. That wrong key is not checked again as a first character.
        /// </summary>
        private void FormMain_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.Visible)
            {
                // An index that has reached the sequence length is reset instead of being used for
                // Substring.
                if (this._curPwdIndex < TestControlPwd.Length)
                {
                    if (e.KeyChar.ToString().ToLower() == TestControlPwd.Substring(this._curPwdIndex, 1))
                    {
                        this._curPwdIndex++;
                        if (this._curPwdIndex == TestControlPwd.Length)
                        {
                            this._curPwdIndex = 0;
                            this.toolStripButton_SelfTest.Visible = !this.toolStripButton_SelfTest.Visible;
                        }
                    }
                    else
                    {
                        this._curPwdIndex = 0;
                    }
                }
                else
                {
                    this._curPwdIndex = 0;
                }
            }
        }

        #endregion

        #region   主菜单的事件

        /// <summary>
        /// 客户端管理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_ClientManager_Click(object sender, EventArgs e)
        {
            // The client manager opens without the shared lock, unlike the other module buttons.
            this.OpenClientManagerFrm();
        }

        /// <summary>
        /// 节目编辑事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_EditList_Click(object sender, EventArgs e)
        {
            // The configured edit mode picks the editor: ProgramEdit opens the playlist editor and
            // SignProgramEdit opens the sign editor. Any other mode does nothing.
            if (this._curConfigInfo.CurPlayEditModeInfo.CurPlayEditMode == PlayFileEditMode.ProgramEdit)
            {
                // Exchange sets the flag to 1 and returns its old value, so only a caller that saw
                // 0 goes on. A click that arrives while a switch is running is dropped, not
                // queued, and the flag is set back to 0 at the end.
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    this.InitPlayProgramEdit();
                    // HideOtherModules hides the other modules and reports whether this module
                    // should be shown; the child form is centered only when it returns true.
                    bool shouldShow = this.HideOtherModules(CurDisplayModule.EditList);
                    if (shouldShow)
                    {
                        this.SetChildFrmShowCenter(this, this._playListFrm);
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
            else if (this._curConfigInfo.CurPlayEditModeInfo.CurPlayEditMode == PlayFileEditMode.SignProgramEdit)
            {
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    this.InitSignPlayListEdit();
                    bool shouldShow = this.HideOtherModules(CurDisplayModule.SignPlayList);
                    if (shouldShow)
                    {
                        this.SetChildFrmShowCenter(this, this._signPlayListFrm);
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        /// <summary>
        /// 发布节目事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_PublishList_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitPublishFrm();
                // The handler is removed before it is added, so a form that InitPublishFrm keeps
                // has it once, whatever the number of clicks.
                this._publishFrm.ClickToAddClientEvent -= new ClickToAddClientEventHandler(this.PublishFrm_ClickToAddClientEvent);
                this._publishFrm.ClickToAddClientEvent += new ClickToAddClientEventHandler(this.PublishFrm_ClickToAddClientEvent);
                bool shouldShow = this.HideOtherModules(CurDisplayModule.PublishList);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._publishFrm);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 定时播放管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_PlayManager_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitPlayManagerFrm();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.PlayManager);
                if(shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._playManagement);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// Each click builds a new test form from the three managers and a callback that the form
        /// uses to report its log settings; this path does not take the shared lock.
        /// </summary>
        private void toolStripButton_SelfTest_Click(object sender, EventArgs e)
        {
            this._testFrm = new Frm_NetParameterTest(this._plutoSystemManager, this._plutoPlayManager, this._remoteManager,
                                                     this.SetClientConnectInfoSaveEvent);
            // The current log flag and folder are passed in, so settings reported through
            // SetClientConnectInfoSaveEvent are carried over to the next test form.
            this._testFrm.UpdateAllInfo(this._isSaveConnectInfo, this._connectInfoSaveFolder, this._clientStatusDic);
            this._testFrm.Show(this);
        }

        /// <summary>
        /// 客户端系统升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_UpgradeClient_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitUpgradeFrm();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.UpgradeClient);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._upgradeClient);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 客户端远程操作事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_ClientControl_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitClientControlFrm();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.ClientControl);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._clientControlFrm);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        #endregion

        #region   计时检测客户端IP

        /// <summary>
        /// 计时检测当前指定客户端的IP是否存在
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_DetectIP_Tick(object sender, EventArgs e)
        {
            // With no local IP, the port and IP change runs asynchronously with false and the
            // controls are disabled; nothing is compared.
            List<ServerParameter> ipParaList = IPHelper.GetIPParameterList();
            if ((ipParaList == null) || (ipParaList.Count <= 0))    //udp通信当前没有IP则不允许
            {
                ChangePortAndIPDele dele1 = new ChangePortAndIPDele(ChangPortAndIP);
                dele1.BeginInvoke(ipParaList, false, null, null);
                this.SetControlEnableAndVisible(false);
                return;
            }
            // A connection that has not been set up is always reconfigured. One that has been set
            // up is reconfigured only when the list has changed.
            if (this._curConnectSerInf.IsInitSucceed)
            {
                bool isChanged = false;
                // A different count means a change. With equal counts, a change means some current
                // IP is missing from the connected list: connected [A, B] against current [A, C]
                // fails on C.
                if (ipParaList.Count != this._curConnectSerInf.ConnectIPInfoList.Count)
                {
                    isChanged = true;
                }
                else
                {
                    // Only presence is checked, so with equal counts a current list such as [A, A]
                    // matches connected [A, B].
                    bool existIP = false;
                    for (int index1 = 0; index1 < ipParaList.Count; index1++)
                    {
                        existIP = false;
                        for (int index2 = 0; index2 < this._curConnectSerInf.ConnectIPInfoList.Count; index2++)
                        {
                            if (this._curConnectSerInf.ConnectIPInfoList[index2].ServerIP == ipParaList[index1].ServerIP)
                            {
                                existIP = true;
                                break;
                            }
                        }
                        if (!existIP)
                        {
                            isChanged = true;
                            break;
                        }
                    }
                }
                if (!isChanged)
                {
                    return;
                }
            }
            // Reached when there is no connection yet or when the IP list has changed.
            this.ReConfigServerInfo(ipParaList);
        }

        /// <summary>
        /// The invalid-server link opens the same dialog as the server configuration menu item.
        /// </summary>
        private void linkLabel_InvalidServerInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ToolStripMenuItem_ServerConfig_Click(null, null);
        }

        #endregion
        /// <summary>
        /// Callback given to the self-test form. It can arrive off the UI thread, so it re-enters
        /// itself through Invoke, then copies the form's log flag and folder into this form's
        /// fields.
        /// </summary>
        private void SetClientConnectInfoSaveEvent(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                EventHandler dele = new EventHandler(this.SetClientConnectInfoSaveEvent);
                this.Invoke(dele, new object[] { sender, e });
                return;
            }
            // Without a test form, there are no settings to copy.
            if (this._testFrm == null)
            {
                return;
            }
            this._isSaveConnectInfo = this._testFrm.IsSaveConnectLog;
            this._connectInfoSaveFolder = this._testFrm.ConnectLogSavePath;
        }

        #region   菜单工具条

        /// <summary>
        /// 客户端管理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_ClientManagement_Click(object sender, EventArgs e)
        {
            // The menu items below forward to the matching toolbar handlers, so both entry points
            // share the same lock and show behavior.
            this.toolStripButton_ClientManager_Click(null, null);
        }

        /// <summary>
        /// 节目编辑事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_PlayListEdit_Click(object sender, EventArgs e)
        {
            // The handler receives null for both sender and event arguments, so it can only use
            // its form state, such as the configured edit mode.
            this.toolStripButton_EditList_Click(null, null);
        }

        /// <summary>
        /// 发布节目事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_PublishPlayList_Click(object sender, EventArgs e)
        {
            this.toolStripButton_PublishList_Click(null, null);
        }

        /// <summary>
        /// 定时播放管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_PlayManagement_Click(object sender, EventArgs e)
        {
            this.toolStripButton_PlayManager_Click(null, null);
        }

        /// <summary>
        /// 客户端系统升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_Upgrade_Click(object sender, EventArgs e)
        {
            this.toolStripButton_UpgradeClient_Click(null, null);
        }

        /// <summary>
        /// 同步校时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_SyncCorrectTime_Click(object sender, EventArgs e)
        {
            // Time synchronization is reached only from the menu but follows the same lock, hide
            // and center steps as the toolbar modules.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitSyncCorrectConfigFrm();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.SyncCorrectTime);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._correctTimeFrm);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 字库管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_FontManagement_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitFontManagement();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.FontManagement);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._fontManagementFrm);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 语言管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_LangManagement_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                this.InitLangManagement();
                bool shouldShow = this.HideOtherModules(CurDisplayModule.LangManagement);
                if (shouldShow)
                {
                    this.SetChildFrmShowCenter(this, this._langManagementFrm);
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 客户端远程操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_ClientControl_Click(object sender, EventArgs e)
        {
            this.toolStripButton_ClientControl_Click(null, null);
        }

        #endregion

        #region   关于我们

        private void ToolStripMenuItem_About_Click_1(object sender, EventArgs e)
        {
            // The About texts are read on each open into a local table from the "AboutBox"
            // section, separate from LangHashTable.
            Hashtable tempLangTable = null;
            MultiLanguageUtils.ReadLanguageResource(LanFileName, "AboutBox", ref tempLangTable);

            AboutDialog aDialog = new AboutDialog();
            // The product name is column 6 of the product file, or the window name when that
            // column is missing.
            aDialog.ProductName = this._softwareName;
            aDialog.CompanyName = this._productCompany;
            aDialog.CompanyURLAddress = this._companyURLAddress;
            aDialog.CopyRight = this._productCopyRight;
            aDialog.AboutPicturePath = AboutImage_Path;

            string text = UpdateLanguageInfo.GetLangControlText(tempLangTable
                                                              , "About"
                                                              , "关于");
            // The title is the localized "About" word, a space, and the form title.
            aDialog.FormTextTitle = text + " " + FormTitle;

            text = UpdateLanguageInfo.GetLangControlText(tempLangTable
                                                       , "okButton"
                                                       , "确定");
            aDialog.OkButtonText = text;
            aDialog.ShowDialog();            
        }

        #endregion

        #region   更新

        /// <summary>
        /// 查看兼容性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_Compatibility_Click(object sender, EventArgs e)
        {
            // The compatibility dialog opens in view mode with the stored compatibility info.
            Frm_SWCompatibility frm1 = new Frm_SWCompatibility(ViewCompatibilityType.ViewCompatibilityInfo, this._softCompatibilityInfo);
            frm1.UpdateLanguage(LanguageFile.CommunicationInfoLangFile);
            frm1.UpdateFont(CurFont);
            frm1.ShowDialog();
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_CheckUpdate_Click(object sender, EventArgs e)
        {
            //初始化版本更新检测
            string productCatalogCode = System.Configuration.ConfigurationManager.AppSettings["productCode"].ToString();
            string serverAddress = System.Configuration.ConfigurationManager.AppSettings["serverAddr"].ToString();            
            // Downloads go under the user's Documents folder, which is what SpecialFolder.Personal
            // returns.
            Frm_ProgramUpdate.DownLoadSaveFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\AppDownload\\PlutoManager";

            // The window name is passed to the update form. The form is disposed and the field
            // cleared once the modal dialog closes, so _softwareUpdateFrm is non-null only while
            // the dialog is open.
            this._softwareUpdateFrm = new Frm_ProgramUpdate(serverAddress, productCatalogCode, this._windowsName, null, true);
            this._softwareUpdateFrm.StartPosition = FormStartPosition.CenterScreen;
            this._softwareUpdateFrm.UpdateLanguage(LanguageFile.PlutoManagerLangFile);
            this._softwareUpdateFrm.UpdateFont(CurFont);
            this._softwareUpdateFrm.ShowDialog();
            this._softwareUpdateFrm.Dispose();
            this._softwareUpdateFrm = null;
        }

        /// <summary>
        /// 服务器参数配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_ServerConfig_Click(object sender, EventArgs e)
        {
            // The local IP list is read once, both to offer choices in the dialog and to
            // reconfigure the server after OK.
            List<ServerParameter> ipParaList = IPHelper.GetIPParameterList();

            Frm_ConfigServerInfo frm = new Frm_ConfigServerInfo(ipParaList, this._curConfigInfo.ServerIP, this._curConfigInfo.CmdPort, this._curConfigInfo.FilePort);
            frm.UpdateLanguage(LanguageFile.PlutoManagerConfigLangFile);
            frm.UpdateFont(CurFont);
            // Only OK stores the ports and IP, saves the config file and reconfigures the server;
            // cancelling changes nothing.
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                this._curConfigInfo.FilePort = frm.CurFilePort;
                this._curConfigInfo.CmdPort = frm.CurCmdPort;
                this._curConfigInfo.ServerIP = frm.CurSeletedIP;

                //保存配置信息到文件
                StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
                this.ReConfigServerInfo(ipParaList);
            }
        }

        #endregion

        #endregion
    }
}
