/*
 * Defines the designer node for a free-style grid. Its appearance and selection properties are
 * read and written through the base node's property store by name. It renders its layout by
 * wrapping the child section's layout between SDLayoutHelper.BeginGrid and EndGrid. The
 * GridVariables, GridAttributes and GridSDTVariables overrides all look through the child
 * FreeStyleSectionNode. Each returns an empty sequence when that section, or the AttributesNode
 * under it, is absent.
 */
using Jalnora.SELDAZO.ObjectDesigner.Design.Impl;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(ObjectDesigner.UDM.BaseDesignerNode parent, ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

		/// <summary>
		/// Stored under the key "Class". It is tagged with the FreeStyleGrid base class type, and
		/// its default comes from ControlClassDefaultResolver.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AutoGrow
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoGrow");
			}
			set
			{
				base.SetPropertyValue("AutoGrow", value);
			}
		}


		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// The Values string gives the display names Always, On Action and Platform Default for the
		/// selector choices.
		/// </summary>
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get
			{
				ShowSelectorEnum ret = base.GetPropertyValue<ShowSelectorEnum>("ShowSelector");
				return ret;
			}
			set
			{
				base.SetPropertyValue("ShowSelector", value);
			}
		}

		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get
			{
				SelectionTypeEnum ret = base.GetPropertyValue<SelectionTypeEnum>("SelectionType");
				return ret;
			}
			set
			{
				base.SetPropertyValue("SelectionType", value);
			}
		}


		/// <summary>
		/// Returns an empty string when there is no FreeStyleSectionNode child. Otherwise it
		/// appends the begin-grid markup, then the section's layout, then the end-grid markup, in
		/// that order. The properties dictionary gets a "collection" entry only for SDT grids, and
		/// a "defaultAction" entry only when ShouldGenerateDefaultAction is true.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			FreeStyleSectionNode Section = base.GetChildByType<FreeStyleSectionNode>();

			if (Section != null)
			{
				Dictionary<string, object> propertiesDictionary = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
				{
					propertiesDictionary["collection"] = GetSDTCollection();
				}
				if (ShouldGenerateDefaultAction())
				{
					propertiesDictionary["defaultAction"] = GetEventNameFromId("DefaultAction");
				}

				// The current AutoGrow, Class, InvisibleMode, Page, ShowSelector and SelectionType
				// values are passed in, so they shape the opening grid markup.
				string gridLayout = SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, propertiesDictionary);
				sb.Append(gridLayout);

				// The section returns null when it has no AttributesNode; StringBuilder.Append
				// then adds nothing, leaving an empty grid body.
				sb.Append(Section.GetLayout(s, layoutRoot));

				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGrid());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only VariableNode children of the section's AttributesNode are returned, found by type
		/// rather than by a path search.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode attributesNode = section.GetChildByType<AttributesNode>();
                    if (attributesNode != null)
						return attributesNode.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                }
				return Enumerable.Empty<IGridVariableNode>();
			}
        }

		/// <summary>
		/// Unlike GridVariables, this uses the descendant path .//Attribute, so Attribute elements
		/// nested deeper under the AttributesNode are included too.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					AttributesNode attributesNode = section.GetChildByType<AttributesNode>();
					if (attributesNode != null)
						return attributesNode.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Starts as an empty list, so the loop below runs zero times when there is no
				// section.
				IEnumerable<BaseDesignerNode> sdts = new List<BaseDesignerNode>();
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> sdtVariableList = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					sdts = section.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode sdt in sdts)
				{
					//grid of this level
					if (sdt.SelectSingleElement("ancestor::Grid") == null)
					{
						var sdtGrids = sdt.SelectElements("ancestor::FreeStyleGrid");
						// The variable is kept only when the last FreeStyleGrid ancestor in the
						// returned list is this node, so variables inside nested free-style grids
						// are left to those grids.
						if (sdtGrids[sdtGrids.Count - 1] == this)
						{
							sdtVariableList.Add(sdt as IGridSDTVariableNode);
						}
					}
				}

				return sdtVariableList;
			}
		}
		/// <summary>
		/// A free-style grid adds no grid-specific load code.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Returns false, so the base class treats this grid's layout as holding no selection
		/// variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
