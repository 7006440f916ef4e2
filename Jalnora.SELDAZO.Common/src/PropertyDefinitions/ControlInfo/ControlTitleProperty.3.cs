/*
 * Holds one ControlTitleProperty, built by the static constructor, so every read of Instance
 * returns that same string-valued property object.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class ControlTitleProperty : Property<string>
	{
		private static readonly ControlTitleProperty instance;

		public static ControlTitleProperty Instance { get { return instance; } }
		static ControlTitleProperty()
		{
			instance = new ControlTitleProperty();
		}
	}
}
