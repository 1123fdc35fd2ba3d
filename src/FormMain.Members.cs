/*
 * Declares the main form's shared members and nested types. Public static fields hold the language
 * tables, font, status images and maximum screen size, so any code holding the class can read or
 * replace them. Resource paths are built from the executable's folder. Delegate types and enums
 * name the form's background operations, modules and info-window kinds. Three settings menu
 * handlers each open a dialog, copy the accepted values into _curConfigInfo and write them with
 * StaticFunction.SaveSystemConfigFile, together with _clientStatusDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.SDK;
using Nova.Windows.Forms;

namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        #region 成员变量
        /// <summary>
        /// Static and null until assigned elsewhere, so it is shared by every FormMain instance.
        /// </summary>
        public static ManualResetEvent ControlResetEvent = null;

        /// <summary>
        /// The language tables start null. The authorize handler below looks up keys in
        /// LangHashTable, passing a Chinese fallback string with each key.
        /// </summary>
        public static Hashtable LangHashTable = null;
        public static Hashtable errorHashTable = null;
        public static string LanFileName = "";
        public static string FormTitle = string.Empty;
        /// <summary>
        /// CurFont is passed to each settings dialog through UpdateFont before the dialog is shown.
        /// </summary>
        public static Font CurFont = null;

        /// <summary>
        /// 显示终端在线状态的图片
        /// </summary>
        public static Image OnLineImage = null;

        /// <summary>
        /// 显示终端离线状态的图片
        /// </summary>
        public static Image OffLineImage = null;

        /// <summary>
        /// 显示终端没有授权的状态的图片
        /// </summary>
        public static Image NotAuthorizeImage = null;

        /// <summary>
        /// 显示UDP搜索的终端状态的图片
        /// </summary>
        public static Image UDPSearchedImage = null;

        /// <summary>
        /// 显示搜索时正在搜索的终端状态的图片
        /// </summary>
        public static Image SearchImage = null;

        /// <summary>
        /// 最大屏幕大小
        /// </summary>
        public static Size ScreenMaxSize = new Size(1526, 384);

        /// <summary>
        /// Static default edit mode, SimpleEdit until changed.
        /// </summary>
        private static PlayFileEditMode s_DefaultPlayEditMode = PlayFileEditMode.SimpleEdit;

        /// <summary>
        /// Static, so its value is shared by all FormMain instances.
        /// </summary>
        private static string DebugConstValue = "";

        #endregion Members

        #region 终端是否在线的线程

        /// <summary>
        /// 进入和退出连接IP
        /// </summary>
        private class ConnectServerInfo
        {
            /// <summary>
            /// 指示是否连接成功
            /// </summary>
            public bool IsInitSucceed = false;
            /// <summary>
            /// 服务器连接成功后ip列表
            /// </summary>
            public List<ServerParameter> ConnectIPInfoList = new List<ServerParameter>();

        }

        #endregion


        #region 版权信息

        /// <summary>
        /// 存储版权信息的文件
        /// </summary>
        private static string PRODUCT_INFOFILE = string.Concat(Application.StartupPath, "\\Resource\\CopyRight.xml");

        /// <summary>
        /// 存储关于图片的文件
        /// </summary>
        private static string AboutImage_Path = string.Concat(Application.StartupPath, "\\Resource\\AboutImage.png");

        /// <summary>
        /// 存储编辑界面背景的文件
        /// </summary>
        private static string EditBackground_Path = string.Concat(Application.StartupPath, "\\Resource\\EditBackground.png");

        /// <summary>
        /// 兼容性提示信息文件
        /// </summary>
        private static string COMPATIBLENOTICE_INFOFILE = Application.StartupPath + "\\CompatibleNotice.conf";

        #endregion

        #region 多线程访问控件的委托

        /// <summary>
        /// 完成关闭程序的委托
        /// </summary>
        delegate void CompleteCloseProgramDele();


        /// <summary>
        /// 转换文件的原因
        /// </summary>
        enum ConvertOldFileReason
        {
            /// <summary>
            /// 当前是初始化信息触发的
            /// </summary>
            InitAllInfo,
            /// <summary>
            /// 当前是修改播放单保存文件夹触发的
            /// </summary>
            ModifyPlayFileSavePath,
        }


        #endregion

        #region 程序自定义逻辑函数以及UI事件

        #region 菜单栏点击事件
        /// <summary>
        /// 设置播放信息保存文件夹位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_PlayListSaveFolder_Click(object sender, EventArgs e)
        {
            // The dialog starts from the directory currently in the configuration.
            Frm_PlayListPathConfig frm = new Frm_PlayListPathConfig(_curConfigInfo.PlayListSaveDirectory);
            frm.UpdateLanguage(LanguageFile.PlutoManagerConfigLangFile);
            frm.UpdateFont(CurFont);
            // Only OK applies a change; cancelling leaves the configuration and the file
            // untouched.
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                _curConfigInfo.PlayListSaveDirectory = frm.SelectedPath;
                // The new path is written to the configuration file first, and
                // CompleteModifyPlayFileSavePath runs after that.
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
                CompleteModifyPlayFileSavePath();
            }
        }

        /// <summary>
        /// 配置授权信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_AuthorizeConfig_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the current source type and authorization file path.
            Frm_AuthorizeConfig frm = new Frm_AuthorizeConfig(_curConfigInfo.AuthorizeInfoSrc, _curConfigInfo.AuthorizeFilePath);
            frm.UpdateLanguage(LanguageFile.PlutoManagerConfigLangFile);
            frm.UpdateFont(CurFont);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // The folder is created whichever source is chosen, before either the file copy or
                // the password save.
                if (!Directory.Exists(ConstInfo.AUTHORIZEPASSWORD_CONFIGFOLDER))
                {
                    Directory.CreateDirectory(ConstInfo.AUTHORIZEPASSWORD_CONFIGFOLDER);
                }
                string errTitle = "";
                if (frm.CurAuthorizeInfoType == AuthorizeInfoSrcType.AuthorizeInfoFile)
                {
                    try
                    {
                        // The overwrite argument is true, so an existing authorization file is
                        // replaced.
                        File.Copy(frm.SelectedFile, ConfigFile.AUTHORIZE_CONFIGFile, true);
                    }
                    catch (Exception ex)
                    {
                        errTitle = UpdateLanguageInfo.GetLangControlText(LangHashTable, "CopyingAuthorizeInfoFailed", "拷贝授权信息失败:");
                        // On a copy failure the handler shows the error and returns before the
                        // configuration is saved, so the stored source and path keep their old
                        // values.
                        CustomMessageBox.ShowTopMostCustomMessageBox(this, errTitle + ex.Message, "", MessageBoxButtons.OK, MessageBoxIconType.ERROR); return;
                    }
                }
                else
                {
                    // A failed password save likewise returns early, leaving the saved
                    // configuration unchanged.
                    if (!SaveAuthorizePassword(frm.AuthorizePassword))
                    {
                        errTitle = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SaveAuthorizeInfoToFileFailed", "授权信息百村失败!");
                        CustomMessageBox.ShowTopMostCustomMessageBox(this, errTitle, "", MessageBoxButtons.OK, MessageBoxIconType.ERROR); return;
                    }
                }

                //如果修改了授权信息
                if (DetectAuthorizeInfoIsChanged())
                {
                    this.CurAuthorizeInfo = _tempAuthorizeInfo;

                    //重新配置服务器IP
                    List<ServerParameter> infoList = IPHelper.GetIPParameterList();
                    ReConfigServerInfo(infoList);
                }
                //保存当前软件配置信息
                _curConfigInfo.AuthorizeInfoSrc = frm.CurAuthorizeInfoType;
                _curConfigInfo.AuthorizeFilePath = frm.SelectedFile;
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
            }
        }

        /// <summary>
        /// 配置视图模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_ConfigEditMode_Click(object sender, EventArgs e)
        {
            // The dialog gets the current edit mode info and its notice flag.
            Frm_EditModeConfig frm = new Frm_EditModeConfig(_curConfigInfo.CurPlayEditModeInfo, _curConfigInfo.CurPlayEditModeInfo.IsNoticeChooseMode);
            frm.UpdateLanguage(LanguageFile.PlutoManagerConfigLangFile);
            frm.UpdateFont(CurFont);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                _curConfigInfo.CurPlayEditModeInfo = frm.CurEditModeInfo;
                // EditModeIsConfig is set to true on every OK, whatever mode was chosen.
                _curConfigInfo.CurPlayEditModeInfo.EditModeIsConfig = true;
                // The setting is saved before the edit module is rebuilt, and the button handler
                // is called with null sender and args to do the rebuild.
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
                //重新更新编辑模块
                toolStripButton_EditList_Click(null, null);
            }
        }
        #endregion

        //特殊版本处理- 功能无关
        #region 窗体改变后不响应的临时函数
        private void FormMain_SizeChanged(object sender, EventArgs e)
        {
            int curHeight = this.Height;
            int clientHeight = this.ClientSize.Height;
        }
        #endregion


        #region 短信模式

        #region 小型的短信模式

        /// <summary>
        /// 关闭程序的委托
        /// </summary>
        delegate void CloseProgramDele();

        #endregion

        #region 导出播放单

        #region 发送播放单委托
        /// <summary>
        /// 转换老播放单文件的委托
        /// </summary>
        /// <param name="dirOfPlayFilefolder"></param>
        /// <param name="reason"></param>
        delegate void ConvertOldPlayFileToNewDele(string dirOfPlayFilefolder, ConvertOldFileReason reason);
        /// <summary>
        /// 完成转换文件事件的委托
        /// </summary>
        /// <param name="reason"></param>
        delegate void CompleteConvertPlayFilesDele(ConvertOldFileReason reason);
        #endregion

        #endregion

        #region 从Action操作中读取出开机的操作去启动程序
        /// <summary>
        /// Values run from None (0) to SignPlayList (10) in declaration order; None means no module
        /// is shown.
        /// </summary>
        private enum CurDisplayModule
        {
            //当前没有显示的模块
            None,

            //终端管理
            ClientManager,

            //编辑播放界面
            EditList,

            //发布播放界面
            PublishList,

            //播放界面
            PlayManager,

            //升级模块
            UpgradeClient,

            //校准时间
            SyncCorrectTime,

            //字体管理
            FontManagement,

            //语言管理
            LangManagement,

            //终端控制
            ClientControl,

            //短信管理
            SignPlayList
        }

        /// <summary>
        /// 取得开机任务的委托
        /// </summary>
        /// <returns></returns>
        private delegate string GetFirstOperateInfoDelegate();
        #endregion

        #endregion

        #region 线程回调函数

        /// <summary>
        /// 开始连接服务器的委托
        /// </summary>
        /// <param name="parentForm">父窗体</param>
        private delegate void BeginConnectDelegate(Form parentForm);

        /// <summary>
        /// 终止连接到服务器的委托
        /// </summary>
        private delegate void CompleteTerminateServerDele(List<ServerParameter> curServerInfoList, bool isInit);

        /// <summary>
        /// 修改端口和IP的委托
        /// </summary>
        /// <param name="curServerInfoList"></param>
        /// <param name="isInit"></param>
        delegate void ChangePortAndIPDele(List<ServerParameter> curServerInfoList, bool isInit);

        /// <summary>
        /// 移除连接的ip
        /// </summary>
        /// <param name="removeIP"></param>
        delegate void RemoveConnectIPDelegate(string removeIP);

        /// <summary>
        /// 开始搜索的委托
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="ipListIP"></param>
        delegate void BeginSearchClientDelegate(Form parentForm, List<string> ipListIP, SearchClientsInfo searchClientsInfo);


        /// <summary>
        /// 重启终端的委托
        /// </summary>
        delegate void RestartClientDelegate(List<ClientStatusInfo> clientList);

        /// <summary>
        /// 读取IP信息的委托
        /// </summary>
        /// <param name="clientInfo"></param>
        delegate void ReadClientIPInfoDelegate(ClientStatusInfo clientInfo);

        /// <summary>
        /// 设置IP信息的委托
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <param name="isDHCPip"></param>
        /// <param name="ipAddr"></param>
        /// <param name="subnetMask"></param>
        /// <param name="gateway"></param>
        /// <param name="dns"></param>
        delegate void SetClientIPInfoDelegate(ClientStatusInfo clientInfo, bool isDHCPip, string ipAddr, string subnetMask, string gateway, string dns);

        /// <summary>
        /// 发布播放单
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="fileName"></param>
        delegate void DealWithSendPlayFileDelegate(Form parentForm, string fileName);

        /// <summary>
        /// 导出播放单
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="fileName"></param>
        delegate void DealWithExportPlayFileDelegate(Form parentForm, string fileName);

        /// <summary>
        /// 显示消息的委托
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        /// <param name="btn"></param>
        /// <param name="type"></param>
        delegate void ShowMessageBoxDelegate(Form parentForm, string msg, string title, MessageBoxButtons btn, MessageBoxIconType type);

        /// <summary>
        /// 更新配置IP窗口的委托
        /// </summary>
        /// <param name="systemInfo"></param>
        delegate void UpdateConfigIPFrmInfoDelegate(PlutoSystemInfo systemInfo);

        /// <summary>
        /// 重命名终端窗口的委托
        /// </summary>
        /// <param name="clientMac"></param>
        /// <param name="clientNewName"></param>
        delegate void RenameClientDelegate(string clientMac, string clientNewName);

        /// <summary>
        /// 关闭发布窗体的委托
        /// </summary>
        delegate void ClosePublishFrmDelegate();

        /// <summary>
        /// 终端信息窗体的类型
        /// </summary>
        private enum ClientInfoFrmType
        {
            /// <summary>
            /// 简单信息
            /// </summary>
            SimpleInfo,
            /// <summary>
            /// 详细信息
            /// </summary>
            DetailInfo,
        }

        #endregion


        #endregion
    }


}
