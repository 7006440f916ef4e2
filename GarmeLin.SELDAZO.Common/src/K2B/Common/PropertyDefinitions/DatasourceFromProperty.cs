/*
 * Keeps one DatasourceFromProperty of this subtype for shared use; the same-named base class does
 * everything else.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class DatasourceFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty
	{
		private static readonly DatasourceFromProperty instance;

		static DatasourceFromProperty()
		{
			// The runtime runs this constructor once, before the type is first used, so the
			// readonly field is set before any read.
			instance = new DatasourceFromProperty();
		}

		public new static DatasourceFromProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
