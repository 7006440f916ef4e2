/*
 * Declares an abstract boolean property type with no members and no PropertyName of its own.
 */
using System.Drawing.Design;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// All of its behaviour comes from the generic base.
	/// </summary>
	public abstract class SortDescriptionsProperty : LanviRa.Utils.Property<bool>
	{
	}
}
