/*
 * Defines the designer node for an attributes table in a layout definition. Its grid, appearance
 * and data inference settings are read and written by name through the base node's
 * GetPropertyValue and SetPropertyValue. UseInGridNavigation is shown in the property grid only
 * when the root layout is manual. When asked for abstract layout content, the node writes an empty
 * attributes table, unless the given container already holds one with this node's control name.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// Declares the "AttributesTable" HTML table control, whose name template includes
    /// InternalName; the same id is passed to GetControlNameFromId further down.
    /// </summary>
    [ControlDef("AttributesTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Visible, "AttributesTable_{InternalName}", true)]
    [NodeDefinitionAttribute("LayoutDefinitionAttributes", false, "Attributes",
         InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Attributes")]
    public class LayoutDefinitionAttributesNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption => InternalName;

        /// <summary>
        /// Besides the resolver attribute, visibility of this property is decided in
        /// IsVisibleProperty by the root node's layout type.
        /// </summary>
        [Category("Grid"), NodePropertyDefinitionAttribute, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool UseInGridNavigation
        {
            get => GetPropertyValue<bool>("UseInGridNavigation");
            set => SetPropertyValue("UseInGridNavigation", value);
        }

        [Category("Appearance"), NodePropertyDefinitionAttribute]
        public DescriptionLayoutEnum DefaultDescriptionsLayout
        {
            get => GetPropertyValue<DescriptionLayoutEnum>("DefaultDescriptionsLayout");
            set => SetPropertyValue("DefaultDescriptionsLayout", value);
        }

        [Category("Appearance"), NodePropertyDefinitionAttribute]
        public ClassType DefaultAttributeClass
        {
            get => GetPropertyValue<ClassType>("DefaultAttributeClass");
            set => SetPropertyValue("DefaultAttributeClass", value);
        }

        [Category("Appearance"), NodePropertyDefinitionAttribute]
        public bool DefaultAttributeReadonlyValue
        {
            get => GetPropertyValue<bool>("DefaultAttributeReadonlyValue");
            set => SetPropertyValue("DefaultAttributeReadonlyValue", value);
        }

        [Category("Appearance"), NodePropertyDefinitionAttribute]
        public bool DefaultAttributeEnabledValue
        {
            get => GetPropertyValue<bool>("DefaultAttributeEnabledValue");
            set => SetPropertyValue("DefaultAttributeEnabledValue", value);
        }

        [Category("Data Inference"), NodePropertyDefinitionAttribute, DefaultValue(AttributeImportInferenceEnum.Unused)]
        public AttributeImportInferenceEnum AttributeImportInference
        {
            get => GetPropertyValue<AttributeImportInferenceEnum>("AttributeImportInference");
            set => SetPropertyValue("AttributeImportInference", value);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than UseInGridNavigation is always visible, so only that one
            // name needs the root lookup.
            if(propertyName != "UseInGridNavigation")
                return true;

            // Grid navigation applies only when the root layout is Manual, so any other layout
            // type hides the setting.
            var root = FormDesignerPart.RootElement as LayoutDefinitionRootNode;
            return root.LayoutType == DynamicLayoutTypeEnum.Manual;
        }

        public string AttributesTableXpathSearchExpression => string.Format(".//table[@controlName=\"{0}\"]",
                GetControlNameFromId("AttributesTable"));

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // Checking the container first keeps a second table from being written when the layout
            // already holds this node's table; a null container always gets one.
            if (contentContainer == null || 
                contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null)
            {
                // The emitted markup is a table cell holding a table named after this node, with a
                // single empty row, each begin call paired with its end in reverse order.
                sb.Append(SDLayoutHelper.BeginTableCell());
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable")));
                        sb.Append(SDLayoutHelper.BeginTableRow());
                        sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        public override int GetHelpPageId()
        {
            return 20794;
        }
    }
}
