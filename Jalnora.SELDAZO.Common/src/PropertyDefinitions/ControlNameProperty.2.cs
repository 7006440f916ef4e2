/*
 * Static constructor installs the ControlNameValidResolver for the control-name property. The
 * public parameterless constructor passes "ControlName" and "Control Name" to another constructor.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Artech.Architecture.Language.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.Reporting;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ControlNameProperty : Property<string>
	{
		static ControlNameProperty()
		{
			// Assigned once for the type, so every instance shares this one resolver object.
			ControlNameValidResolver = new ControlNameValidResolver();
		}

		public ControlNameProperty() : this("ControlName", "Control Name")
		{
		}
	}
}
