// Stand-in for Unity's SystemInfo: this machine's id (/etc/machine-id) and model; there is no
// graphics device, so its vendor id is 0.
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string s_szDeviceUniqueIdentifier;
		private static string s_szDeviceModel;

		/// /etc/machine-id; without it, 32 hex digits made from the machine's name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_szDeviceUniqueIdentifier == null)
				{
					string szId = szReadLine("/etc/machine-id");
					if (string.IsNullOrEmpty(szId))
					{
						using (MD5 md5 = MD5.Create())
						{
							StringBuilder sb = new StringBuilder();
							foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(System.Environment.MachineName)))
								sb.Append(b.ToString("x2"));
							szId = sb.ToString();
						}
					}
					s_szDeviceUniqueIdentifier = szId;
				}
				return s_szDeviceUniqueIdentifier;
			}
		}

		/// The machine's product name where the OS gives it, else the OS description.
		public static string deviceModel
		{
			get
			{
				if (s_szDeviceModel == null)
				{
					string szModel = szReadLine("/sys/devices/virtual/dmi/id/product_name");
					s_szDeviceModel = string.IsNullOrEmpty(szModel) ? RuntimeInformation.OSDescription.Trim() : szModel;
				}
				return s_szDeviceModel;
			}
		}

		public static int graphicsDeviceVendorID { get { return 0; } }

		private static string szReadLine(string szPath)
		{
			try
			{
				return File.Exists(szPath) ? File.ReadAllText(szPath).Trim() : null;
			}
			catch (IOException)
			{
				return null;
			}
			catch (System.UnauthorizedAccessException)
			{
				return null;
			}
		}
	}
}
