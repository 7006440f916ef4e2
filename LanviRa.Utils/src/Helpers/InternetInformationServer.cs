/*
 * Reports which Windows account the IIS application pool named DefaultAppPool runs under, read
 * through Microsoft.Web.Administration. The result is null when that pool is absent, its identity
 * type matches no case, or an exception occurs.
 */
using System.Web;
using Microsoft.Web.Administration;

namespace LanviRa.Utils.Helpers
{
	public static class InternetInformationServer
	{

		public static string IISUser()
		{
			string iisUser = null;
			// Any exception thrown below is swallowed, so callers get null rather than an error.
			try
			{
				var serverManager = new Microsoft.Web.Administration.ServerManager();
				Microsoft.Web.Administration.ApplicationPool appPool = null;
				foreach (var tmpAppPool in serverManager.ApplicationPools)
				{
					if (tmpAppPool.Name == "DefaultAppPool")
					{
						appPool = tmpAppPool;
						break;
					}
				}
				if (appPool != null)
				{
					switch (appPool.ProcessModel.IdentityType)
					{
						case Microsoft.Web.Administration.ProcessModelIdentityType.NetworkService:
							iisUser = @"NT AUTHORITY\NETWORK SERVICE";
							break;
						case Microsoft.Web.Administration.ProcessModelIdentityType.LocalService:
							iisUser = @"NT AUTHORITY\LOCAL SERVICE";
							break;
						case Microsoft.Web.Administration.ProcessModelIdentityType.LocalSystem:
							iisUser = @"NT AUTHORITY\SYSTEM";
							break;
						case Microsoft.Web.Administration.ProcessModelIdentityType.SpecificUser:
							//Get the userName configured in the Application Pool
							iisUser = (string)appPool.ChildElements["processModel"]?.Attributes["userName"]?.Value;
							break;
						case Microsoft.Web.Administration.ProcessModelIdentityType.ApplicationPoolIdentity:
							// The result is IIS AppPool\DefaultAppPool, since only that pool is
							// ever selected.
							iisUser = @"IIS AppPool\" + appPool.Name;
							break;
					}
				}
			}
			catch
			{

			}
			return iisUser;
		}
	}
}
