/*
 * Declares an abstract property type whose value is a Code object, built on the Property<T> base.
 * The body adds no members, so default value, visibility and validation come from the base class
 * or from derived classes.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using System.Windows.Forms.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using Artech.Genexus.Common.Forms;
using Artech.Genexus.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Expr;
using Artech.Genexus.Common.VariableCatalog;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Client;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils.Helpers;
using Artech.Architecture.BL.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	/// <summary>
	/// Because the class is abstract, it can't be created directly; a concrete subclass must
	/// implement whatever Property&lt;Code&gt; leaves abstract.
	/// </summary>
	public abstract class ExportToCsvConditionProperty : Property<Code>
	{
	}
}
