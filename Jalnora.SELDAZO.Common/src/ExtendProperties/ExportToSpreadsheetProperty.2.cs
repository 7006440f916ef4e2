/*
 * Declares an abstract boolean property type on the Property<bool> base, with an empty body.
 * Defaults, visibility and validation therefore come from the base class or from derived types.
 */
using LanviRa.Utils;
using LanviRa.Utils.EntityBaseProperties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects.WorkWith;
using Artech.Genexus.Common.Entities.WorkWith;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Client;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{	
	/// <summary>
	/// A concrete subclass must implement whatever Property&lt;bool&gt; leaves abstract before it
	/// can be created.
	/// </summary>
	public abstract class ExportToSpreadsheetProperty : Property<bool>
	{
	}
}
