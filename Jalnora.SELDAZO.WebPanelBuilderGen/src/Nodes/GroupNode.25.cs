/*
 * Defines the designer node for a titled group container on a web panel. Its Caption, Theme and
 * ResponsiveSizes values live in the node's property bag. GetDefaultValue and IsVisibleProperty
 * answer for specific property names and throw for any other name. Both form generators emit
 * begin-group markup, let WebFormHelper append the inner content into the same builder, then close
 * the group. The child types it accepts and the add commands it offers both change with whether
 * the node sits inside an AttributesNode or a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Microsoft.Win32;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids, "GroupMainTabResponsiveTable" and "GroupControl", are the keys
	/// GetAbstractWebForm passes to GetControlNameFromId. Their name patterns substitute
	/// {InternalName}; for example, a node named Info yields MainGroupResponsiveTable_Info and
	/// Info.
	/// </summary>
	[NodeDefinition("Group", false,  "LanviRa.Resources.Icons, Group",  typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Details, ControlVisibilityType_Enum.PanelContainer, "MainGroupResponsiveTable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GroupControl", ControlType_Enum.Details, ControlVisibilityType_Enum.PanelContainer, "{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
        #region Public Properties

        [System.ComponentModel.Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        public string Caption
        {
            get
            {
                return GetPropertyValue<string>("Caption");
            }
            set
            {
                SetPropertyValue("Caption", value);
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("Group_Tabular")]
        [System.ComponentModel.Description("Class")]
        [BaseClassType(BaseClassTypesEnum.GroupThemeClass)]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get
            {
                // Unlike the other properties, Theme is read through GetClassType and cast to
                // ClassType, not fetched with GetPropertyValue.
                return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        #endregion


		#region IVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes is shown only when the root web form's generator is
				// ResponsiveTable, so the property is hidden under any other generator.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTable;
			}
			else
			{
                // Visibility is resolved only for ResponsiveSizes; any other name raises an
                // exception whose message carries the property name and this node's path.
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region IDefaultValueProperty Members

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Caption")
			{
				// Derives the caption by inserting a space wherever a lowercase letter is directly
				// followed by an uppercase one. For example, "OrderLineItems" becomes "Order Line
				// Items", while "ABC" stays unchanged because it has no lowercase-to-uppercase
				// boundary.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
			}
            else if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Reports success only when a non-null value was produced, so a null from the
			// responsive-sizes helper reads as "no default".
			return (value != null);
		}

		#endregion

		#region IGetRowsCells Members
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		#endregion

		
		#region BaseDesignerNode Property Overrides
		public override String InternalCaption
		{
			get
			{
				// When Caption is null or empty, the base caption is used instead.
				return string.IsNullOrEmpty(this.Caption) ? base.InternalCaption : this.Caption;
			}
		}
		
		#endregion 

		#region IAbstractWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // A null Theme is passed as an empty class string rather than null.
            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));

            // The builder is passed by ref so the helper's attribute markup lands between the
            // begin and end group fragments.
            WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
            return stringBuilder.ToString();
        }

		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));

            // Unlike GetWebForm, this passes the responsive table's control name and this node's
            // ResponsiveSizes, so the inner content is laid out responsively.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref stringBuilder, webFormPart);
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
            return stringBuilder.ToString();
        }

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			GroupNode node = this;
			// Because this is an iterator, the parent checks run only when the sequence is
			// enumerated. Inside attributes or filters the result is an empty sequence.
			if (node.IsInsideParentType<AttributesNode>() ||
				node.IsInsideParentType<FiltersNode>())
			{
				// Hide ADD Section commands if its inside attributes or filters.
				yield break;
			}

			// Include ADD Section commands if its not inside attributes or filters.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		#endregion

        #region Overide GetSupportedChildTypes
        /// <summary>
        /// The filters check takes precedence: when it succeeds, the attributes branch and the main
        /// list are skipped, leaving only those four types plus the four common ones at the end.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside attributes, the field-level types are offered in addition to the main
				// list below.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
					yield return typeof(TextBlockNode);
				}

				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof(ImageNode);
                yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);

				// SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports this node
				// is within an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

            // These four container types are yielded in every case, so groups, columns and tabs
            // can always nest inside a group.
            yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
		}
		#endregion

		public override int GetHelpPageId()
		{
			// A fixed help page id, returned regardless of where the group sits.
			return 19922;
		}

    }
}
