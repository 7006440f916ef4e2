/*
 * Declares an abstract boolean property whose name and display label are passed to the base
 * constructor when each subclass instance is built, instead of being set in a static constructor.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class VariableIsCollectionProperty : Property<bool>
	{
		/// <summary>
		/// Protected, so only subclasses can call it. The name comes from
		/// VariableIsCollectionPropertyBase.Name, so it tracks that value.
		/// </summary>
		protected VariableIsCollectionProperty() : base(VariableIsCollectionPropertyBase.Name, "Is collection")
		{
		} 
	}
}
