/*
 * Describes one named slot in a layout definition. It records whether the slot may be left out
 * (Optional) and whether its icon shows an attribute-based variable. It also builds XPath
 * expressions that find the slot's placeholder elements in the generated layout XML and HTML by
 * matching the internal name. Row and column nodes inherit all of this unchanged.
 */
using Artech.Common.Properties;
using System;
using Artech.Architecture.Common.Objects;
using System.ComponentModel;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionVariableNode", false, "LanviRa.Resources.Icons, Layout_Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", ImageProperties = "AttributeBased:Optional")]
    [ChildNode("LayoutVariableNode")]

    internal partial class LayoutDefinitionVariableNode : BaseDesignerNode, ILayoutDefinitionItem
	{
		public override string InternalCaption
		{
			get
			{
				// Optional slots use a separate caption format; both formats receive the internal
				// name as argument {0}.
				if (!this.Optional)
				{
					return String.Format(LanviRa.Resources.Messages.LayoutDefinitionVariableNodeText, this.InternalName);
				}
				else
				{
					return String.Format(LanviRa.Resources.Messages.LayoutDefinitionVariableNodeOptionalText, this.InternalName);
				}
			}
		}

		public override string ImageName
		{
			get
			{
				if (this.AttributeBased)
				{
					return "Layout_AttributeVariable";
				}
				else
				{
					return "Layout_Variable";
				}
			}
		}

		
		
		[NodeProperty]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool Optional
		{
			get { return GetPropertyValue<bool>("Optional"); }
			set { SetPropertyValue("Optional", value); }
		}
	
		internal string VariableXpathSearchExpression
		{
			get { return String.Format("descendant-or-self::node()/@*[name()='layoutSlotName'][.='{0}']/..", this.InternalName); }
		}

		/// <summary>
		/// Same search as the layout one, but the HTML form spells the attribute LayoutSlotName
		/// with a capital L; XPath name tests are case-sensitive, so one expression cannot serve
		/// both.
		/// </summary>
		internal string VariableHTMLXpathSearchExpression
		{
			get { return String.Format("descendant-or-self::node()/@*[name()='LayoutSlotName'][.='{0}']/..", this.InternalName); }
		}
        /// <summary>
        /// The visibility resolver shows or hides this property in the grid depending on
        /// AttributeBased.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("AttributeBased")]       
        [NodeProperty]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool IgnoreDefault
		{
			get { return GetPropertyValue<bool>("IgnoreDefault"); }
			set { SetPropertyValue("IgnoreDefault", value); }
		}
	}
}
