/*
 * Builds the designer tree and layout text for a free-style grid in a panel. FreeStyleGridNode
 * owns a FreeStyleSectionNode, which in turn holds an AttributesNode whose children are plain
 * variables, attributes or SDT variables. The grid's layout is the section's layout wrapped
 * between SDLayoutHelper.BeginGrid and EndGrid output. The section can be filled from candidate
 * attributes, and the grid's Grid* properties walk back down the same tree to list the variables,
 * attributes and SDT variables it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Resolvers;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Hands the work to the first AttributesNode child and returns null when there is none;
		/// appending that null to a StringBuilder adds nothing.
		/// </summary>
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)

		{
			AttributesNode atts = GetChildByType<AttributesNode>();
			if (atts != null)
			{
				return atts.GetLayout(s, layoutRoot);
			}
			return null;
		}

		/// <summary>
		/// A null or empty list leaves the section unchanged. Otherwise one new AttributesNode is
		/// filled completely and only then attached, so each call with candidates adds another
		/// AttributesNode.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
				AddNewChild(atts);
			}
		}

		/// <summary>
		/// Assumes Parent is a BaseGridNode. The checks run in order: a grid SDT wins over
		/// useAttributes, so an SDT grid always gets SDT variable nodes. Without an SDT and with
		/// useAttributes false, a plain variable is made. With useAttributes true, only attributes
		/// based on a KB attribute get a node; any other candidate is dropped silently. For
		/// example, a grid without an SDT and useAttributes false turns every candidate into a
		/// VariableNode, copying BasedOn and the default visibility.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVar = null;
			VariableNode var = null;
			AttributeNode attNode = null;
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				// SDT members take the candidate's Field but not its visibility default.
				sdtVar = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sdtVar.SDT = (Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
			}
			else if (!useAttributes)
			{
				var = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(var);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				// The node refers to the KB attribute by the key taken from the candidate's
				// BasedOn.
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				attNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(attNode);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}

	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{

		}

		#region Header + fixed settings properties

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.PanelFreeStyleControlBase)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// AutoGrow
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		/// <summary>
		/// Invisible mode
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Selector
		/// </summary>
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { SetPropertyValue("ShowSelector", value); }
		}

		/// <summary>
		/// Selection type
		/// </summary>
		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { SetPropertyValue("SelectionType", value); }
		}
		#endregion Header + fixed settings properties

		#region Layout Grid

		/// <summary>
		/// Without a section the result is an empty string, so no grid tags are written at all.
		/// Options carry the SDT collection only for SDT grids, and a default action event only
		/// when ShouldGenerateDefaultAction allows it. The begin tag, section layout and end tag
		/// must be appended in that order.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
			if (section == null)
				return sb.ToString();
			Dictionary<string, Object> options = new Dictionary<string, object>();

			#region add variables/attributes/sdt

			if (GridType == GridType_Enum.SDTGrid)
			{
				options["collection"] = GetSDTCollection();
			}

			#endregion add variables/attributes/sdt

			if (ShouldGenerateDefaultAction())
				options["defaultAction"] = GetEventNameFromId("DefaultAction");

			#region Begin Grid tag

			sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow,
				Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, options));

			#endregion Begin Grid tag

			#region add section

			sb.Append(section.GetLayout(s, layoutRoot));

			#endregion add section

			#region End Grid

			sb.Append(SDLayoutHelper.EndGrid());

			#endregion End Grid

			return sb.ToString();
		}
		#endregion

		#region Load

		/// <summary>
		/// Returns the variable nodes
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode lStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (lStyleSectionNode != null)
				{
					AttributesNode lAttributesNode = lStyleSectionNode.GetChildByType<AttributesNode>();
					if (lAttributesNode != null)
					{
						// Takes the VariableNode children of the AttributesNode; any that do not
						// implement IGridVariableNode come through as null.
						return lAttributesNode.GetChildrenByType<VariableNode>().Select(v => { return v as IGridVariableNode; });
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		/// <summary>
		/// Returns the attribute nodes
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode lStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (lStyleSectionNode != null)
				{
					AttributesNode lAttributesNode = lStyleSectionNode.GetChildByType<AttributesNode>();
					if (lAttributesNode != null)
					{
						// The ".//Attribute" selection reaches attribute nodes at any depth below
						// the AttributesNode, not only direct children.
						return lAttributesNode.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		/// <summary>
		/// Collects SDTVariable nodes anywhere under the section. A node is skipped when it has a
		/// Grid ancestor. It is kept only when the last entry of its FreeStyleGrid ancestor
		/// selection is this grid, so an SDT variable is claimed by a single free-style grid.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Starts as an empty list so the loop below runs zero times when there is no
				// section.
				IEnumerable<BaseDesignerNode> Nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> NodesChildren = new BaseCollection<IGridSDTVariableNode>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if(section != null)
				{
					Nodes = section.SelectElements(".//SDTVariable");
				}
				foreach(SDTVariableNode Node in Nodes)
				{
					if (Node.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parents = Node.SelectElements("ancestor::FreeStyleGrid");
						if (((IList<BaseDesignerNode>)parents)[((ICollection<BaseDesignerNode>)parents).Count - 1] == this)
						{
							NodesChildren.Add(Node);
						}
					}
				}
				return NodesChildren;
			}
		}

		#endregion Load

		/// <summary>
		/// A free-style grid adds no load code beyond what the base grid writes.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)

		{
		}

		/// <summary>
		/// Reports that the layout never contains a selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}

}
