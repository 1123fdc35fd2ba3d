/*
 * Holds the state of the main window, a partial form class derived from ModifyFontOffice2007Form.
 * That state includes the menu, tool strip, layout and client-view controls, the system, playback
 * and remote-control managers, and one reference per child window the form can open. It also keeps
 * state shared across handlers: current and temporary AuthorizeInfo, the connected client list and
 * count, a string-keyed client status dictionary, and flags for loading, server initialization,
 * closing, device adding and command sending. Only the client status dictionary and the config
 * object are created at construction; every other reference field stays null until assigned.
 * Dispose frees the components container only on an explicit dispose and then always calls the
 * base form's Dispose.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Nova.Control.Assist;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Nova.Updater;

namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        #region 字段
        /// <summary>
        /// 非授权版本防修改密钥
        /// </summary>
        private const string TestControlPwd = @"<TEST_CONTROL_PASSWORD>";

        /// <summary>
        /// 授权版本防修改密钥
        /// </summary>
        private const string AuthorizePasswor = @"<AUTHORIZE_PASSWORD>";

        /// <summary>
        /// 当前授权信息
        /// </summary>
        private AuthorizeInfo _curAuthorizeInfo;

        /// <summary>
        /// 临时授权信息
        /// </summary>
        private AuthorizeInfo _tempAuthorizeInfo;

        /// <summary>
        /// 打开的设备信息窗口的类型
        /// </summary>
        private ClientInfoFrmType _curInfoFrmType;

        /// <summary>
        /// 当前密码的索引
        /// </summary>
        private int _curPwdIndex;

        /// <summary>
        /// 已经初始化服务
        /// </summary>
        private bool _isInitServer;

        /// <summary>
        /// 窗口已经加载
        /// </summary>
        private bool _frmIsLoaded;

        /// <summary>
        /// 是否为第一次初始化服务
        /// </summary>
        private bool _isFirsInitServer;

        /// <summary>
        /// 正在关闭程序
        /// </summary>
        private bool _isClosePM;
        #endregion

        #region 组件
        /// <summary>
        /// Plain reference fields for the child controls of the main layout; like every reference
        /// field without an initializer, each is null until something assigns it, so code that runs
        /// earlier must not touch them.
        /// </summary>
        private UC_ClientListView ClientListView_UC;
        private System.Windows.Forms.ToolStrip toolStrip_Main;
        /// <summary>
        /// A System.Windows.Forms.Timer raises Tick on the UI thread through the message loop, so
        /// its handler may update controls directly, but a slow handler freezes the window while it
        /// runs.
        /// </summary>
        private System.Windows.Forms.Timer timer_DetectIP;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_OperationsGuide;
        private Nova.Control.DoubleBufferControl.DoubleBufferTableLayoutPanel dbfTableLayoutPanel_Main;
        private Nova.Control.DoubleBufferControl.DoubleBufferPanel doubleBufferPanel1;
        /// <summary>
        /// The menu items from here on are separate objects from the tool strip buttons declared
        /// further down, so enabling, disabling or hiding one of them has no effect on the matching
        /// button.
        /// </summary>
        private System.Windows.Forms.MenuStrip menuStrip_Main;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Config;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_ServerConfig;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_PlayListSaveFolder;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_AuthorizeConfig;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Lang;
        private System.Windows.Forms.ToolStripMenuItem 简体中文ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 英文ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Help;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Operate;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Upgrade;
        /// <summary>
        /// Shares the main layout with the list view and the error panel, so changes to how these
        /// three are shown have to be kept consistent with each other.
        /// </summary>
        private UC_SimpleClientInfo SimpleClientInfo_UC;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_ClientManagement;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_PlayListEdit;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_PublishPlayList;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_PlayManagement;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_About;
        /// <summary>
        /// Shown in place of the normal client views when server information cannot be loaded.
        /// It lives in the same layout as the list and info controls.
        /// </summary>
        private UC_ServerInfoError ServerInfoError_UC;
        #endregion

        /// <summary>
        /// 组件系统管理器
        /// </summary>
        private PlutoSystemManager _plutoSystemManager;

        /// <summary>
        /// 播放管理器
        /// </summary>
        private PlutoPlayManager _plutoPlayManager;

        /// <summary>
        /// 远程管理器
        /// </summary>
        private PlutoRemoteControl _remoteManager;

        /// <summary>
        /// 设备管理窗口
        /// </summary>
        private Frm_ClientManager _clientManager;

        /// <summary>
        /// 制作播放列表窗口
        /// </summary>
        private Frm_MakePlayList _playListFrm;

        /// <summary>
        /// 发布播放列表窗口
        /// </summary>
        private Frm_PlayListPublish _publishFrm;

        /// <summary>
        /// 播放管理窗口
        /// </summary>
        private Frm_PlayManagement _playManagement;

        /// <summary>
        /// 软件客户化更新窗口
        /// </summary>
        private Frm_OnlineUpgrade _upgradeClient;

        /// <summary>
        /// 同步校时窗口
        /// </summary>
        private Frm_SyncCorrectTime _correctTimeFrm;

        /// <summary>
        /// 字体管理窗口
        /// </summary>
        private Frm_FontManagement _fontManagementFrm;

        /// <summary>
        /// 语言管理窗口
        /// </summary>
        private Frm_LangManagement _langManagementFrm;

        /// <summary>
        /// 设备控制窗口
        /// </summary>
        private Frm_ClientControl _clientControlFrm;

        /// <summary>
        /// 制作节目表窗口
        /// </summary>
        private Frm_MakeSignPlayList _signPlayListFrm;

        /// <summary>
        /// 在线升级窗口
        /// </summary>
        private Nova.Updater.Frm_ProgramUpdate _softwareUpdateFrm;

        /// <summary>
        /// 循环校时实体
        /// </summary>
        private CycleCorrectTime _cycleCorrectTime;

        /// <summary>
        /// 判断是否锁定菜单的辅助类
        /// </summary>
        private MenuToolStripClicker _menuToolStripClicker;
        /// <summary>
        /// Buttons and separators alternate on the tool strip. _stripBtLockState below only stores
        /// an integer, so nothing in this declaration stops it from holding a value outside the
        /// documented 0 to 3.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton_ClientManager;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton_EditList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton_PublishList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_PlayManager;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButton_SelfTest;
        /// <summary>
        /// tooStripButton锁状态
        /// 0：所有均解锁
        /// 1：锁上开一半
        /// 2：只锁下面
        /// 3：全锁
        /// </summary>
        private int _stripBtLockState;
        /// <summary>
        /// The order of these declarations in the class does not decide where the buttons appear on
        /// the strip; WinForms takes that order from the strip's Items collection.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton_UpgradeClient;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton toolStripButton_ClientControl;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// Each of these menu items is its own ToolStripMenuItem instance, so renaming one means
        /// updating every handler and every reference that uses that exact field name.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_SyncCorrectTime;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Compatibility;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_FontManagement;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_LangManagement;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_ClientControl;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_Doctument;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_ConfigEditMode;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_CheckUpdate;

        /// <summary>
        /// 帮助文件路径
        /// </summary>
        private string HELP_FILE_PATH;

        /// <summary>
        /// 目前连接的全部IP信息
        /// </summary>
        private List<string> _curAllIPList;

        /// <summary>
        /// 当前PM连接信息
        /// </summary>
        private ConnectServerInfo _curConnectSerInf;

        /// <summary>
        /// ip测试窗体
        /// </summary>
        private Frm_NetParameterTest _testFrm;

        /// <summary>
        /// 是否保存了Pm连接信息
        /// </summary>
        private bool _isSaveConnectInfo;

        /// <summary>
        /// 源数据是否已经加载完成
        /// </summary>
        private bool _srcIsDisposeFinished;

        #region Frm_ConfigIP
        /// <summary>
        /// Keeping the window in a field lets more than one handler reach the same instance; the
        /// field is null until assigned, so callers need to check it before use.
        /// </summary>
        private Frm_ConfigIP _configIPFrm;
        #endregion

        /// <summary>
        /// 当前连接的设备信息列表
        /// </summary>
        private List<ClientStatusInfo> _connectClientInfoList;

        /// <summary>
        /// 当前选择的设备连接信息
        /// </summary>
        private ClientStatusInfo _curConnectInfo;

        /// <summary>
        /// 当前连接数量
        /// </summary>
        private int _curConnectTotalCnt;

        /// <summary>
        /// 全部语种KeyName
        /// </summary>
        private Dictionary<string, string> _allLangKeyNameDic;

        /// <summary>
        /// 客户端信息集合
        /// </summary>
        private Dictionary<string, ClientStatusInfo> _clientStatusDic = new Dictionary<string, ClientStatusInfo>();

        /// <summary>
        /// 当前Config设置
        /// </summary>
        private PlutoManagerConfigInfo _curConfigInfo = new PlutoManagerConfigInfo();

        /// <summary>
        /// 当前添加设备的模式
        /// </summary>
        private SearchClientsType _addClientType;

        /// <summary>
        /// 全部添加的客户端信息
        /// </summary>
        private Dictionary<string, string> _allAddClientInfoDic;

        /// <summary>
        /// 搜索到的客户端数量
        /// </summary>
        private int _searchedClientCnt;

        /// <summary>
        /// 已经连接的客户端数量
        /// </summary>
        private int _connectedClientCnt;

        /// <summary>
        /// 是否正在添加设备
        /// </summary>
        private bool _isAddClient;

        /// <summary>
        /// 设备重命名的事件
        /// </summary>
        private ManualResetEvent _renameClientEvent;

        /// <summary>
        /// 操作系统信息
        /// </summary>
        private PlutoSystemInfo _operateSystemInf;

        /// <summary>
        /// 网络请求结果
        /// </summary>
        private NetWorkResult _netResult;

        /// <summary>
        /// 正在发送内容
        /// </summary>
        private bool _isSendCmd;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose call. On the finalizer path other
            // managed objects may already have been collected, so the container is left alone. The
            // null check covers a form whose container was never created.
            if (disposing && (components != null))
            {
                // Disposing the container also disposes every component that was added to it.
                components.Dispose();
            }
            // Runs whether or not the branch above was taken, so the base form's own cleanup
            // happens on both the explicit and the finalizer path.
            base.Dispose(disposing);
        }
    }
}
