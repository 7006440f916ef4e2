/*
 * Declares an abstract property type derived from KBObjectReferenceProperty, so its value and
 * editing behaviour are those of that base. The body is empty; concrete subclasses supply anything
 * the base leaves abstract.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Client;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	/// <summary>
	/// Abstract, so only derived classes can be created.
	/// </summary>
	public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
	{
	}
}
