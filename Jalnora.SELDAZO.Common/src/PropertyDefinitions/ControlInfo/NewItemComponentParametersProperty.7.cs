/*
 * Declares an abstract property type holding an ObjectParametersType, the same value type as the
 * Parameters property, with an empty body.
 */
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Common;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Editors.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors.ValueTypeEditors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// No static constructor sets PropertyName here, so the class adds nothing to what the generic
	/// base provides.
	/// </summary>
	public abstract class NewItemComponentParametersProperty : LanviRa.Utils.Property<ObjectParametersType>
	{
	}
}
