/*
 * Static helpers for a config file, local addresses and status images. Loading fills a config
 * object and a per-client status dictionary; saving passes that dictionary to
 * MakeGroupAndClientListInfo to refill the config's ClientInfoList before writing. The other
 * helpers list this host's IPv4 addresses and pick a status image held by FormMain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using Nova.Pluto.PlutoManager.Common;

namespace PlutoManager
{
	/// <summary>
	/// 系统状态设定
	/// </summary>
	public class StaticFunction
	{
		public static bool LoadSystemConfigFile(string loadPath, out PlutoManagerConfigInfo configInfo, out Dictionary<string, ClientStatusInfo> clientStatusDic)
		{
			// Filled by the group/client split but never returned, so the group list is discarded.
			List<string> groupList = null;
			configInfo = null;
			clientStatusDic = null;
			bool bLoad = PlutoManagerConfigFile.LoadAllClientInfo( loadPath, ref configInfo);
			if (bLoad && configInfo != null)
			{
				PlutoClientListInfo.GetGroupAndClientListInfo(configInfo.GroupNameList,configInfo.ClientInfoList, ref groupList, ref clientStatusDic);					
				return true;
			}
			else
			{
				// On failure both out values become empty objects rather than null, so callers can
				// use them even when false is returned.
				configInfo = new PlutoManagerConfigInfo();
				clientStatusDic = new Dictionary<string, ClientStatusInfo>();
				return false;
			}
		}
		public static bool SaveSystemConfigFile(string savePath,PlutoManagerConfigInfo configInfo, Dictionary<string, ClientStatusInfo> clientStatusDic)
		{
			if (configInfo == null)
			{
				// A null config is replaced by an empty one, so the client list is still rebuilt
				// and the file is still written.
				configInfo = new PlutoManagerConfigInfo();
			}

			PlutoClientListInfo.MakeGroupAndClientListInfo(clientStatusDic,ref configInfo.ClientInfoList);
			
			bool bSave = PlutoManagerConfigFile.SaveAllClientInfo(savePath,configInfo);
			if(bSave)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

        public static void GetAvaliableIPAddress(ref List<string> ipArray)
        {
            // The caller's list is reused and emptied; a null list is replaced by a new one
            // through the ref.
            if (ipArray != null)
            {
                ipArray.Clear();
            }
            else
            {
                ipArray = new List<string>();
            }

            IPAddress[] ipArr = Dns.GetHostAddresses(Dns.GetHostName());
            string ipstr;
            string[] ipPartArr;
            int tmp;
            foreach (IPAddress ip in ipArr)
            {
                ipstr = ip.ToString();
                ipPartArr = ipstr.Split('.');
                if (ipPartArr.Length == 4)
                {
                    if (int.TryParse(ipPartArr[0], out tmp) && int.TryParse(ipPartArr[1], out tmp)
                        && int.TryParse(ipPartArr[2], out tmp) && int.TryParse(ipPartArr[3], out tmp))
                    {
                        ipArray.Add(ipstr);
                    }
                }
            }
        }

        public static System.Drawing.Image GetStatusImage(ClientStatusType statusType)
        {
            // Online, NotAuthorize and UDPSearched each have their own image; any other status
            // falls back to the offline image.
            if (statusType == ClientStatusType.Online)
                return FormMain.OnLineImage;
            else if (statusType == ClientStatusType.NotAuthorize)
                return FormMain.NotAuthorizeImage;
            else if (statusType == ClientStatusType.UDPSearched)
                return FormMain.UDPSearchedImage;
            else
                return FormMain.OffLineImage;
        }
	

	}
}
