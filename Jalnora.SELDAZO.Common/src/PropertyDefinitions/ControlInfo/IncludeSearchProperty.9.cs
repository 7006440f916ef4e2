/*
 * Declares the boolean "IncludeSearch" property; apart from naming it, all of its behaviour comes
 * from the generic property base.
 */
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors.ValueTypeEditors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Design.Properties;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IncludeSearchProperty : LanviRa.Utils.Property<bool>
	{
		/// <summary>
		/// Setting PropertyName in a static constructor ties the name to the type rather than to
		/// any single instance.
		/// </summary>
		static IncludeSearchProperty()
		{
			PropertyName = "IncludeSearch";
		}
	}
}
