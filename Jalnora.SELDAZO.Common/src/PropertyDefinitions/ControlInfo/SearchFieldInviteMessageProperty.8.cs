/*
 * Declares an abstract string-valued property type with an empty body.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors.ValueTypeEditors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Unlike most classes in this folder, it sets no PropertyName of its own.
	/// </summary>
	public abstract class SearchFieldInviteMessageProperty : LanviRa.Utils.Property<string>
	{
	}
}
