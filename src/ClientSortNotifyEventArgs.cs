/*
 * Carries one ClientSortType to the handlers of a client sort notification; the constructor fixes
 * the value and the property only reads it.
 */
using System;
using Nova.Pluto.PlutoManager.Common;

namespace PlutoManager
{
    public class ClientSortNotifyEventArgs : EventArgs
    {
        /// <summary>
        /// 排列方式
        /// </summary>
        ClientSortType _sortType;

        /// <summary>
        /// 获取排列方式
        /// </summary>
        public ClientSortType SortType
        {
            get { return _sortType; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sortType"></param>
        public ClientSortNotifyEventArgs(ClientSortType sortType)
        {
            _sortType = sortType;
        }
    }
}
