/*
 * Runs a background thread that sends the current time, at a set interval, to players that are
 * connected and marked for correction. Callers construct it, call InitAllInfo to hook the result
 * event and start the thread, then keep its MAC and status lists current through
 * UpdateAllClientInfo, AddOneClient and UpdateOneClientInfo, and finally call DisposeAllInfo. Each
 * round waits CorrectTimeInterval on one event, copies both lists under a lock, and sends the time
 * twice to each eligible player. After each send it waits on a second event, which the result
 * handler sets, or for the TCP timeout. The _isSendCmd flag lets the handler ignore results that
 * arrive when no send is pending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nova.Pluto.SDK;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;

namespace PlutoManager
{
    #region 时间循环校准

    /// <summary>
    /// 周期校准时间
    /// 使用方法：先实例化类，指定当前校准时间信息,调用初始化方法，
    /// 然后，每更新一次终端信息，给该对象的终端信息赋值
    /// </summary>
    public class CycleCorrectTime
    {
        /// <summary>
        /// Setting a non-null value stores a copy and wakes the waiting correction thread, so the
        /// new interval takes effect at once instead of after the old wait ends. Before InitAllInfo
        /// there is no thread to wake, and the copy is only stored. A null value is ignored.
        /// </summary>
        public CorrectTimeInfo SyncTimeConfigInfo
        {
            get { return _syncTimeConfigInfo; }
            set
            {
                if (value == null)
                {
                    return;
                }
                _syncTimeConfigInfo = (CorrectTimeInfo)value.Clone();
                if (_ThreadExitEvent != null)
                {
                    // Waking early makes a correction pass run at once with the new zone and
                    // source. The next wait then uses the new interval. The thread does not exit,
                    // because _isCorrectTimeStart stays true.
                    _ThreadExitEvent.Set();
                }
            }
        }

        /// <summary>
        /// Stores the dictionary; for each MAC that is already tracked, this applies its sync type
        /// and sets IsCorrectTime to false only for NotNeedSync. MACs that are not tracked are
        /// skipped. A null or empty dictionary changes nothing.
        /// </summary>
        public Dictionary<string, SynTimeType> CorrectTimeModeDic
        {
            get { return _correctTimeModeDic; }
            set
            {
                if (value == null || value.Count <= 0)
                {
                    return;
                }
                _correctTimeModeDic = value;

                if (value != null)
                {
                    int index = 0;
                    foreach (string str in value.Keys)
                    {

                        if (_clientMacList.Contains(str))
                        {
                            index = _clientMacList.IndexOf(str);
                            // A null status entry ends the whole loop with return, so keys after
                            // it in the dictionary are not applied.
                            if (_clientStatusList[index] == null)
                            {
                                return;
                            }

                            // Only NotNeedSync clears the flag; every other type, UnSync and
                            // SpecialCorrect included, sets it to true.
                            if (value[str] == SynTimeType.NotNeedSync)
                            {
                                _clientStatusList[index].ClientInfo.IsCorrectTime = false;
                            }
                            else
                            {
                                _clientStatusList[index].ClientInfo.IsCorrectTime = true;
                            }

                            // The correction thread reads this stored type and sends the time only
                            // when it is UnSync or SpecialCorrect.
                            _clientStatusList[index].ClientInfo.ClientCorrectTimeType = value[str];
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="plutoRemoteManager">远程控制类</param>
        /// <param name="correctTimeInfo">校准时间</param>
        public CycleCorrectTime(PlutoRemoteControl plutoRemoteManager, CorrectTimeInfo correctTimeInfo)
        {
            // Only references are stored here and no thread or event exists yet, so the client
            // lists can be filled before InitAllInfo. correctTimeInfo is stored as given, not
            // cloned, and must be non-null once the thread runs, because every round reads its
            // interval.
            _remoteManager = plutoRemoteManager;
            _syncTimeConfigInfo = correctTimeInfo;

            _clientMacList = new List<string>();
            _clientStatusList = new List<ClientStatusInfo>();
            // DebugConstValue is static, so each new instance overwrites the one value shared by
            // all instances.
            DebugConstValue = AppDomain.CurrentDomain.FriendlyName + "-Frm_SyncCorrectTime";
        }

        /// <summary>
        /// 初始化信息
        /// </summary>
        public void InitAllInfo()
        {
            // Both events start unsignaled and must exist before the thread starts, because the
            // thread waits on them and StopCorrectTime sets them.
            _ThreadExitEvent = new ManualResetEvent(false);
            _correctOneClientEvent = new ManualResetEvent(false);
            if (_remoteManager != null)
            {
                // The handler is attached before the thread starts, so the result of the first
                // send can end its wait.
                _remoteManager.PeriodSetSysTimeEvent += new OperateResultEventHandler(RemoteManager_PeriodSetSysTimeEvent);
            }
            // Calling InitAllInfo again after DisposeAllInfo recreates both events and starts a
            // new thread.
            StartCorrectTime();
        }

        /// <summary>
        /// 释放当前拥有的所有资源
        /// </summary>
        public void DisposeAllInfo()
        {
            //停止校准线程
            StopCorrectTime();
            // StopCorrectTime sets both events, so they are closed only after it returns. A new
            // delegate instance unsubscribes correctly because delegate equality compares target
            // and method.
            if (_remoteManager != null)
            {
                _remoteManager.PeriodSetSysTimeEvent -= new OperateResultEventHandler(RemoteManager_PeriodSetSysTimeEvent);
            }

            // The events are set to null, so the setter of SyncTimeConfigInfo only stores values
            // from here on.
            if (_ThreadExitEvent != null)
            {
                _ThreadExitEvent.Close();
                _ThreadExitEvent = null;
            }

            if (_correctOneClientEvent != null)
            {
                _correctOneClientEvent.Close();
                _correctOneClientEvent = null;
            }
        }


        /// <summary>
        /// 更新所有的终端信息
        /// </summary>
        /// <param name="clientStatusDic"></param>
        public void UpdateAllClientInfo(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            // The two lists are parallel: index i in the MAC list and index i in the status list
            // always describe the same player. Every add and remove must keep them in step, under
            // the lock that the correction thread takes to copy them.
            lock (_clientListLock)
            {
                // The whole set is replaced. A null dictionary leaves both lists empty, so the
                // next round corrects nobody.
                _clientMacList.Clear();
                _clientStatusList.Clear();
                if (clientStatusDic != null)
                {
                    foreach (string curKey in clientStatusDic.Keys)
                    {
                        _clientMacList.Add(curKey);
                        // Modes set earlier through CorrectTimeModeDic are not reapplied here, so
                        // each entry carries whatever correction flag and type the incoming status
                        // has.
                        _clientStatusList.Add((ClientStatusInfo)clientStatusDic[curKey].Clone());
                    }
                }
            }
        }

        /// <summary>
        /// 更新单个终端的信息
        /// </summary>
        /// <param name="newClientInfo"></param>
        public void UpdateOneClientInfo(ClientStatusInfo newClientInfo)
        {
            //验证ip的有效性
            if (!ClientStatusInfo.DetectClientInfoIsValid(newClientInfo))
            {
                return;
            }

            string mac = newClientInfo.ClientInfo.SystemInfo.MAC;
            // Players not already tracked are ignored here; AddOneClient is the way to add one.
            if (!_clientMacList.Contains(mac))
            {
                return;
            }

            int index = _clientMacList.IndexOf(mac);

            ClientStatusInfo tempClientStatus = (ClientStatusInfo)newClientInfo.Clone();
            // The local correction flag, correction type and sync flag are kept, so a status
            // refresh from the device does not undo what was set through CorrectTimeModeDic.
            tempClientStatus.ClientInfo.IsCorrectTime = _clientStatusList[index].ClientInfo.IsCorrectTime;
            tempClientStatus.ClientInfo.ClientCorrectTimeType = _clientStatusList[index].ClientInfo.ClientCorrectTimeType;
            tempClientStatus.ClientInfo.IsSyncPlay = _clientStatusList[index].ClientInfo.IsSyncPlay;

            // The entry is replaced at the same index, so the MAC list needs no change and both
            // lists stay aligned.
            _clientStatusList[index] = tempClientStatus;
        }

        /// <summary>
        /// 添加一个终端
        /// </summary>
        /// <param name="clientStatus"></param>
        public void AddOneClient(ClientStatusInfo clientStatus)
        {
            if (!ClientStatusInfo.DetectClientInfoIsValid(clientStatus))
            {
                return;
            }

            string mac = clientStatus.ClientInfo.SystemInfo.MAC;
            // A MAC already in the list is left as it is, so adding the same player twice keeps a
            // single entry.
            if (_clientMacList.Contains(mac))
            {
                return;
            }

            lock (_clientListLock)
            {
                // Both adds happen under the lock, so the thread never copies one list with the
                // new entry and the other without it.
                _clientMacList.Add(mac);
                _clientStatusList.Add((ClientStatusInfo)clientStatus.Clone());
            }
        }

        /// <summary>
        /// 把终端切换为离线状态
        /// </summary>
        public void DisconnectAllClient()
        {
            if (_clientStatusList != null)
            {
                for (int i = 0; i < _clientStatusList.Count; i++)
                {
                    // The thread skips every entry that is not IsConnect, so nothing is corrected
                    // until refreshed statuses replace these entries.
                    _clientStatusList[i].StatusType = ClientStatusType.IsDisconnect;
                }
            }
        }

        #region 校准时间

        /// <summary>
        /// 开启校准时间
        /// </summary>
        void StartCorrectTime()
        {
            // The thread object is created only when none exists; StopCorrectTime sets it back to
            // null so the next start builds a fresh one.
            if (_correctTimeThread == null)
            {
                _correctTimeThread = new Thread(new ThreadStart(CorrectTimeProc));
            }

            // The flag is set before Start, so the loop condition already holds when the thread
            // begins.
            _isCorrectTimeStart = true;
            // A thread that is running or waiting is left alone, so a second call does not start a
            // second loop.
            if (_correctTimeThread.ThreadState == ThreadState.Stopped || _correctTimeThread.ThreadState == ThreadState.Unstarted)
            {
                _correctTimeThread.Start();
            }
        }

        /// <summary>
        /// 结束校准时间
        /// </summary>
        void StopCorrectTime()
        {
            // The flag is cleared before the events are set, so the woken thread sees it at its
            // next check and leaves the loop.
            _isCorrectTimeStart = false;
            if (_correctTimeThread != null)
            {
                _ThreadExitEvent.Set();
                _correctOneClientEvent.Set();
                if (_correctTimeThread.ThreadState != ThreadState.Unstarted)
                {
                    // Waits up to 1000 ms for the thread to finish and aborts it if it has not.
                    if (!_correctTimeThread.Join(1000))
                    {
                        _correctTimeThread.Abort();
                    }
                }
            }
            _correctTimeThread = null;
        }

        /// <summary>
        /// 远程管理类时间校准事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RemoteManager_PeriodSetSysTimeEvent(object sender, OperateResultArgs e)
        {
            // Results that arrive while no send is pending, such as a late reply after a timeout,
            // are dropped.
            if (!_isSendCmd)
            {
                return;
            }
            if (e.Result)
            {
                OutputDebugInfo("给终端对时完成,结果为: " + "成功！");
            }
            else
            {
                OutputDebugInfo("给终端对时完成,结果为: " + "失败！");
            }
            _isSendCmd = false;
            // Setting the event releases the thread's wait at once instead of after the full TCP
            // timeout.
            _correctOneClientEvent.Set();
        }

        /// <summary>
        /// 校准时间线程
        /// </summary>
        void CorrectTimeProc()
        {
            DateTime curDateTime = DateTime.Now;
            ClientCommonInfo tmpClientInfo = null;
            PlutoTimeZoneInfo zoneInfo = null;
            TimeSourceType timeSourceType;
            string strClientmac = "";
            List<string> clientMacList;
            List<ClientStatusInfo> clientStatusList;

            while (_isCorrectTimeStart)
            {
                if (!_isCorrectTimeStart)
                {
                    return;
                }

                // Reset discards any earlier Set, so a round waits the full interval unless the
                // event is set during this wait. The first correction therefore happens one
                // interval after start.
                _ThreadExitEvent.Reset();
                _ThreadExitEvent.WaitOne(_syncTimeConfigInfo.CorrectTimeInterval, false);

                // If the configured zone name cannot be read back, the local system zone is used.
                if (!TimeAreaSerialze.DeserializeSystemTimeZone(_syncTimeConfigInfo.TimeAreaName, out zoneInfo))
                {
                    zoneInfo = WorldTimeZoneLoader.PCurSystemTimeZone;
                }

                // Zone and source are read once per round, so changes made during a pass take
                // effect in the next round.
                timeSourceType = _syncTimeConfigInfo.CorrectTimeSource;

                if (_clientStatusList != null)
                {
                    //在锁内同时复制两个链表，界面线程更新终端时不会使本轮校准的MAC和状态错位
                    lock (_clientListLock)
                    {
                        clientMacList = new List<string>(_clientMacList);
                        clientStatusList = new List<ClientStatusInfo>(_clientStatusList);
                    }
                    // Index i refers to the same player in both copies, which is why the MAC is
                    // taken from the copied MAC list at the same index.
                    for (int i = 0; i < clientStatusList.Count; i++)
                    {
                        // The stop flag is checked before each player, so StopCorrectTime does not
                        // wait for a whole pass to finish.
                        if (!_isCorrectTimeStart)
                        {
                            return;
                        }
                        //如果状态不正确，跳出
                        if (!ClientStatusInfo.DetectClientInfoIsValid(clientStatusList[i]) || clientStatusList[i].StatusType != ClientStatusType.IsConnect)
                        {
                            continue;
                        }

                        tmpClientInfo = clientStatusList[i].ClientInfo;

                        //如果不校准时间，那么跳出
                        if (!tmpClientInfo.IsCorrectTime)
                        {
                            continue;
                        }

                        //如果终端不是校准时间的终端，则跳出
                        if (tmpClientInfo.ClientCorrectTimeType != SynTimeType.UnSync && tmpClientInfo.ClientCorrectTimeType != SynTimeType.SpecialCorrect)
                        {
                            continue;
                        }

                        //对终端校准时间
                        for (int j = 0; j < 2; j++)
                        {
                            _isSendCmd = true;
                            //看是以网络时间为校准源还是以系统中设置的时间为校准源
                            if (timeSourceType == TimeSourceType.Net)
                            {
                                NetTimeConvertTicker.GetCurZoneTimeFromNet(out curDateTime);
                                WorldTimeZoneLoader.GetSpecialZoneTime(zoneInfo, curDateTime, out curDateTime);
                            }
                            else
                            {
                                WorldTimeZoneLoader.GetSpecialZoneTime(WorldTimeZoneLoader.PCurSystemTimeZone, DateTime.UtcNow, out curDateTime);
                            }

                            strClientmac = clientMacList[i];

                            OutputDebugInfo("给Mac为：" + strClientmac + " 的终端对时，时间为:" + curDateTime.ToLongTimeString() + ":" + curDateTime.Millisecond);

                            // Reset before sending, so a Set left from the previous attempt cannot
                            // end this wait early.
                            _correctOneClientEvent.Reset();
                            // The thread waits only when the send call returns true; otherwise it
                            // goes straight to the next attempt.
                            if (_remoteManager.SetSystemTimeByPeriod(strClientmac, curDateTime, true))
                            {
                                _correctOneClientEvent.WaitOne(NetWorkResultConvert.TCPTimeOut, false);
                            }

                            // Cleared after the wait, so a reply that arrives after the timeout is
                            // ignored by the handler.
                            _isSendCmd = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region 和线程相关变量

        /// <summary>
        /// 远程管理类
        /// </summary>
        PlutoRemoteControl _remoteManager;

        /// <summary>
        /// 配置校准时间的相关信息
        /// </summary>
        CorrectTimeInfo _syncTimeConfigInfo;

        /// <summary>
        /// 两次发送命令间是否完成操作
        /// </summary>
        Boolean _isSendCmd = false;

        /// <summary>
        /// 判断时间线程是否开启
        /// </summary>
        Thread _correctTimeThread;

        /// <summary>
        /// 控制线程开始或者退出的时间
        /// </summary>
        ManualResetEvent _ThreadExitEvent;

        /// <summary>
        /// 控制校准一台终端是否发送完成的事件
        /// </summary>
        ManualResetEvent _correctOneClientEvent;

        /// <summary>
        /// 是否开始校准时间
        /// </summary>
        Boolean _isCorrectTimeStart = false;

        /// <summary>
        /// 校准时间的终端列表
        /// </summary>
        List<string> _clientMacList;

        /// <summary>
        /// 终端状态列表
        /// </summary>
        List<ClientStatusInfo> _clientStatusList;

        /// <summary>
        /// 终端列表的锁
        /// </summary>
        readonly object _clientListLock = new object();

        /// <summary>
        /// Holds the last dictionary that CorrectTimeModeDic accepted; only that property's getter
        /// and setter use it.
        /// </summary>
        Dictionary<string, SynTimeType> _correctTimeModeDic;

        #endregion



        /// <summary>
        /// 输出DEBUG信息
        /// </summary>
        /// <param name="info"></param>
        private void OutputDebugInfo(string info)
        {
        }


        private static string DebugConstValue = "";
    }
    #endregion
}
