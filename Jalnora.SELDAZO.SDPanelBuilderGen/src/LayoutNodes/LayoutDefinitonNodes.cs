/*
 * Defines three designer node types for a dynamic layout definition: an action node, an
 * attributes-table node and a components container node. The action and attributes nodes keep
 * their settings through the base node's GetPropertyValue and SetPropertyValue, and each resolves
 * its control name from a fixed id through GetControlNameFromId. Each of those two nodes can also
 * append an HTML-like fragment to a StringBuilder, but only when its control is missing from a
 * given XML content container or when no container is given. The fragments are built from
 * SDLayoutHelper begin and end calls, which must stay paired and in order. Every node reports a
 * fixed help page id.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Action = Artech.Genexus.Common.Objects.Action;
using Artech.Genexus.Common.Parts;
using RTEnum = Artech.Genexus.Common.RebuildType_Enum;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Core.UI.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using static Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper;
using Artech.Udm.Framework;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// Registers the node with the designer; its control name format puts the InternalName after an
    /// Action_ prefix, and the control is marked required and always visible.
    /// </summary>
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName))]
    [ControlDef("Action", controlType: ControlType_Enum.Main, controlVisibilityType: ControlVisibilityType_Enum.Always, controlNameFormat: "Action_{InternalName}", isRequired: true)]
    internal class LayoutDefinitionActionNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        /// <summary>
        /// The caption shown in the designer is the internal name itself.
        /// </summary>
        public override string InternalCaption => InternalName;

        [NodePropertyDefinition] 
        public bool Optional { get => GetPropertyValue<bool>(nameof(Optional)); set => SetPropertyValue(nameof(Optional), value); }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ActionTypeEnum Type { get => GetPropertyValue<ActionTypeEnum>(nameof(Type)); set => SetPropertyValue(nameof(Type), value); }

        /// <summary>
        /// Every property of this node is reported visible, whatever name or property bag is
        /// passed.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            // The markup is built only from the control name resolved for the id "Action", which
            // is why the callers below pass null for the part.
            return SDLayoutHelper.Action(GetControlNameFromId(nameof(Action))); 
        }

        public string ActionXpathSearchExpression
        {
            // Matches any descendant action element whose controlName attribute equals this node's
            // resolved control name.
            get => string.Format(@".//action[@controlName=""{0}""]", GetControlNameFromId(nameof(Action)));
        }

        /// <summary>
        /// Appends the action inside a table cell either when there is no container or when the
        /// container holds no matching action element; if the container already has one, nothing is
        /// appended, so the control is not emitted twice.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer != null)
            {
                const bool RENDER_ACTION_OUTSIDE_CONTENT_CONTAINER = true;
                if (RENDER_ACTION_OUTSIDE_CONTENT_CONTAINER) //Forced render when not exist in original html
                {
                    if (contentContainer.SelectSingleNode(ActionXpathSearchExpression) == null)
                    {
                        // The cell must be opened before the action markup and closed after it, or
                        // the surrounding table structure breaks.
                        sb.Append(SDLayoutHelper.BeginTableCell());
                        sb.Append(GetWebForm(null));
                        sb.Append(SDLayoutHelper.EndTableCell());
                    }
                }
            }
            else
            {
                // With no container to search, the action is always rendered.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(GetWebForm(null));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        public override int GetHelpPageId() => 20792;

    }

    /// <summary>
    /// Registers the attributes node; its control name format puts the InternalName after an
    /// AttributesTable_ prefix.
    /// </summary>
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons),
    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName))]
    [ControlDef("AttributesTable", controlType: ControlType_Enum.Main, controlVisibilityType: ControlVisibilityType_Enum.Always, controlNameFormat: "AttributesTable_{InternalName}", isRequired: true)]
    internal class LayoutDefinitionAttributesNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption => InternalName;

        /// <summary>
        /// Defaults to true; whether the designer shows it is decided by IsVisibleProperty below.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        public bool UseInGridNavigation { get => GetPropertyValue<bool>(nameof(UseInGridNavigation)); set => SetPropertyValue(nameof(UseInGridNavigation), value); }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public DescriptionLayoutEnum DefaultDescriptionsLayout { get => GetPropertyValue<DescriptionLayoutEnum>(nameof(DefaultDescriptionsLayout)); set => SetPropertyValue(nameof(DefaultDescriptionsLayout), value); }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType DefaultAttributeClass { get => GetPropertyValue<ClassType>(nameof(DefaultAttributeClass)); set => SetPropertyValue(nameof(DefaultAttributeClass), value); }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public bool DefaultAttributeReadonlyValue { get => GetPropertyValue<bool>(nameof(DefaultAttributeReadonlyValue)); set => SetPropertyValue(nameof(DefaultAttributeReadonlyValue), value); }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public bool DefaultAttributeEnabledValue { get => GetPropertyValue<bool>(nameof(DefaultAttributeEnabledValue)); set => SetPropertyValue(nameof(DefaultAttributeEnabledValue), value); }

        /// <summary>
        /// Defaults to Unused until the user picks another inference mode.
        /// </summary>
        [DefaultValue(AttributeImportInferenceEnum.Unused)]
        [Category("Data Inference")]
        [NodePropertyDefinition]
        public AttributeImportInferenceEnum AttributeImportInference
        {
            get => GetPropertyValue<AttributeImportInferenceEnum>(nameof(AttributeImportInference));
            set => SetPropertyValue(nameof(AttributeImportInference), value);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Hides only UseInGridNavigation, and only when the root is not a
            // LayoutDefinitionRootNode whose LayoutType is AFreeForm. A missing FormDesignerPart
            // or a root of another type yields null, which is not AFreeForm, so the property is
            // hidden; any other property name, such as Optional, stays visible.
            return !(propertyName == nameof(UseInGridNavigation) && (FormDesignerPart?.RootElement as LayoutDefinitionRootNode)?.LayoutType != DynamicLayoutTypeEnum.AFreeForm);
        }

        public string AttributesTableXpathSearchExpression
        {
            // Matches any descendant table element whose controlName attribute equals the name
            // resolved for the id "AttributesTable".
            get => string.Format(@".//table[@controlName=""{0}""]", GetControlNameFromId("AttributesTable"));
        }

        /// <summary>
        /// Follows the same rule as the action node, but the fragment is a named table with a
        /// single opened-and-closed row, wrapped in a table cell.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer != null)
            {
                const bool RENDER_ACTION_OUTSIDE_CONTENT_CONTAINER = true;
                if (RENDER_ACTION_OUTSIDE_CONTENT_CONTAINER) //Forced render when not exist in original html
                {
                    if (contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null)
                    {
                        sb.Append(SDLayoutHelper.BeginTableCell());
                        // The table carries the resolved control name, so later searches with the
                        // XPath above can find it.
                        sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable")));
                        sb.Append(SDLayoutHelper.BeginTableRow());
                        sb.Append(SDLayoutHelper.EndTableRow());
                        sb.Append(SDLayoutHelper.EndTable());
                        sb.Append(SDLayoutHelper.EndTableCell());
                    }
                }
            }
            else
            {
                // With no container to search, the empty attributes table is always rendered.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndTableCell());

            }
        }

        public override int GetHelpPageId() => 20794;

    }

    /// <summary>
    /// A grouping node with no visible internal name, no properties and no control definition; it
    /// only supplies its own help page id.
    /// </summary>
    [NodeDefinition("Components", false, "LanviRa.Resources.Icons, Layout", typeof(Icons),
        InternalNameVisible = false)]
    public class LayoutDefinitionUIElementsNode : BaseDesignerNode
    {
        public override int GetHelpPageId() => 20788;
    }
}
