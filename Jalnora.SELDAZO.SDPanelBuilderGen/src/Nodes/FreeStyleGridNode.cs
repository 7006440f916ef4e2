/*
 * Defines a freestyle grid node whose content is taken from a single freestyle section child. The
 * layout wraps the section's own layout in a grid element that carries the node's appearance and
 * selection properties. The grid variables, attributes and SDT variables that the base grid class
 * works with are collected from that section. With no section the layout is empty and all three
 * collections are empty.
 */
using Artech.Architecture.BL.Framework;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Filters, section, attributes, orders and actions are the allowed children; CollectionOrder
	/// gives the position of the last three.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "ControlName", Description = "FreeStyleGrid", CaptionProperties = "InternalName")]

	[ChildDefinition(typeof(FiltersNode), false, true)]
	[ChildDefinition(typeof(FreeStyleSectionNode), false, true)]
	[ChildDefinition(typeof(AttributesNode), false, true, CollectionOrder = 1)]
	[ChildDefinition(typeof(OrdersNode), false, true, CollectionOrder = 2)]
	[ChildDefinition(typeof(ActionsNode), false, true, CollectionOrder = 3)]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		#region Public Properties
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AutoGrow
		{
			get { return this.GetPropertyValue<bool>("AutoGrow"); }
			set { this.SetPropertyValue("AutoGrow", value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Values lists the display names offered for the enum's members.
		/// </summary>
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return this.GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { this.SetPropertyValue("ShowSelector", value); }
		}

		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return this.GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { this.SetPropertyValue("SelectionType", value); }
		}
		#endregion

		#region Override methods
		/// <summary>
		/// Returns an empty string when there is no freestyle section. The SDT collection is added
		/// only for an SDTGrid, and the default action only when ShouldGenerateDefaultAction allows
		/// it.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder xml = new StringBuilder();
			FreeStyleSectionNode freestyleSection = this.GetChildByType<FreeStyleSectionNode>();
			if (freestyleSection != null)
			{
				Dictionary<string, object> gridArgs = new Dictionary<string, object> {
					{ "pullToRefresh", this.PullToRefresh },
					{ "emptyDataSetBackground", this.EmptyGridBackground },
					{ "emptyDataSetBackgroundClass", this.EmptyGridBackgroundClass.ToString() },
					{ "emptyDataSetText", this.EmptyGridText },
					{ "emptyDataSetTextClass", this.EmptyGridTextClass.ToString() }
				};
				if (this.GridType == GridType_Enum.SDTGrid)
				{
					gridArgs["collection"] = GetSDTCollection();
				}
				if (ShouldGenerateDefaultAction())
				{
					gridArgs["defaultAction"] = GetEventNameFromId("DefaultAction");
				}
				xml.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),this.AutoGrow,this.Class,true,this.InvisibleMode,true,this.Page,this.ShowSelector, this.SelectionType, gridArgs));
				xml.Append(freestyleSection.GetLayout(s, layoutRoot));
				xml.Append(SDLayoutHelper.EndGrid());
			}
			return xml.ToString();
		}


		/// <summary>
		/// Only VariableNode children directly under the section's attributes node are counted as
		/// grid variables.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode freestyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSection != null)
				{
					AttributesNode attributesNode = freestyleSection.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						return attributesNode.GetChildrenByType<VariableNode>().Select(v => { return v as IGridVariableNode; });
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		/// <summary>
		/// The .//Attribute path collects attributes at any depth under the section's attributes
		/// node.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode freestyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSection != null)
				{
					AttributesNode attributesNode = freestyleSection.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						return attributesNode.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		/// <summary>
		/// Searches the whole section at any depth, then keeps only the variables that belong to
		/// this grid.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<SDTVariableNode> sdtVariables = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freestyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSection != null)
				{
					sdtVariables = freestyleSection.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				// An SDT variable is kept when it has no Grid ancestor and the last FreeStyleGrid
				// ancestor returned is this node, so variables inside a nested grid are left to
				// that grid.
				foreach (SDTVariableNode sdtNod in sdtVariables)
				{
					// it's in this grid , not another
					if (sdtNod.SelectSingleElement("ancestor::Grid") == null && sdtNod.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
					{
						gridSDTVariables.Add(sdtNod);
					}
				}
				return gridSDTVariables;
			}
		}

		/// <summary>
		/// A freestyle grid adds no specific load code.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			//Currently no action done
			return;
		}

		/// <summary>
		/// Reports that no selection variable appears in the layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			// this constol does not have selection types.
			return false;
		}
		#endregion
	}


}
