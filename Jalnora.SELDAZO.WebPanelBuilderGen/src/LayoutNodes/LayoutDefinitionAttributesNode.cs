/*
 * Defines the designer node for an attributes section of a dynamic web layout, keeping
 * grid-navigation, child-appearance and data-inference settings as node properties in the property
 * bag. IsVisibleProperty hides UseInGridNavigation unless the root node's layout type is the
 * enum's default value. The node declares one table control with id "Action" and uses that
 * control's name to search the abstract layout and the HTML forms. It writes an empty placeholder
 * table only when neither search finds the table.
 */
using System.Xml;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("LayoutDefinitionAttributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Attributes")]
    [ControlDef("Action", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "AttributesTable_{InternalName}", true)]
    public class LayoutDefinitionAttributesNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        // The designer creates nodes through this constructor (parent and designer part), as for the SD panel's layout nodes.
        public LayoutDefinitionAttributesNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get { return this.InternalName; }
        }

        [NodePropertyDefinition]
        [Category("Grid")]
        [DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool UseInGridNavigation
        {
            get { return GetPropertyValue<bool>("UseInGridNavigation"); }
            set { SetPropertyValue("UseInGridNavigation", value); }
        }

        /// <summary>
        /// Values limits the choice to Left or Top, and Left is the default.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [Category("Child Appearance")]
        [DefaultValue("Left")]
        public string DefaultDescriptionsLayout
        {
            get { return GetPropertyValue<string>("DefaultDescriptionsLayout"); }
            set { SetPropertyValue("DefaultDescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [Category("Child Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType DefaultAttributeClass
        {
            // This is read directly with GetPropertyValue. No DefaultValue attribute is declared
            // for this property or for DefaultAttributeReadonlyValue.
            get { return GetPropertyValue<ObjectDesigner.Types.ClassType>("DefaultAttributeClass"); }
            set { SetPropertyValue("DefaultAttributeClass", value); }
        }

        [NodePropertyDefinition]
        [Category("Child Appearance")]
        public bool DefaultAttributeReadonlyValue
        {
            get { return GetPropertyValue<bool>("DefaultAttributeReadonlyValue"); }
            set { SetPropertyValue("DefaultAttributeReadonlyValue", value); }
        }

        /// <summary>
        /// Defaults to Unused when the designer has not set a value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Inference")]
        [DefaultValue(AttributeImportInferenceEnum.Unused)]
        public AttributeImportInferenceEnum AttributeImportInference
        {
            get { return GetPropertyValue<AttributeImportInferenceEnum>("AttributeImportInference"); }
            set { SetPropertyValue("AttributeImportInference", value); }
        }

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
        {
            // Only UseInGridNavigation depends on state outside this node. Every other property
            // name falls through to true.
            if (propertyName == "UseInGridNavigation")
            {
                // The root element is read from the designer part and cast to
                // LayoutDefinitionRootNode. The property is shown only when its LayoutType equals
                // default(DynamicLayoutTypeEnum), the enum's zero value.
                LayoutDefinitionRootNode root = this.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
                return root.LayoutType == default(DynamicLayoutTypeEnum);
            }


            return true;
        }


        #endregion

        #region IDynamicLayoutDefinitionNode Members

        public bool Optional
        {
            get { return false; }
        }

        public string AttributesTableXpathSearchExpression
        {
            // The id "Action" is the one declared in ControlDef for this class, whose name pattern
            // is AttributesTable_{InternalName}. A control name T gives .//table[@controlName="T"]
            // over the abstract layout.
            get { return @".//table[@controlName=""" + GetControlNameFromId("Action") + @"""]"; }
        }

        public string AttributesTableHTMLXpathSearchExpression
        {
            // HTML forms are matched on an uppercase TABLE element by id. XPath is case-sensitive,
            // so this search differs from the abstract one.
            get { return @".//TABLE[@id=""" + GetControlNameFromId("Action") + @"""]"; }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // The placeholder is skipped when either the abstract layout or any HTML form already
            // contains the table.
            if (!LayoutElementExists(contentContainer, htmlForms))
            {
                // The appends nest as cell, table, row and then close in reverse, leaving one
                // empty row inside the table named by the "Action" control.
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Action"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // A null contentContainer returns false before htmlForms is touched. The HTML forms
            // are searched only when the abstract search finds nothing, and an empty list counts
            // as not found.
            return (contentContainer != null &&
                (contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) != null
                ||
                htmlForms.Any(hf => hf.SelectSingleNode(AttributesTableHTMLXpathSearchExpression) != null)));
        }

        #endregion

        #region Override Methods

        public override int GetHelpPageId()
        {
            return (20794);
        }

        #endregion
    }
}
