/*
 * Static constructor for the OverflowMenuPositionEnum property. It runs once, before the type is
 * first used, and sets the shared PropertyName to "OverflowMenuPosition". It then creates the
 * single object kept in Instance.
 */
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using System.ComponentModel.Design;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers.BasedOn;
using Artech.Common.Helpers.Data;
using Artech.Genexus.Common.Objects;


namespace Jalnora.SELDAZO.Common.Entities
{
		public partial class OverflowMenuPositionProperty : Property<OverflowMenuPositionEnum>
		{
			static OverflowMenuPositionProperty()
			{
				PropertyName = "OverflowMenuPosition";
				// PropertyName is assigned first, so it already holds its value while this
				// instance is being built.
				Instance = new OverflowMenuPositionProperty();
			}
		}
}
