/*
 * Represents a titled group container as a node in a web panel designer tree. It stores Caption,
 * Theme and ResponsiveSizes in the node's property bag, and it answers the designer's requests for
 * default values and property visibility. The child node types and the commands it offers depend
 * on whether the group sits inside a filters section or an attributes section. Both form
 * generators write the group's begin markup, then the child content through WebFormHelper, then
 * the end markup.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Mapper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Exportable.MetadataModel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.Structure;

#pragma warning disable 219, 162

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm passes these two ControlDef ids to GetControlNameFromId, so an id renamed
	/// here must also be renamed there.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName",
		InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands,  INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
        /// <summary>
        /// When Caption is unset, its default comes from the "Caption" case of GetDefaultValue,
        /// which builds it from InternalName.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[DefaultValue("Group_Tabular")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{	
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// ResponsiveSizes is shown only when the root web form uses the Abstract
					// generator, the same case in which GetAbstractWebForm reads it.
					return ((((this.FormDesignerPart.RootElement as WebFormNode)
					.WebFormGenerator == WebFormGenerators_Enum.Abstract)));
				default:
					// Any other property name throws, so a property given a visibility resolver
					// attribute also needs a case here.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					{
						// A space goes between each lowercase letter and the uppercase letter
						// after it, so "CustomerName" becomes "Customer Name". A run of capitals
						// with no lowercase letter before an uppercase one, such as "ABCDef", is
						// left unchanged.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						break;
					}
				case "ResponsiveSizes":
					{
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}
				default:
					// Any other property name throws, so a property given a default resolver
					// attribute also needs a case here.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// A null resolved value reports that there is no default, even though value has been
			// assigned.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty Caption falls back to the base caption, so the designer tree
				// never shows a blank label for the node.
				if(String.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				
				return Caption;
			}
		}

#region WEB Generator
		/// <summary>
		/// IWebFormGenerator implement
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// A missing Theme is passed as an empty class string rather than null.
			sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : String.Empty, Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}
		
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : String.Empty, Caption));
			// The child content goes into a responsive table named from the second ControlDef and
			// is laid out with this node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndGroup());
			return sb.ToString();
		}

#endregion

		#region IGetCommands Members

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only these input-style children are offered, followed by
			// the container types at the end. The else branch's section types are not offered
			// here.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute-level children are offered in addition
				// to the section types below.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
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

				// SDTVariableNode is offered only when the group is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These container types are offered in every context, so groups, columns and tabs can
			// nest anywhere.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}


		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections no commands are offered, because these add
			// whole grids and attribute sets.
			if (
				(this.IsInsideParentType<AttributesNode>())
				|| (this.IsInsideParentType<FiltersNode>())
			)
				yield break;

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
		
		public override int GetHelpPageId() { return 19922; }
    }
}
