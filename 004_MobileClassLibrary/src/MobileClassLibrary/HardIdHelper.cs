/*
 * Builds a machine identifier from three parts queried through WMI: the first network adapter's
 * MAC address, the first processor's ProcessorId and the first disk drive's model. Each part
 * becomes an empty string when nothing is found, so the result can be shorter on some machines.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MobileClassLibrary
{
	/// <summary>
	/// HardIdHelper 的摘要说明
	/// </summary>
	public class HardIdHelper
	{
		public string GetHardId()
		{
			// The parts are joined with no separator, in MAC, CPU, disk order; changing the order
			// changes every identifier produced.
			return GetNicMAC(0) + GetCpuInfo() + GetHardDiskId();
		}
		private string GetNicMAC(int index)
		{
			NetworkInterface[] netAdapters = NetworkInterface.GetAllNetworkInterfaces();

			// An index outside the adapter list gives "" instead of throwing.
			if (index < 0 || index >= netAdapters.Length)
				return "";
			else
			{
				string strMac = netAdapters[index].GetPhysicalAddress().ToString();
				return strMac;
			}
		}

		// 获取CPU序列号代码     
		private string GetCpuInfo()
		{
			string cpuInfo = "";
			ManagementClass cimobject = new ManagementClass("Win32_Processor");
			ManagementObjectCollection moc = cimobject.GetInstances();
			foreach (ManagementObject mo in moc)
			{
				cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
				return cpuInfo.ToString();
			}
			return "";
		}

		//获取硬盘ID 
		private string GetHardDiskId()
		{
			ManagementClass mc = new ManagementClass("Win32_DiskDrive");
			ManagementObjectCollection moc = mc.GetInstances();
			foreach (ManagementObject mo in moc)
			{
				return (string)mo.Properties["Model"].Value;
			}
			return "";
		}
	}
}
