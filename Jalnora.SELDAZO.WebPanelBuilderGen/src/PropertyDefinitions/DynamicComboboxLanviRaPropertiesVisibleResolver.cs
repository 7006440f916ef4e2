/*
 * Adapts the base dynamic combobox visibility resolver to web panel builder nodes. It supplies the
 * control type from the ControlInfoNode that owns the property bag and names the property that
 * holds that type.
 */
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class DynamicComboboxLanviRaPropertiesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DynamicComboboxLanviRaPropertiesVisibleResolver
	{		
		public DynamicComboboxLanviRaPropertiesVisibleResolver()
			: base()
		{}

		protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			Nodes.ControlInfoNode controlNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Nodes.ControlInfoNode>(properties);
			LanviRaControlType_Enum controlType = controlNode.ControlType;

			return controlType;
		}
		
		protected override string GetControlTypePropertyName()
		{
			// This name is reported to the base class and matches the ControlInfoNode member that
			// GetControlType reads.
			return "ControlType";
		}
	}
}
