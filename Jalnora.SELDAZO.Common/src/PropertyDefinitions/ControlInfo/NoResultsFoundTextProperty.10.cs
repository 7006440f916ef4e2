/*
 * Declares the string-valued "NoResultsFoundText" property as an abstract subclass of the generic
 * property base.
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
using Jalnora.SELDAZO.Common.Constants;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NoResultsFoundTextProperty : LanviRa.Utils.Property<string>
	{
		/// <summary>
		/// The static constructor is the class's only member; it sets the inherited PropertyName
		/// once for the type, before the type is first used.
		/// </summary>
		static NoResultsFoundTextProperty()
		{
			PropertyName = "NoResultsFoundText";
		}
	}
}
