/*
 * Holds the main form's module plumbing: it sets the color picker palette, starts server
 * reconfiguration on a background delegate, saves the client config file, reads and compares the
 * stored authorization password, and adds firewall exceptions for the running executable. It also
 * keeps every open child module form in step with the shared _clientStatusDic. Each client change
 * fans out the same way: the three user controls on the main form are always told, then each child
 * form that exists and is not disposed. HideOtherModules keeps one module and closes the rest,
 * while CloseAllModules stops at the first form that refuses to close. The fan-out methods skip
 * any module form that is still null, so a module only gets updates after its Init method (such as
 * InitClientManagerFrm) has created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;

using System.Xml.Serialization;

using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;

using Nova.Pluto.PlutoManager.Control;

using Nova.Systems.Firewall;
using Nova.Security;
using Nova.Windows.Forms;

using Nova.Pluto.Key;


using ColorButton;

namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        /// <summary>
        /// Builds the palette offered by the color picker buttons and hands it to ColorPanel in
        /// array order, so the order here is the order the swatches are passed on.
        /// </summary>
        private void InitColorButton()
        {
            Color[] DefaultChooseColor = new Color[]{ Color.FromArgb(255, 255, 255),Color.FromArgb(132, 132, 132),Color.FromArgb(0, 0, 0), Color.FromArgb(255, 132, 197), Color.FromArgb(255, 0, 132),
Color.FromArgb(255, 0, 0), Color.FromArgb(255, 132, 132), Color.FromArgb(255, 132, 0), Color.FromArgb(255, 197, 132), Color.FromArgb(255, 197, 0), Color.FromArgb(132, 132, 132),
Color.FromArgb(197, 99, 148), Color.FromArgb(197, 0, 99), Color.FromArgb(197, 0, 0),Color.FromArgb(197, 99, 99), Color.FromArgb(197, 99, 0), Color.FromArgb(197, 148, 99), Color.FromArgb(197, 148, 0),
Color.FromArgb(132, 66, 99), Color.FromArgb(132, 0, 66), Color.FromArgb(132, 0, 0), Color.FromArgb(132, 66, 66), Color.FromArgb(132, 66, 0), Color.FromArgb(132, 99, 66), Color.FromArgb(132, 99, 0),
Color.FromArgb(255, 255, 0), Color.FromArgb(255, 255, 132),Color.FromArgb(197, 255, 0),Color.FromArgb(197, 255, 132),Color.FromArgb(132, 255, 0),Color.FromArgb(0, 255, 0), Color.FromArgb(132, 255, 132),
Color.FromArgb(0, 255, 132), Color.FromArgb(197, 197, 0), Color.FromArgb(197, 197, 99), Color.FromArgb(148, 197, 0), Color.FromArgb(148, 197, 99), Color.FromArgb(99, 197, 0),
Color.FromArgb(0, 197, 0), Color.FromArgb(99, 197, 99), Color.FromArgb(0, 197, 99), Color.FromArgb(132, 132, 0), Color.FromArgb(132, 132, 66), Color.FromArgb(99, 132, 0), Color.FromArgb(99, 132, 66),
Color.FromArgb(66, 132, 0), Color.FromArgb(0, 132, 0), Color.FromArgb(66, 132, 66), Color.FromArgb(0, 132, 66), Color.FromArgb(132, 255, 197), Color.FromArgb(0, 255, 197), Color.FromArgb(0, 255, 255),
Color.FromArgb(132, 255, 255), Color.FromArgb(0, 197, 255), Color.FromArgb(132, 197, 255), Color.FromArgb(0, 132, 255), Color.FromArgb(0, 0, 255), Color.FromArgb(99, 197, 148), Color.FromArgb(0, 197, 148),
Color.FromArgb(0, 197, 197), Color.FromArgb(99, 197, 197), Color.FromArgb(0, 148, 197), Color.FromArgb(99, 148, 197), Color.FromArgb(0, 99, 197), Color.FromArgb(0, 0, 197), Color.FromArgb(66, 132, 99),
Color.FromArgb(0, 132, 99), Color.FromArgb(0, 132, 132), Color.FromArgb(66, 132, 132), Color.FromArgb(0, 99, 132), Color.FromArgb(66, 99, 132), Color.FromArgb(0, 66, 132), Color.FromArgb(0, 0, 132),
Color.FromArgb(132, 132, 255), Color.FromArgb(132, 0, 255), Color.FromArgb(197, 132, 255), Color.FromArgb(197, 0, 255), Color.FromArgb(255, 0, 255), Color.FromArgb(255, 132, 255), Color.FromArgb(255, 0, 197),
Color.FromArgb(99, 99, 197), Color.FromArgb(99, 0, 197), Color.FromArgb(148, 99, 197), Color.FromArgb(148, 0, 197), Color.FromArgb(197, 99, 197), Color.FromArgb(197, 99, 197), Color.FromArgb(197, 0, 148),
Color.FromArgb(66, 66, 132), Color.FromArgb(66, 0, 132), Color.FromArgb(99, 66, 132), Color.FromArgb(99, 0, 132), Color.FromArgb(132, 0, 132), Color.FromArgb(132, 66, 132),
Color.FromArgb(132, 0, 99)};
            // The palette is set through the ColorButton type rather than through a button
            // instance on this form.
            ColorButton.ColorButton.ColorPanel.SetDefaultChooseColor(DefaultChooseColor);
        }

        /// <summary>
        /// Starts reconfiguring ports and IP addresses from the given server list without blocking
        /// the UI thread.
        /// </summary>
        private void ReConfigServerInfo(List<Nova.Pluto.SDK.ServerParameter> curServerInfoList)
        {
            // _isInitServer makes this a one-shot call: later calls return at once while the flag
            // stays set, and nothing in this method clears it.
            if (_isInitServer)
            {
                return;
            }
            // The flag is set before the async work starts, so a second call made while
            // ChangPortAndIP is still running is ignored.
            _isInitServer = true;
            // The progress notice is shown only when the form can take focus, for example not
            // while it is hidden.
            if (this.CanFocus)
            {
                // The localized text is looked up in LangHashTable by key, and the Chinese string
                // is the fallback when the key is absent.
                string tempStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "IsInitConnectInfo", "正在初始化信息,请等待...");
                NoticePercentProcess.ProcessFormEnable(this, true, tempStr);
            }
            // BeginInvoke runs ChangPortAndIP on a thread pool thread with the list and true. No
            // callback or EndInvoke is wired, so the result and any exception are not collected
            // here.
            ChangePortAndIPDele changePortAndIP = new ChangePortAndIPDele(ChangPortAndIP);
            changePortAndIP.BeginInvoke(curServerInfoList, true, null, null);
        }

        /// <summary>
        /// Writes _curConfigInfo to _configFilePath. On failure it warns the user in a top-most
        /// message box and returns false, so callers can abort whatever depended on the save.
        /// </summary>
        private bool SaveConfigFile()
        {
            if (!PlutoManagerConfigFile.SaveAllClientInfo(_configFilePath, _curConfigInfo))
            {
                string tempStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SaveInfoFailed", "保存信息失败!");
                CustomMessageBox.ShowTopMostCustomMessageBox(this, tempStr, "", MessageBoxButtons.OK, MessageBoxIconType.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers the running executable with the firewall through FwAuthorizedHelper and allows
        /// inbound echo requests. exePath is the domain's friendly name, usually the exe file name,
        /// and Path.GetFullPath resolves it against the current working directory, not the
        /// application folder.
        /// </summary>
        private void InitNetAuthorized()
        {
            FwAuthorizedHelper fwAuthorized = new FwAuthorizedHelper();
            string exePath = AppDomain.CurrentDomain.FriendlyName;
            string procName = Path.GetFullPath(exePath);
            fwAuthorized.FwAuthorized(exePath, procName);
            fwAuthorized.AllowInboundEchoRequest(true);
            fwAuthorized.ExceptionsNotAllowed(false);
        }

        /// <summary>
        /// Fills authorizeInfo from the encrypted authorization file and returns whether decryption
        /// succeeded. The out value is always assigned first, so callers get a usable record even
        /// when false is returned.
        /// </summary>
        private bool GetAuthorizeInfo(out AuthorizeInfo authorizeInfo)
        {
            authorizeInfo = new AuthorizeInfo();
            authorizeInfo.IsGetInfoSucceed = true;
            // Password is preset here so it has a defined value on every return path, including
            // the early return when the folder is missing.
            authorizeInfo.Password = "";//如果获取失败就初始化为全空密码
            // If the authorization config folder does not exist, the file is not read and false is
            // returned with the preset values.
            if (!Directory.Exists(Nova.Pluto.PlutoManager.Common.ConstInfo.AUTHORIZEPASSWORD_CONFIGFOLDER))
            {
                return false;
            }

            // DecryptPasswordFile writes straight into the fields of authorizeInfo, which works
            // because they are fields and not properties.
            if (PlutoKeyFile.DecryptPasswordFile(ConfigFile.AUTHORIZE_CONFIGFile, out authorizeInfo.Password,
                out authorizeInfo.Reserved1, out authorizeInfo.Reserved2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Encrypts password into the authorization file, leaving both reserved values empty. It
        /// returns false without writing if the config folder is missing, or if encryption or
        /// writing fails.
        /// </summary>
        private bool SaveAuthorizePassword(string password)
        {
            if (!Directory.Exists(Nova.Pluto.PlutoManager.Common.ConstInfo.AUTHORIZEPASSWORD_CONFIGFOLDER))
            {
                return false;
            }

            if (PlutoKeyFile.EncryptPasswordToFile(ConfigFile.AUTHORIZE_CONFIGFile, password, "", ""))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rereads the authorization file into _tempAuthorizeInfo and compares it with
        /// _curAuthorizeInfo. The boolean result of GetAuthorizeInfo is not used; only the record
        /// it fills is compared.
        /// </summary>
        private bool DetectAuthorizeInfoIsChanged()
        {
            GetAuthorizeInfo(out _tempAuthorizeInfo);
            // The first two clauses together are true exactly when the two IsGetInfoSucceed flags
            // differ. The third clause catches a changed password, e.g. the current record holds
            // "a" and the file now holds "b".
            if ((_curAuthorizeInfo.IsGetInfoSucceed && !_tempAuthorizeInfo.IsGetInfoSucceed)
                || (!_curAuthorizeInfo.IsGetInfoSucceed && _tempAuthorizeInfo.IsGetInfoSucceed)
                || _curAuthorizeInfo.Password != _tempAuthorizeInfo.Password)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes sure the firewall lets this program work on the network: it adds an app exception,
        /// allows inbound ICMP echo requests, turns on the exception list and turns on
        /// notifications.
        /// </summary>
        private void SetNetFirewall()
        {
            try
            {
                // Unlike InitNetAuthorized, the full path is built from the application base
                // directory, so it does not depend on the current working directory.
                string exePath = AppDomain.CurrentDomain.FriendlyName;
                string workDir = AppDomain.CurrentDomain.BaseDirectory;
                string exeFile = Path.Combine(workDir, exePath);

                // The firewall implementation is chosen by OS version, because the factory returns
                // a different IWindowsFirewall for each Windows type.
                WindowsOSType ostype = WindowsOSVersionGetter.GetCurrentOSVertion();
                IWindowsFirewall firewall = WindowsFirewallFactory.GetWindowsFirewallByOSType(ostype);

                // Each setting is checked before it is changed, so repeated runs only alter what
                // is missing.
                if (!firewall.SpecificAppHasAdd2FirewallException(exePath, exeFile))
                    firewall.AddApp2FirewallException(exePath, exeFile);

                if (!firewall.IsICMPInboundEchoRequestEnabled())
                    firewall.EnableICMPInboundEchoRequest();

                if (!firewall.IsFirewallExceptionListEnabled())
                    firewall.EnableFirewallExceptionList();

                // Any exception from the OS query or the firewall calls is swallowed, so a
                // firewall failure never stops startup. Settings applied before the failing call
                // stay applied.
                if (!firewall.IsFirewallNotificationEnabled())
                    firewall.EnableFirewallNotification();
            }
            catch (Exception)
            { }
        }

        //隐藏除了当前显示模块外的其它所有模块
        //返回：成功关闭返回true,否则返回false
        private bool HideOtherModules(CurDisplayModule curDisplayModule)
        {
            // returnVar starts true and is ANDed with each closable form's result. Every module is
            // still processed after a refusal. For example, if the play list refuses and the
            // upgrade form accepts, the upgrade form is still disposed and the method returns
            // false.
            bool returnVar = true;
            //终端管理模块
            if (curDisplayModule != CurDisplayModule.ClientManager)
            {
                // The client manager has no close-permission flag here, so it is disposed without
                // asking.
                if (_clientManager != null && !_clientManager.IsDisposed)
                {
                    DisposeClientManagerFrm();
                }
            }
            //节目单编辑模块
            if (curDisplayModule != CurDisplayModule.EditList)
            {
                if (_playListFrm != null && !_playListFrm.IsDisposed)
                {
                    // Close may be cancelled by the form itself, and IsCanCloseFrm reports whether
                    // it went through. The dispose helper runs only when it did, so a refusing
                    // form stays open with its state intact.
                    _playListFrm.Close(); //关闭成功后会自动调用Dispose
                    returnVar = _playListFrm.IsCanCloseFrm && returnVar;
                    if (_playListFrm.IsCanCloseFrm)
                    {
                        DisposePlayProgramEdit();
                    }
                }
            }

            // The single-sign play list follows the same close, check, dispose pattern as the play
            // list editor.
            if (curDisplayModule != CurDisplayModule.SignPlayList)
            {
                if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
                {
                    _signPlayListFrm.Close();
                    returnVar = _signPlayListFrm.IsCanCloseFrm && returnVar;
                    if (_signPlayListFrm.IsCanCloseFrm)
                    {
                        DisposeSignPlayListEdit();
                    }
                }
            }

            //节目单下发模块
            if (curDisplayModule != CurDisplayModule.PublishList)
            {
                // The publish form is disposed directly, without a close check.
                if (_publishFrm != null && !_publishFrm.IsDisposed)
                {
                    DisposePublishFrm();
                }
            }

            //节目单控制模块
            if (curDisplayModule != CurDisplayModule.PlayManager)
            {
                if (_playManagement != null && !_playManagement.IsDisposed)
                {
                    // The play management form is disposed directly, without a close check.
                    DisposePlayManagerFrm();
                }
            }

            //产品升级模块
            if (curDisplayModule != CurDisplayModule.UpgradeClient)
            {
                if (_upgradeClient != null && !_upgradeClient.IsDisposed)
                {
                    // Same pattern as the play list, but these forms expose the flag as
                    // IsCanCloseForm.
                    _upgradeClient.Close(); //关闭成功后会自动调用Dispose
                    returnVar = _upgradeClient.IsCanCloseForm && returnVar;
                    if (_upgradeClient.IsCanCloseForm)
                    {
                        DisposeUpgradeFrm();
                    }
                }
            }

            //校时模块
            if (curDisplayModule != CurDisplayModule.SyncCorrectTime)
            {
                if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
                {
                    _correctTimeFrm.Close(); //关闭成功后会自动调用Dispose
                    returnVar = _correctTimeFrm.IsCanCloseForm && returnVar;
                    if (_correctTimeFrm.IsCanCloseForm)
                    {
                        DisposeSyncCorrectConfigFrm();
                    }
                }
            }

            //字库管理模块
            if (curDisplayModule != CurDisplayModule.FontManagement)
            {
                if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
                {
                    _fontManagementFrm.Close(); //关闭成功后会自动调用Dispose
                    returnVar = _fontManagementFrm.IsCanCloseForm && returnVar;
                    if (_fontManagementFrm.IsCanCloseForm)
                    {
                        DisposeFontManagement();
                    }
                }
            }

            //语言管理模块
            if (curDisplayModule != CurDisplayModule.LangManagement)
            {
                if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
                {
                    _langManagementFrm.Close(); //关闭成功后会自动调用Dispose
                    returnVar = _langManagementFrm.IsCanCloseForm && returnVar;
                    if (_langManagementFrm.IsCanCloseForm)
                    {
                        DisposeLangManagement();
                    }
                }
            }

            //终端控制模块
            if(curDisplayModule != CurDisplayModule.ClientControl)
            {
                // The client control form is disposed directly, like the client manager.
                if(_clientControlFrm != null && !_clientControlFrm.IsDisposed)
                {
                    DisposeClientControlFrm();
                }
            }

            // True only if every form that was asked to close accepted.
            return returnVar;
        }

        //关闭所有模块子界面
        //返回：成功关闭返回true,否则返回false
        private bool CloseAllModules()
        {
            //产品升级模块
            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                // Unlike HideOtherModules, this method stops at the first form that refuses. Forms
                // already closed above stay closed, and the dispose helpers below are not reached,
                // so the main form can cancel its own shutdown.
                _upgradeClient.Close(); //关闭成功后会自动调用Dispose
                if (!_upgradeClient.IsCanCloseForm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
            }

            //节目单编辑模块
            if (_playListFrm != null && !_playListFrm.IsDisposed)
            {
                // The order upgrade, play list, sign play list, font, language, correct time sets
                // which form's refusal is seen first. Reordering changes which forms are already
                // closed when a later one refuses.
                _playListFrm.Close(); //播放列表是先Hide，调用Close关闭窗口会执行一次Close，并且关闭窗口会自动调用Dispose
                if (!_playListFrm.IsCanCloseFrm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
            }

            if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
            {
                _signPlayListFrm.Close();
                if (!_signPlayListFrm.IsCanCloseFrm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
            }

            //字库管理模块
            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.Close(); //关闭成功后会自动调用Dispose
                if (!_fontManagementFrm.IsCanCloseForm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
                // Once the font form has agreed to close, its module data is released before the
                // general dispose pass below.
                _fontManagementFrm.DisposeFrmInfo();
            }

            //语言管理模块
            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.Close(); //关闭成功后会自动调用Dispose
                if (!_langManagementFrm.IsCanCloseForm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
                _langManagementFrm.DisposeFrmInfo();
            }

            //校时模块
            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.Close(); //关闭成功后会自动调用Dispose
                if (!_correctTimeFrm.IsCanCloseForm)
                {
                    return false;//如果返回false则不能继续关闭操作
                }
            }

            //节目单下发模块，这个界面只做Show不做其它操作，所以直接关闭
            if (_publishFrm != null)
            {
                _publishFrm.Close();
                _publishFrm.DisposeFrmInfo();
            }

            // Reached only after every closable form agreed. Each dispose helper is called whether
            // or not its form exists.
            DisposeUpgradeFrm();
            DisposeLangManagement();
            DisposeFontManagement();
            DisposePlayProgramEdit();
            DisposeSignPlayListEdit();
            DisposeClientManagerFrm();
            DisposePlayManagerFrm();
            DisposeSyncCorrectConfigFrm();

            // The cycle correct-time object is released here even though it is not one of the
            // module forms above.
            DisposeCycleCorrectTime();
            DisposeClientControlFrm();

            // Last, any remaining forms owned by the main form, such as children shown with
            // Show(parent), are closed and disposed.
            foreach (Form ownedForm in OwnedForms)
            {
                ownedForm.Close();
                ownedForm.Dispose();
            }
            return true;
        }

        //设置子窗体在父窗体显示的中央
        private void SetChildFrmShowCenter(Form parent, Form child)
        {
            // Does nothing if either form is missing or disposed.
            if (parent == null || parent.IsDisposed || child == null || child.IsDisposed)
            {
                return;
            }

            // Positioning happens only on first show. An already visible child keeps its place and
            // is only restored and raised below.
            if (!child.Visible) //如果子窗体不显示则先显示子窗体
            {
                Rectangle screenBounds = Screen.PrimaryScreen.WorkingArea;
                // Centers the child over the parent. For example, a parent at (100, 50) sized
                // 800x600 and a child of 400x300 give left 100 + 200 = 300 and top 50 + 150 = 200.
                int left = parent.Location.X + (parent.Width - child.Width) / 2;
                int top = parent.Location.Y + (parent.Height - child.Height) / 2;
                int width = child.Width;
                int height = child.Height;
                // Clamps against the primary screen's working area (the screen minus the taskbar),
                // not the screen the parent is on.
                if (left < screenBounds.Left)
                {
                    left = screenBounds.Left;
                }
                // A child wider than the working area is pinned to its left edge and shrunk to its
                // width. The height rule below does the same vertically.
                if (child.Width > screenBounds.Right - screenBounds.Left)
                {
                    left = screenBounds.Left;
                    width = screenBounds.Right - screenBounds.Left;
                }
                if (top < screenBounds.Top)
                {
                    top = screenBounds.Top;
                }
                if (child.Height > screenBounds.Bottom - screenBounds.Top)
                {
                    top = screenBounds.Top;
                    height = screenBounds.Bottom - screenBounds.Top;
                }

                // Showing at zero opacity hides the first frame at the default position. Location
                // and Size are set after Show, and then the child is made visible.
                child.Opacity = 0;
                // Passing parent makes the child an owned form, which is what lets CloseAllModules
                // reach it through OwnedForms.
                child.Show(parent); //修改Frm_ClientControl只到显示TaskBar不显示子窗体的问题

                child.Location = new Point(left, top);
                child.Size = new Size(width, height);
                child.Opacity = 1;
            }

            // Restores a minimized child and raises it, whether or not it was just shown.
            if (child.WindowState == FormWindowState.Minimized)
            {
                child.WindowState = FormWindowState.Normal;
            }
            child.BringToFront();
        }

        /// <summary>
        /// Pushes the full client status dictionary to every view. isUpdateChildFrm limits the
        /// refresh to the three main-form controls. isUpdateClientManager additionally gates the
        /// client manager, which also gets the group and sort settings from _curConfigInfo.
        /// </summary>
        private void UpdateAllFrmClientInfo(bool isUpdateChildFrm, bool isUpdateClientManager)
        {
            OutputDebugInfo("UpdateAllFrmClientInfo - 刷新终端信息列表");

            // The main-form controls are always refreshed, before the early return below.
            ServerInfoError_UC.UpdateAllClientInfo(_clientStatusDic);
            SimpleClientInfo_UC.UpdateAllClientInfo(_clientStatusDic);
            ClientListView_UC.UpdateAllClientInfo(_curConfigInfo.GroupNameList, _clientStatusDic);

            if (!isUpdateChildFrm)
            {
                return;
            }

            //终端管理模块刷新终端状态信息
            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                if (isUpdateClientManager)
                {
                    _clientManager.UpdateAllClientInfo(_curConfigInfo.AllClientSortType, _curConfigInfo.GroupNameList,
                                                       _curConfigInfo.ClientSortTypeList, _clientStatusDic);
                }
            }

            if (_playListFrm != null && !_playListFrm.IsDisposed)
            {
                _playListFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
            {
                _signPlayListFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.UpdateAllClientInfo(_clientStatusDic);
            }

            // _cycleCorrectTime is checked only for null, with no IsDisposed test, unlike the
            // forms.
            if (_cycleCorrectTime != null)
            {
                _cycleCorrectTime.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        //断开所有连接信息
        private void DisconnectAllClientInfo()
        {
            OutputDebugInfo("DisconnectAllClientInfo");

            ServerInfoError_UC.DisconnectAllClient();
            SimpleClientInfo_UC.DisconnectAllClient();
            ClientListView_UC.DisconnectAllClient();

            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                _clientManager.DisconnectAllClient();
            }

            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.DisconnectAllClient();
            }

            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.DisconnectAllClient();
            }

            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.DisconnectAllClient();
            }

            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.DisconnectAllClient();
            }

            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.DisconnectAllClient();
            }

            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.DisconnectAllClient();
            }

            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.DisconnectAllClient();
            }

            if (_cycleCorrectTime != null)
            {
                _cycleCorrectTime.DisconnectAllClient();
            }
        }

        //客户端发现新终端
        //isUpdateClientFrm指的是是否刷新终端管理界面的信息
        private void AddOneClientInfo(bool isUpdateClientFrm, ClientStatusInfo clientInfo, bool isSelected)
        {
            ServerInfoError_UC.AddOneClient(clientInfo);
            SimpleClientInfo_UC.AddOneClient(clientInfo);
            ClientListView_UC.AddOneClient(clientInfo);

            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                if (isUpdateClientFrm)
                {
                    _clientManager.AddOneClient(clientInfo, isSelected);
                }
            }

            if (_playListFrm != null && !_playListFrm.IsDisposed)
            {
                _playListFrm.AddOneClient(clientInfo);
            }

            if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
            {
                _signPlayListFrm.AddOneClient(clientInfo);
            }

            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.AddOneClient(clientInfo);
            }

            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.AddOneClient(clientInfo);
            }

            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.AddOneClient(clientInfo);
            }

            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.AddOneClient(clientInfo);
            }

            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.AddOneClient(clientInfo);
            }

            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.AddOneClient(clientInfo);
            }

            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.AddOneClient(clientInfo);
            }

            if (_cycleCorrectTime != null)
            {
                _cycleCorrectTime.AddOneClient(clientInfo);
            }
        }

        //客户端信息有改变
        private void UpdateOneClientStatus(bool isUpdateClientFrm, ClientStatusInfo newClientInfo, bool isAddClient, bool isSelected)
        {
            // The log line reads newClientInfo.ClientInfo.SystemInfo, so that chain must be
            // non-null before this method is called.
            OutputDebugInfo("UpdateOneClientStatus-ClientMac:" + newClientInfo.ClientInfo.SystemInfo.MAC + ", StatusType"
                 + newClientInfo.StatusType.ToString());

            ServerInfoError_UC.UpdateOneClientInfo(newClientInfo);
            SimpleClientInfo_UC.UpdateOneClientInfo(newClientInfo);
            ClientListView_UC.UpdateOneClientInfo(newClientInfo);

            //终端管理模块刷新终端状态信息
            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                if (isUpdateClientFrm)
                {
                    _clientManager.UpdateOneClientInfo(newClientInfo, isAddClient, isSelected);
                }
            }

            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.UpdateOneClientInfo(newClientInfo);
            }

            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.UpdateOneClientInfo(newClientInfo);
            }

            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.UpdateOneClientInfo(newClientInfo);
            }

            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.UpdateOneClientInfo(newClientInfo);
            }

            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.UpdateOneClientInfo(newClientInfo);
            }

            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.UpdateOneClientInfo(newClientInfo);
            }

            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.UpdateOneClientInfo(newClientInfo);
            }

            if (_cycleCorrectTime != null)
            {
                _cycleCorrectTime.UpdateOneClientInfo(newClientInfo);
            }
        }

        /// <summary>
        /// Turns every client marked Searched back to Available, leaving all other statuses as they
        /// are. It then tells the main-form controls and the client manager to do the same.
        /// </summary>
        public void ResetSearchedClientStatus()
        {
            if (_clientStatusDic != null)
            {
                // Only a property of each stored object changes, not the dictionary itself, so
                // iterating Keys while assigning stays valid.
                foreach (string mac in _clientStatusDic.Keys)
                {
                    if (_clientStatusDic[mac].StatusType == ClientStatusType.Searched)
                    {
                        _clientStatusDic[mac].StatusType = ClientStatusType.Available;
                    }
                }
            }

            ServerInfoError_UC.ResetSearchedClientStatus();
            SimpleClientInfo_UC.ResetSearchedClientStatus();
            ClientListView_UC.ResetSearchedClientStatus();
            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                _clientManager.ResetSearchedClientStatus();
            }
        }

        /// <summary>
        /// Creates the client manager form lazily, only when none exists or the previous one was
        /// disposed. This way each new instance gets its handlers subscribed exactly once.
        /// </summary>
        private void InitClientManagerFrm()
        {
            if (_clientManager == null || _clientManager.IsDisposed)
            {
                _clientManager = new Frm_ClientManager();
                // Language and font are applied before the events are wired, so the form is
                // localized before any handler can run.
                _clientManager.UpdateLanguage(LanguageFile.ClientManagementLangFile);
                _clientManager.UpdateFont(CurFont);
                _clientManager.AllClientInfoIsChanged += ClientManager_AllClientInfoIsChanged;
                _clientManager.OneClientInfoIsChanged += clientManager_OneClientInfoIsChanged;
                _clientManager.AddOneEmptyGroup += ClientManager_AddOneGroup;
                _clientManager.AddNetClientNotify += ClientManager_AddNetClientNotify;
                _clientManager.OneGroupSortTypeChanged += ClientManager_OneGroupSortTypeChanged;
                _clientManager.RefreshSelectClientEvent += ClientManager_RefreshSelectClientEvent;
                _clientManager.AddClientEvent += ClientManager_AddClientEvent;
                _clientManager.RenameClientEvent += new RenameClientEventHandler(ClientManager_RenameClientEvent);
            }
        }
    }
}
