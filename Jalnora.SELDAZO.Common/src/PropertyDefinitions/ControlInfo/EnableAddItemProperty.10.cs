/*
 * Declares the boolean "EnableAddItem" property as an abstract subclass of the generic property
 * base, adding nothing but its name.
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
	public abstract class EnableAddItemProperty : LanviRa.Utils.Property<bool>
	{
		/// <summary>
		/// Runs once, before the first instance or static member of this class is used, to set the
		/// inherited PropertyName.
		/// </summary>
		static EnableAddItemProperty()
		{
			PropertyName = "EnableAddItem";
		}
	}
}
