/*
 * Names the abstract boolean property "NumericSliderNumberVisible" from a static constructor. The
 * runtime calls it once, before static members are first used or a subclass is first constructed.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Holds a bool, so the setting is either on or off. Defaults come from subclasses and the base
	/// Property type.
	/// </summary>
	public abstract class NumericSliderNumberVisibleProperty : Property<bool>
	{
		static NumericSliderNumberVisibleProperty()
		{
			PropertyName = "NumericSliderNumberVisible";
		}
	}
}
