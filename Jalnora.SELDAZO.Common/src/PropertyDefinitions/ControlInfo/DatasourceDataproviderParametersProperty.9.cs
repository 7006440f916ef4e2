/*
 * Declares the "Parameters" property, whose value is an ObjectParametersType, as an abstract
 * subclass of the generic property base.
 */
using System.Drawing.Design;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataproviderParametersProperty : LanviRa.Utils.Property<ObjectParametersType>
	{
		/// <summary>
		/// Assigns the inherited PropertyName before this class is first used.
		/// </summary>
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}
	}
}
