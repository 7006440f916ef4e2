/*
 * Defines the designer node for a free-style grid, whose appearance and selection settings are
 * stored by name through GetPropertyValue and SetPropertyValue. Its layout is the child
 * FreeStyleSectionNode's layout wrapped between SDLayoutHelper.BeginGrid and EndGrid. The grid
 * variable, attribute and SDT-variable overrides all search under that same section child and its
 * Attributes node. When the section child is absent, they return empty results.
 */
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;
using Jalnora.Common.Collections;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", DisplayName = "", ToolTipText = "", Icon = typeof(Icons), DisplayNameAttribute = "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#region Properties
		/// <summary>Indicates the class of the grid control.</summary>
		[DefaultValue("K2BT_FreeStyleGrid"), NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.WorkWithInfoControl), Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>Indicates whether the panel must be resized when its content change.</summary>
		[DefaultValue(false), NodePropertyDefinition, Category("Appearance")]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		/// <summary>Indicates the behaviour of the panel controls when they become invisible.</summary>
		[DefaultValue(InvisibleModeEnum.KeepSpace), NodePropertyDefinition, Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>Indicates the type of the visibility selector.</summary>
		[DefaultValue(ShowSelectorEnum.PlatformDefault), NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { SetPropertyValue("ShowSelector", value); }
		}

		/// <summary>Indicates the type of the selection behavior.</summary>
		[DefaultValue(SelectionTypeEnum.PlatformDefault), NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { SetPropertyValue("SelectionType", value); }
		}

		#endregion
		#region Layout
		/// <summary>
		/// Produces an empty string when there is no FreeStyleSectionNode child, since nothing is
		/// appended to the builder.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			FreeStyleSectionNode freestyleSc = GetChildByType<FreeStyleSectionNode>();

			if (freestyleSc != null)
			{
				// Extra grid options go only into this dictionary: "collection" is set only for
				// SDT grids, and "defaultAction" only when ShouldGenerateDefaultAction allows it.
				// Otherwise the dictionary is passed empty.
				Dictionary<string, object> customProperties = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
					customProperties["collection"] = GetSDTCollection();
				if (ShouldGenerateDefaultAction())
					customProperties["defaultAction"] = this.GetEventNameFromId("DefaultAction");

				sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), AutoGrow, Class, isFullPanel: true, invisMode: InvisibleMode, usedInQuery: true, gridPage: Page, showSel: ShowSelector, selType: SelectionType, customProperties: customProperties));
				// The section returns null when it has no Attributes child. StringBuilder.Append
				// ignores a null string, so the result is then just the begin and end grid markup.
				sb.Append(freestyleSc.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndGrid());
			}

			return sb.ToString();
		}
		#endregion

		#region overrides
		/// <summary>
		/// Yields only the VariableNode children taken directly from the section's Attributes node.
		/// Any other child types are ignored.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode node = GetChildByType<FreeStyleSectionNode>();
				if (node != null)
				{
					AttributesNode attsNode = node.GetChildByType<AttributesNode>();

					if (attsNode != null)
						return attsNode.GetChildrenByType<VariableNode>().Select(v => (IGridVariableNode)v);
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}
		/// <summary>
		/// Unlike GridVariables, this uses the ".//Attribute" path, which matches Attribute
		/// elements at any depth below the Attributes node, not just its direct children.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode node = GetChildByType<FreeStyleSectionNode>();
				if (node != null)
				{
					AttributesNode attsNode = node.GetChildByType<AttributesNode>();

					if (attsNode != null)
						return attsNode.SelectElements<IGridAttributeNode>(".//Attribute");
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}
		/// <summary>
		/// Searches the whole section subtree for SDTVariable elements and then filters them. The
		/// result is built into a new collection each time the property is read.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<SDTVariableNode> vars = Enumerable.Empty<SDTVariableNode>();

				FreeStyleSectionNode node = GetChildByType<FreeStyleSectionNode>();
				if (node != null)
					vars = node.SelectElements<SDTVariableNode>(".//SDTVariable");

				BaseCollection<IGridSDTVariableNode> collectionVars = new BaseCollection<IGridSDTVariableNode>();

				foreach (SDTVariableNode var in vars)
				{
					// A variable that has any Grid ancestor is skipped entirely, before the
					// FreeStyleGrid check runs.
					if (var.SelectSingleElement("ancestor::Grid") == null) //no es de infonested.
						if (var.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
							collectionVars.Add(var);
				}

				return collectionVars;
			}
		}
		/// <summary>
		/// Appends specific code to the LoadCode method for the grid generator program. It is an opportunity to add
		/// functionality to the generator (support for new events, for instance).
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{ }
		/// <summary>
		/// The free-style grid always reports that its layout has no selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
		#endregion
	}
}
