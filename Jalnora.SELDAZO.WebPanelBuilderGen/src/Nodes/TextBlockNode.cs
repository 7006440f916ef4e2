/*
 * Represents a text block in the form designer: it renders the caption as web form markup and
 * abstract layout markup, and patches layout-template XML so that a layout slot takes on this
 * node's control name and caption. GetWebForm emits the bare text block when the parent is an
 * AttributesNode and otherwise wraps it in a full-width basic section. ApplyTransformation,
 * ApplyTransformationToHtmlForm and AddControlsToTransformationMap each find their layout slot
 * among the layout node's children by matching InternalName to LayoutSlotName. The remaining
 * members answer field-configuration queries with fixed values, because a text block has no label,
 * description or side texts.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using ElementRelativePositionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("CellContainerTable", ControlType_Enum.Invisible, ControlVisibilityType_Enum.Dynamic, "Textblock_{InternalName}_CellContainerTable", false)]
    [ControlDef("Textblock", ControlType_Enum.Invisible, ControlVisibilityType_Enum.Dynamic, "{InternalName}", false)]
    [NodeDefinition("TextBlock", false, "Textblock", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public partial class TextBlockNode : BaseDesignerNode
        , IWebFormGenerator
        , IAbstractWebFormGenerator
        , IElementRelativePosition
        , INodeIsVisibleProperty
        , IDynamicLayoutContentNode
    {
        /// <summary>
        /// Chains to the two-argument constructor with the parent's FormDesignerPart, so parent
        /// must be non-null because it is dereferenced before the base constructor runs.
        /// </summary>
        public TextBlockNode(BaseDesignerNode parent)
            : this(parent, parent.FormDesignerPart)
        {
        }

        public TextBlockNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties

        /// <summary>
        /// Shows the control name once one is set; a null or empty InternalName falls back to the
        /// base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }


        #region CSS Properties
        /// <summary>
        /// The value is kept in the node's property bag under "Class". Its default comes from
        /// ControlClassDefaultResolver. The generators below turn a null value into an empty class
        /// string.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.TextblockExternal)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Class")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }
        #endregion

        #region Visual properties
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Unlike the other properties, this one is read and written through the shared
        /// ElementRelativePositionProperty instance against Attributes, not through
        /// GetPropertyValue.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Read-only in the property grid. The transformation methods use it to find the matching
        /// layout slot child by its InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnlyAttribute(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Both branches pass an empty property bag and use the control name for the "Textblock" id
        /// declared in the ControlDef attributes on this class.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> propertyBag = new Dictionary<string, object>();
            // Inside an AttributesNode the text block is returned without a wrapper. Anywhere else
            // it is placed in its own section.
            if (this.Parent is AttributesNode)
            {

                return WebForm.TextBlock((string)this.GetControlNameFromId("Textblock"), this.Class != null ? this.Class.ToString() : "", this.Caption, propertyBag);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                
                // BeginSection and EndSection must bracket the text block so that the section
                // markup stays balanced.
                sb.Append(CommonWebFormHelper.BeginSection("Section_Basic_Width100"));
                sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("Textblock"), this.Class != null ? this.Class.ToString() : "", this.Caption, propertyBag));
                sb.Append(CommonWebFormHelper.EndSection());
                
                return sb.ToString();
            }
        }

        /// <summary>
        /// The label position and width are ignored, because a text block has no label. Both
        /// overloads produce the same output.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("Textblock"), this.Class != null ? this.Class.ToString() : "", this.Caption);
        }

        #region IWebPanelBuilderGenNode Members

        /// <summary>
        /// Requires a child of layoutNode whose InternalName equals LayoutSlotName and that is a
        /// LayoutDefinitionTextblockNode. A missing match leaves layoutTextblock null and the XPath
        /// lookup then dereferences it. Every node the slot's XPath selects gets this node's
        /// controlName and caption. If nothing matches, the XML stays unchanged.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionTextblockNode layoutTextblock = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode textblockXml in xml.SelectNodes(layoutTextblock.TextblockXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(textblockXml, "controlName", this.GetControlNameFromId("Textblock"));
                WebLayoutHelper.SetProperty(textblockXml, "caption", this.Caption);
            }
        }

        #endregion

        /// <summary>
        /// Same slot lookup as ApplyTransformation, but it searches the HTML form with the slot's
        /// HTML XPath and sets the "id" and "CaptionExpression" properties instead.
        /// </summary>
        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionTextblockNode layoutTextblock = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode textblockXml in htmlForm.SelectNodes(layoutTextblock.TextblockHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(textblockXml, "id", this.GetControlNameFromId("Textblock"));
                WebLayoutHelper.SetProperty(textblockXml, "CaptionExpression", this.Caption);
            }
        }


        /// <summary>
        /// Maps the slot's template control name to this node's control name, overwriting any
        /// earlier entry with the same key. The variable maps are left untouched because a text
        /// block has no variable.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionTextblockNode layoutTextblock = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[layoutTextblock.GetControlNameFromId("Textblock")] = this.GetControlNameFromId("Textblock");
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property of this node is shown, whatever its name or the contents of the bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        #endregion

        #region IFormGenerationResourceFieldConfigurationIndependent Members

        /// <summary>
        /// These constant answers tell form generation that the text block is always visible, never
        /// required and has no description or side texts.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        #endregion

        #region IFormGenerationResourceFieldConfigurationIndependent


        public string Description
        {
            get { return string.Empty; }
        }

        public string LeftText
        {
            get { return string.Empty; }
        }

        public string RightText
        {
            get { return string.Empty; }
        }

        public bool Required
        {
            get { return false; }
        }

        #endregion

        #region IFormGenerationResourceFieldConfigurationLayout Members

        /// <summary>
        /// The only non-constant layout answer; it is computed by FieldGenerationHelper from this
        /// node.
        /// </summary>
        public string DescriptionLayout
        {
            get { return FieldGenerationHelper.DescriptionLayout(this); }
        }

        public string GenerateWebDescription
        {
            get { return string.Empty; }
        }

        public bool ForceGenerateSeparateDescription
        {
            get { return false; }
        }

        public bool IsVariableControl
        {
            get { return false; }
        }

        #endregion 
        
        /// <summary>
        /// The text block is always included, and it has no label, side-text or help-image
        /// controls, so these methods return null or empty values.
        /// </summary>
        public bool ShouldBeIncludedInForm()
        {	return true; }
        public string GetDescriptionTheme()
        {	return null; }
        /// <summary>
        /// The container control name comes from the "CellContainerTable" id declared in the
        /// ControlDef attributes on this class.
        /// </summary>
        public string GetTableContainerControlName()
        {
            return (string)this.GetControlNameFromId("CellContainerTable");
        }
        public string GetLabelControlName()
        {	return null; }
        public string GetLeftTextControlName()
        {	return null; }
        public string GetRightTextControlName()
        {	return null; }
        public string GetLeftTextTheme()
        {	return null; }
        public string GetRightTextTheme()
        {	return null; }
        public string GetContextualHelpValue()
        {	return string.Empty; }
        public string GetContextualHelpImageControlName()
        {	return null; }
        /// <summary>
        /// Does nothing, because there is no label whose width could be set.
        /// </summary>
        public void SetLabelWidth(string width)
        {	}

        public override int GetHelpPageId() { return 20182; }
    }
}
