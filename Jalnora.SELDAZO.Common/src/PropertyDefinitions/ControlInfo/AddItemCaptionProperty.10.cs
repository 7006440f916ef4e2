/*
 * Declares an abstract string-valued property type that has no members of its own, so all of its
 * behaviour comes from the generic LanviRa.Utils.Property base.
 */
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Editors.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors.ValueTypeEditors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Sets no PropertyName, unlike most sibling classes in this folder.
	/// </summary>
	public abstract class AddItemCaptionProperty : LanviRa.Utils.Property<string>
	{
	}
}
