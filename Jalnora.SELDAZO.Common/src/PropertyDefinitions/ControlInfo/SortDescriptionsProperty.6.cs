/*
 * Declares an abstract boolean property type with no members of its own, so all of its behavior
 * comes from the Property<bool> base class.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Expressions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using K2B.DesignSystems.LanviRa;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Common.Properties;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SortDescriptionsProperty : Property<bool>
	{
	}
}
