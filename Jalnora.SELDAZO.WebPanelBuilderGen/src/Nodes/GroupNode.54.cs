/*
 * Represents a group of controls in the web panel designer and emits that group's form markup.
 * Caption, Theme and ResponsiveSizes are kept in the node's property bag, and this class supplies
 * their default values and their visibility. GetWebForm writes the group with WebForm begin/end
 * calls around the attribute section. GetAbstractWebForm does the same through WebLayoutHelper,
 * using control names resolved from the ids declared in the ControlDef attributes. Both the
 * allowed child node types and the offered commands depend on whether the group sits inside a
 * FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "GroupMainTabResponsiveTable" and "GroupControl" are the ones GetAbstractWebForm
	/// passes to GetControlNameFromId, so renaming either here also requires changing that method.
	/// </summary>
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnSpecificNode, "MainGroupResponsiveTable_{InternalName}", true)] // Table responsive Main tab
	[ControlDef("GroupControl", ControlType_Enum.Table, ControlVisibilityType_Enum.OnSpecificNode, "{InternalName}", true)]
	[NodeDefinition("Group", false, @"LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.GB)]
		[Description("Class")]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		/// <summary>
		/// Only ResponsiveSizes has a visibility rule. It is shown only when the root WebFormNode
		/// uses the Responsive generator, and any other property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// This returns true only when a non-null default was produced, and the value itself goes
		/// out through the out parameter. Property names that are not handled here throw instead of
		/// returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			if (propertyName == "Caption")
			{
				// A space is inserted wherever a lowercase letter is directly followed by an
				// uppercase one. For example, "CustomerName" becomes "Customer Name", while
				// "ABCDef" stays unchanged because no lowercase letter precedes an uppercase one.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return value != null;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));	
		}


		#endregion

		#region Public

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Falls back to the base caption when Caption is null or empty, so the designer never
		/// shows a blank label for an untitled group.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return this.Caption;
			}
			
		}


		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder group;
			group = new StringBuilder();
			// A null Theme is passed as an empty class string rather than null.
			group.Append(WebForm.BeginGroup(this.InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref group, webFormPart);
			group.Append(WebForm.EndGroup());
			return group.ToString();

		}


		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder group;
			group = new StringBuilder();
			group.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The attributes are laid out inside the responsive table named by the
			// "GroupMainTabResponsiveTable" control id and are sized by this node's
			// ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref group, webFormPart);
			group.Append(WebLayoutHelper.EndGroup());
			return group.ToString();
		}

		/// <summary>
		/// Inside a FiltersNode only four input types are allowed. Inside an AttributesNode,
		/// attribute-level inputs are added before the general layout types. SDTVariableNode is
		/// offered only when the node is within an SDT. In every case the list ends with the four
		/// container types, so groups can always nest.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			var parentNode = this;
			if (parentNode.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (parentNode.IsInsideParentType<AttributesNode>())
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

				if (CommonHelpers.IsInsideSDT(parentNode))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections the sequence is empty, so none of the grid or
			// attribute generation commands are offered there.
			if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19922;
		}

		#endregion
	}
}
