/*
 * Names the abstract numeric-in-string minimum property "NumericControlTypeMin" from a static
 * constructor. The runtime runs it once, before static members are first used or a subclass is
 * first constructed.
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
	/// The minimum is stored as a string through NumericInStringProperty, so it is text and not a
	/// numeric type.
	/// </summary>
	public abstract class NumericControlTypeMinProperty : NumericInStringProperty
	{
		static NumericControlTypeMinProperty()
		{
			PropertyName = "NumericControlTypeMin";
		}
	}
}
