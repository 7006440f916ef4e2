/*
 * Represents a free-style grid in the panel designer. Its appearance and selection settings are
 * kept by string key in the base node's property store. GetGridContentLayout wraps the layout of
 * the child FreeStyleSection between grid begin and end markers. The three Grid* properties gather
 * the variables, attributes and SDT variables found under that section. Every member looks up the
 * FreeStyleSection child again on each call and falls back to an empty result when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types.Options;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid",
		false,
		@"LanviRa.Resources.Icons, FreeStyleGrid",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]

	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		#region Node Properties

		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.StructuredData_SectionGridControl)]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Class
		{
			// Get and set share the "Class" key, so a value written here is what later reads and
			// the layout code receive.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(false)]
		[Category("Appearance")]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition(
			Values = "{Always;On Action;Platform Default}"
		)]
		[System.ComponentModel.DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { SetPropertyValue("ShowSelector", value); }
		}

		[NodePropertyDefinition(
			Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}"
		)]
		[System.ComponentModel.DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { SetPropertyValue("SelectionType", value); }
		}
		#endregion

		/// <summary>
		/// Grid markup is produced only when a FreeStyleSection child exists; without one the
		/// method returns an empty string, not null.
		/// </summary>
		protected override string GetGridContentLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();

			FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
			if (freeStyleSection != null)
			{
				System.Collections.Generic.Dictionary<string, object> gridProperties = new System.Collections.Generic.Dictionary<string, object>();
				// The SDT collection is passed only for SDT-based grids, and the default action
				// event only when ShouldGenerateDefaultAction agrees, so the dictionary may reach
				// BeginGrid with none, one or both keys.
				if (GridType == GridType_Enum.SDTGrid)
					gridProperties["collection"] = GetSDTCollection();
				if (ShouldGenerateDefaultAction())
					gridProperties["defaultAction"] = GetEventNameFromId("DefaultAction");

				// The order BeginGrid, section layout, EndGrid nests the section content inside
				// the grid element; appending out of this order would place the content outside
				// the grid.
				layout.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),
						this.AutoGrow,
						this.Class,
						true,
						this.InvisibleMode,
						true,
						this.Page,
						this.ShowSelector,
						this.SelectionType,
						gridProperties));

				// The section returns null when it has no Attributes child; StringBuilder.Append
				// ignores a null string, so an empty grid element is still emitted.
				layout.Append(freeStyleSection.GetLayout(s, layoutRoot));

				layout.Append(SDLayoutHelper.EndGrid());
			}

			return layout.ToString();
		}

		/// <summary>
		/// Only VariableNode children of the section's Attributes node are reported, each exposed
		/// as IGridVariableNode.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					AttributesNode attributes = freeStyleSection.GetChildByType<AttributesNode>();
					if (attributes != null)
						return attributes.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
				}

				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		/// <summary>
		/// The ".//Attribute" query reaches Attribute elements at any depth below the Attributes
		/// node, not only direct children.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					AttributesNode attributes = freeStyleSection.GetChildByType<AttributesNode>();
					if (attributes != null)
						return attributes.SelectElements<IGridAttributeNode>(".//Attribute");
				}

				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		/// <summary>
		/// SDT variables are collected at any depth below the section and then filtered.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<SDTVariableNode> sdtVariables = Enumerable.Empty<SDTVariableNode>();
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> sdtVariablesFiltered = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					sdtVariables = freeStyleSection.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode sdt in sdtVariables)
				{
					// A variable is kept only if no Grid element lies above it and the last
					// FreeStyleGrid ancestor returned is this node, so one belonging to an inner
					// grid is left to that grid.
					if (sdt.SelectSingleElement("ancestor::Grid") == null && sdt.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this) //the sdt is declared in content of the grid
						sdtVariablesFiltered.Add(sdt);
				}
				return sdtVariablesFiltered;
			}
		}

		/// <summary>
		/// This grid adds nothing to the load code.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

		}
		/// <summary>
		/// Always false, so the base class treats this grid's layout as never holding a selection
		/// variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}

    }
}
