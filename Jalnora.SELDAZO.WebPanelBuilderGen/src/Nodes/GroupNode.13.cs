/*
 * Acts as the designer node for a group container in a web panel layout. It renders its markup in
 * two ways: GetWebForm for the classic form and GetAbstractWebForm for the responsive layout, each
 * wrapping the helper-generated content between a begin and an end group. Default values for
 * ResponsiveSizes and Caption come from GetDefaultValue. Whether ResponsiveSizes is visible
 * depends on the root web form's generator. The child types and commands it offers change
 * depending on whether the group sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using LanviRa.Resources;
using Jalnora.Common.Properties;

using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Abstractions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids declared here, "GroupControl" and "GroupMainTabResponsiveTable", are
	/// the ids GetAbstractWebForm passes to GetControlNameFromId, so renaming one means changing
	/// both places.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GroupControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Group, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.FullVisible, "{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GroupMainTabResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Group, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.FullVisible, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IAbstractWebFormGenerator, IGetRowsCells
	{
        #region Properties

        #region Common Properties

        [NodePropertyDefinition]
		[Description("Class")]
		[DefaultValue("Group_Tabular")]
		[BaseClassType(BaseClassTypesEnum.HTMLCustomClass)]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Can return null, which is why both web form methods fall back to an empty string
			// instead of calling ToString on it.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region Specific Properties
		/// <summary>
		/// The name "ResponsiveSizes" must stay in step with the matching cases in
		/// IsVisibleProperty and GetDefaultValue, because both switches throw on names they do not
		/// handle.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#endregion

        #region Methods to IGenerateWebFormPart

        /// <summary>
        /// The default is produced by GetDefaultValue by splitting the InternalName at
        /// lowercase-to-uppercase boundaries.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Writes the begin group first, then the section content, then the end group, so the
		/// content lands inside the group; the group is identified by InternalName.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;

			sb = new StringBuilder();
			sb.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null ? this.Theme.ToString() : String.Empty), this.Caption));

			// The builder is passed by ref so the helper appends its output between the begin and
			// end markers written around this call.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = null;

            sb = new StringBuilder();

            // Unlike GetWebForm, the group name here is resolved from the declared control id
            // rather than taken straight from InternalName.
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null ? this.Theme.ToString() : String.Empty), this.Caption));

            // The responsive table gets its own control name and uses this node's ResponsiveSizes
            // to lay out the section.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }
        #endregion

		#region ToString Methods

		public override string InternalCaption
		{
			get
			{
				// A null or empty Caption falls back to the base caption, so the node always shows
				// some label.
				if(string.IsNullOrEmpty(this.Caption))
					return base.InternalCaption;

				return this.Caption;
			}
		}
		#endregion

        #region Methods to INodeGetDefaultValue

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Caption":
                    // Puts a space between each lowercase letter and the uppercase letter after
                    // it, so "CustomerName" becomes "Customer Name", while "ABCDef" stays
                    // unchanged because no lowercase letter is directly followed by an uppercase
                    // one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                default:
                    // Any other property name is an error here rather than a false return.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Returns true only when a value was produced, so a null from the responsive-sizes
            // helper reports false.
            return value != null;
        }
        #endregion

        #region Methods to IIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    // The property is visible only when the root WebFormNode uses the Responsive
                    // generator.
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region Methods to IGetGridRowCells Members
        
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion Methods to IGetGridRowCells Members

        #region Methods to IGetCommands Members
        /// <summary>
        /// The FiltersNode check comes first, so a group inside a FiltersNode only gets its four
        /// field-like types plus the four container types at the end. Inside an AttributesNode,
        /// attribute-level types are offered as well as the general content list. SDTVariableNode
        /// is added only when the group is inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (IsInsideParentType<AttributesNode>())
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

				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four are offered in every branch, which is what lets groups, columns and tabs
			// nest inside one another.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Offers no commands at all inside an AttributesNode or a FiltersNode; otherwise it yields
        /// eight fresh command instances in this fixed order each time it is enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			IBaseDesignerNodeCommand command = null;

			if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
				yield break;

            command = new CommandAddGridFromTransaction();
            yield return command;

			command = new CommandAddGridFromDataProvider();
			yield return command;

            command = new CommandAddGridFromSDT();
			yield return command;

		    command = new CommandAddAttributesFromTransaction();
			yield return command;

            command = new CommandAddAttributesFromDataProvider();
            yield return command;

            command = new CommandAddAttributesFromSDT();
            yield return command;

			command = new CommandAddSDT();
            yield return command;

            command = new CommandAddMultipleSelection();
            yield return command;
        }
        #endregion

        #region Method to IHelpTopicId

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
		{
			return 19922;
		}
        #endregion
    }
}
