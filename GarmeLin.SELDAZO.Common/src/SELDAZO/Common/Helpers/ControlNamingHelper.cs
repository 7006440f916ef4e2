/*
 * Hands out successive control names from one base name, counting calls separately for each
 * instance.
 */
namespace GarmeLin.SELDAZO.Common.Helpers
{
	public class ControlNamingHelper
	{
		private int _currentItem;
		private readonly string _baseName; 

		public ControlNamingHelper(string baseName)
		{
			_currentItem = 0;
			_baseName = baseName;
		}

		public string GetControlName()
		{
			if (string.IsNullOrEmpty(_baseName))
			{
				return string.Empty;
			}

			_currentItem++;
			// For example, the base "Grid" yields "Grid", then "Grid2", then "Grid3"; an empty or
			// null base returns an empty string and does not advance the count.
			if (_currentItem == 1)
			{
				return _baseName;
			}
			else
			{
				return _baseName + _currentItem.ToString().Trim();
			}
		}
	}
}
