/*
 * Declares an abstract string-valued property for a select-all caption in control info; it adds no
 * members to Property<string>, so its behavior comes from the base class or from subclasses.
 */
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Language.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Objects.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SelectAllCaptionProperty : Property<string>
	{
	}
}
