/*
 * Abstract string-valued property for an add-item caption; it adds no members of its own.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design;
using Artech.Common.Framework.Design.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemCaptionProperty : Property<string>
	{
	}
}
