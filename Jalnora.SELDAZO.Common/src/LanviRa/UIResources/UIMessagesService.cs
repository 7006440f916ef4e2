using System.Globalization;
using System.Resources;

namespace LanviRa.UIResources
{
	/// <summary>
	/// Serves the UI texts by key for the current UI culture. A key with no text gives null.
	/// </summary>
	public static class UIMessagesService
	{
		private static readonly ResourceManager s_resourceManager = new ResourceManager("LanviRa.UIResources.UIMessages", typeof(UIMessagesService).Assembly);

		public static string GetString(string key)
		{
			return s_resourceManager.GetString(key, CultureInfo.CurrentUICulture);
		}
	}
}
