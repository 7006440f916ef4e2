/*
 * Designer node for a group, a titled container that holds other nodes and is generated as a
 * table. Its attributes declare the child node types it may hold and two generated controls: the
 * group table and its main responsive table. Properties are kept in the node's property bag, and
 * their defaults and visibility come from GetDefaultValue and IsVisibleProperty.
 * GetSupportChildsTypes narrows the allowed children by the ancestor the group sits in. GetWebForm
 * and GetAbstractWebForm both write the children between begin-group and end-group markup. The
 * abstract form uses control names taken from the ControlDef ids, together with ResponsiveSizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The full set of child types the node declares. GetSupportChildsTypes returns the subset that
	// fits the current context.
	[ChildDefinition(typeof (VariableNode))]
	[ChildDefinition(typeof (AttributeNode))]
	[ChildDefinition(typeof (GroupNode))]
	[ChildDefinition(typeof (ColumnsNode))]
	[ChildDefinition(typeof (TabsNode))]
	[ChildDefinition(typeof (LineSeparatorNode))]
	[ChildDefinition(typeof (ActionNode))]
	[ChildDefinition(typeof (ActionGroupNode))]
	[ChildDefinition(typeof (SDTVariableNode))]
	[ChildDefinition(typeof (ActionsNode))]
	[ChildDefinition(typeof (AttributesNode))]
	[ChildDefinition(typeof(WebComponentNode))]
   [ChildDefinition(typeof(EmbeddedPageNode))]
	[ChildDefinition(typeof(ImageNode))]
	[ChildDefinition(typeof (TextBlockNode))]
	[ChildDefinition(typeof (GridNode))]
	[ChildDefinition(typeof (FreeStyleGridNode))]
	[ChildDefinition(typeof(LayoutGridNode))]
	[ChildDefinition(typeof (LayoutContentNode))]
	[ChildDefinition(typeof (MultipleSelectionNode))]
	[ChildDefinition(typeof (UserRegionNode))]
	[ChildDefinition(typeof (QueryViewerNode))]
	[ControlDef(ControlsInternalId.GroupControl, ControlType_Enum.Table, ControlVisibilityType_Enum.WhileGenerating, "{InternalName}", true)]
	[ControlDef(ControlsInternalId.MainResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.WhileGenerating, "MainGroupResponsiveTable_{InternalName}", true)]
	[ChildDefinition(typeof(WizardMainNode), notDefaultInstance: false)]
	[ChildDefinition(typeof(CollectionViewNode))]
	[NodeDefinition("Group", CaptionProperties = "Caption", InternalNameDescription= "ControlName", InternalNameVisible=true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		public GroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }
		
		// When no caption is set, it defaults from InternalName, split at camel-case boundaries in
		// GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver (nameof(InternalName))]
		[Description ("Title")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		[Category ("Appearance")]
		[DefaultValue("Group_Tabular")]
		[Description ("Class")]
		[BaseClassType(BaseClassTypesEnum.WPGroup)]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value);  }
		}
		// Visible only under the K2BooststrapForm generator. Its default depends on the group's
		// contents, so it is resolved again when nodes are added or removed.
		[BaseDesignerNodeVisibleResolver(DependencyProperties.OnParentChange)]
		[BaseDesignerNodeDefaultValueResolver(DependencyProperties.OnAddOrRemoveNode)]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
        {
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

      // ResponsiveSizes is the only property with a visibility rule here. Any other name throws,
      // and the message includes the property name and the node Path.
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
			if (propertyName == "ResponsiveSizes")
			{
				var node = (FormDesignerPart.RootElement as WebFormNode);
				return node.WebFormGenerator == WebFormGenerators_Enum.K2BooststrapForm;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
      } 

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
         value = null;
         switch (propertyName)
         {
            case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
               break;
				case "Caption":
					// InternalName is read from the bag passed in, not from this node, so the
					// default follows the values being edited.
					var internalName = properties.GetPropertyValue<string>("InternalName");
					if (internalName != null)
						value = Regex.Replace(internalName, @"([a-z])([A-Z])", "$1 $2"); // add space before uppercase letter after lowercase
					break;
            default:
               throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
         }
         // False when no default could be made, for example a Caption asked for while InternalName
         // is null.
         return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Shows the caption when there is one; a null or empty caption falls back to the base
		// caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Caption)) 
					return base.InternalCaption;
				else
                    return Caption;
			}
		}
		public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();
			// A null Theme is written as an empty class.
			result.Append(Artech.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));

			// Child nodes are written here, between the begin-group and end-group markup.
			WebFormHelper.GenerateAttributesInFormSection(this, result, webFormPart);

			result.Append(Artech.Genexus.Common.Helpers.WebForm.EndGroup());
			return result.ToString();
		}

       internal static class ControlsInternalId
       {
           public const string GroupControl = "GroupControl";
           public const string MainResponsiveTable = "GroupMainTabResponsiveTable";
       }

		#region Override Handlers

		// Inside a FiltersNode only inputs, actions and text blocks are allowed, plus the layout
		// containers at the end. In every other context the items of an attributes section are
		// allowed only under an AttributesNode, and the wider set of controls is added after them.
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
					yield return typeof (VariableNode);
					yield return typeof (AttributeNode);
				   yield return typeof (ActionNode);
				   yield return typeof (ActionGroupNode);
               yield return typeof (TextBlockNode);
				}
				yield return typeof (ActionsNode);
				yield return typeof (AttributesNode);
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
               
            // SDT variables can be children only when the group sits inside an SDT.
            if (SDTHandlingHelper.IsInsideSDT(this))
					yield return typeof (SDTVariableNode);
			}
			// Nested groups, columns, tabs and separators are allowed in every context.
			yield return typeof(GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}

		#endregion Override Handlers

       // Unlike GetWebForm, the control names here come from the ControlsInternalId entries
       // through GetControlNameFromId. The children are written as responsive rows sized by
       // ResponsiveSizes, and the helper appends them to result through ref.
       public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
       {
           StringBuilder result = new StringBuilder();
			  result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId(ControlsInternalId.GroupControl), (Theme != null ? Theme.ToString() : string.Empty), Caption));

			  WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId(ControlsInternalId.MainResponsiveTable), ResponsiveSizes, this, ref result, webFormPart);

           result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			  return result.ToString();
       }
   }
}
