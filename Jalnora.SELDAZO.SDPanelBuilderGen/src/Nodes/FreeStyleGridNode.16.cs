/*
 * Defines the designer node for a free-style grid. Its layout, variables, attributes and SDT
 * variables all come from its FreeStyleSectionNode child. Appearance and selection settings are
 * kept in the base node's property store and passed to SDLayoutHelper.BeginGrid when layout text
 * is built. Each query property returns an empty sequence when the section, or the section's
 * AttributesNode, is missing.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.UI.Framework.Controls;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Collections.Generic;
using Artech.Genexus.Common.Types;
using Artech.Common.Collections;
using System.Linq;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, 
		iconResource: "LanviRa.Resources.Icons, FreeStyleGrid", 
		resourceTypeForIcon: typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Each property below reads and writes its value through the base property store, keyed by
		/// its own name, and declares its default with DefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.GenericWeb)]
		[Category("Appearance")]
		[DefaultValue("K2BT_FreeStyleGrid")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(nameof(Class)); }
			set{ SetPropertyValue(nameof(Class), value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>(nameof(AutoGrow)); }
			set{ SetPropertyValue(nameof(AutoGrow), value); }
		}		

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
			set{ SetPropertyValue(nameof(InvisibleMode), value); }
		}

		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>(nameof(ShowSelector)); }
			set { SetPropertyValue(nameof(ShowSelector), value); }
		}

		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>(nameof(SelectionType)); }
			set { SetPropertyValue(nameof(SelectionType), value); }
		}

		/// <summary>
		/// Produces an empty string when there is no FreeStyleSectionNode child, so a grid without
		/// a section adds no layout at all.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
			if (section != null)
			{
				// BeginGrid always gets a dictionary, even an empty one. It holds "collection"
				// only for SDT-based grids, and "defaultAction" only when
				// ShouldGenerateDefaultAction is true.
				Dictionary<string, object> extendedProperties = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
					extendedProperties["collection"] = GetSDTCollection();
				if (ShouldGenerateDefaultAction())
					extendedProperties["defaultAction"] = GetEventNameFromId("DefaultAction");
				// Order matters: the section's layout is appended between BeginGrid and EndGrid,
				// so its content sits inside the grid's opening and closing text.
				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, extendedProperties));
				// GetLayout returns null when the section has no AttributesNode, and appending a
				// null string to a StringBuilder adds nothing.
				sb.Append(section.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndGrid());
			}

			return sb.ToString();
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				// Only direct VariableNode children of the AttributesNode count; variables nested
				// deeper are not returned.
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
                    AttributesNode atts = section.GetChildByType<AttributesNode>();					
                    if (atts != null)
                        return atts.GetChildrenByType<VariableNode>().Select<VariableNode, IGridVariableNode>(v => v);
				}				
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{                    
					AttributesNode atts = section.GetChildByType<AttributesNode>();
                    if(atts != null)
						return atts.SelectElements(@".//Attribute").Select(a => a as IGridAttributeNode);
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// sdts starts as an empty list, so a missing section makes the loop run zero times
				// and an empty collection is returned.
				IEnumerable<BaseDesignerNode> sdts = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> ownerSdts = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
					sdts = section.SelectElements(@".//SDTVariable");
				
				foreach (SDTVariableNode sdt in sdts)
				{
					// An SDT variable is kept only if it has no Grid ancestor and the last
					// FreeStyleGrid ancestor returned is this node. Variables that resolve to
					// another free-style grid are therefore left out.
					if (sdt.SelectSingleElement("ancestor::Grid") == null
						&& sdt.SelectElements("ancestor::FreeStyleGrid").Last() == this)
						ownerSdts.Add(sdt);
				}

				return ownerSdts;
			}
		}

		/// <summary>
		/// Deliberately empty, so this grid adds no specific load code to the builder.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Always reports that no selection variable appears in this grid's layout.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
	}
}
