/*
 * Models an attributes section of a panel designer. Its settings are kept in a property bag
 * through GetPropertyValue and SetPropertyValue. Several members find their layout slot by looking
 * for a LayoutDefinitionAttributesNode whose InternalName equals LayoutSlotName under the parent
 * LayoutContentNode, and take defaults and XPath targets from it. Layout XML for both GetLayout
 * and ApplyTransformation comes from the same SDLayoutHelper table builder, fed with
 * ResponsiveSizes and the root SDForm's grid scroll height map. When BasedOnSDT is set, the node
 * declares an SDT variable and builds SDT field children instead of attribute or variable
 * children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control id "MainAttributesTable" and variable id "SDTVariable" declared here are the
	/// keys that GetControlNameFromId and GetVariableNameFromId use further down.
	/// </summary>
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
				  InternalNameVisible = true,
				  InternalNameDescription = "Name",
				  CaptionProperties = "InternalName")]
	[ControlDef("MainAttributesTable", ControlType_Enum.table, ControlVisibilityType_Enum.OnPrompt, "AttributesTable_{InternalName}", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode , IVariablesGenerator, IGetCommands
	{
		/// <summary>
		/// Falls back to the base caption whenever InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Read-only slot name that links this node to a LayoutDefinitionAttributesNode by
		/// InternalName; IsVisibleProperty shows it only when the parent is a LayoutContentNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		public DescriptionLayoutEnum DescriptionsLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Null when no reference is set or when the resolved object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		/// <summary>
		/// An empty level together with a set BasedOnSDT makes GetLevelSDT return this node's own
		/// SDT variable name.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		/// <summary>
		/// DescriptionsLayout always reports a default; ResponsiveSizes reports one only when the
		/// helper returns non-null; any other property name returns false, since value is still
		/// null at the end.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "DescriptionsLayout")
			{
				// Without a slot there is no layout definition to consult, so the platform default
				// is used.
				if (string.IsNullOrEmpty(this.LayoutSlotName))
					value = DescriptionLayoutEnum.PlatformDefault;
				else
					value = GetDescriptionsLayoutFromLayoutObject();
				return true;
			}
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

				return (value != null);
			}
			return (value != null);
		}


		/// <summary>
		/// Returns the DefaultDescriptionsLayout of the first layout attributes child whose
		/// InternalName equals LayoutSlotName, or PlatformDefault when none matches.
		/// </summary>
		private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attributesForSlot = ((this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			if (attributesForSlot == null)
				return DescriptionLayoutEnum.PlatformDefault;
			else
				return attributesForSlot.DefaultDescriptionsLayout;
		}

		/// <summary>
		/// LayoutSlotName is the only property whose visibility depends on anything; every other
		/// property name is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "LayoutSlotName" || (this.Parent != null && this.Parent is LayoutContentNode);
		}

		/// <summary>
		/// Yields the same six commands in a fixed order, creating new instances on each
		/// enumeration.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		/// <summary>
		/// Inside a BaseGridNode, the grid's GridSummary control name is passed to the table
		/// builder as "layoutName"; elsewhere an empty dictionary is passed.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> vars;
			if(this.Parent is BaseGridNode)
			{
				vars = new Dictionary<string, object>();
				vars.Add("layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary"));
			}
			else
			{
				vars = new Dictionary<string, object>();
			}
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), vars, ((this.FormDesignerPart.RootElement) as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Unlike GetLayout, this builds the table with null variables. It parses the result and
		/// keeps only the inner XML of its root element, so the wrapping element is dropped.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), null, ((this.FormDesignerPart.RootElement) as SDForm).GetGridScrollHeightMap()));
			string tableXml = doc.DocumentElement.InnerXml;

			// The slot's XPath expression selects every place in the layout where this section's
			// table goes.
			LayoutDefinitionAttributesNode attributesForSlot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode modifiedNode in xml.SelectNodes(attributesForSlot.AttributesTableXpathSearchExpression))
			{
				// Each match is renamed to this node's table control and has its content replaced
				// with the same table XML string.
				SDLayoutHelper.SetProperty(modifiedNode, "controlName", this.GetControlNameFromId("MainAttributesTable"));
				modifiedNode.InnerXml = tableXml;
			}
		}

		/// <summary>
		/// Maps the slot's AttributesTable control name to this node's MainAttributesTable control
		/// name; the indexer overwrites an existing key instead of throwing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionAttributesNode attributesForSlot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[attributesForSlot.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
		}

        /// <summary>
        /// Null unless the parent is a LayoutContentNode with a slot matching LayoutSlotName.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                LayoutDefinitionAttributesNode atts = null;
                // If node is inside layout, get layout information
                if (this.Parent is LayoutContentNode)
                {
                    atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == LayoutSlotName);
                }
                if (atts != null)
                {
                    return atts.DefaultAttributeClass;
                }
                return null;
            }
        }

        /// <summary>
        /// Defaults to true when the node is not in a layout or no slot matches.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            // If node is inside layout, get layout information
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
            {
                atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == LayoutSlotName);
            }
            if (atts != null)
            {
                return atts.DefaultAttributeReadonlyValue;
            }
            return true;
        }

        /// <summary>
        /// Uses the same slot lookup as GetDefaultAttributeReadonlyValue and also falls back to
        /// true.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            // If node is inside layout, get layout information
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
            {
                atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == LayoutSlotName);
            }
            if (atts != null)
            {
                return atts.DefaultAttributeEnabledValue;
            }
            return true;
        }

		/// <summary>
		/// Yields at most one variable. It is typed with a custom type built from the referenced
		/// SDT and tagged "SDTVariable" so BasedOnSDTVariableName can find its name; with no
		/// BasedOnSDT, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable variableSDT = new Variable(varPart);
				variableSDT.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.SDT));
				yield return new FormVariable(variableSDT, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName()
		{
			return (string) GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Only a node with its own SDT and an empty level answers directly. Any other case,
		/// including a null BasedOnSDT or a non-empty level such as "Items", asks SDTHandlingHelper
		/// for the defining node: a grid supplies its main SDT, another AttributesNode recurses,
		/// and anything else throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return BasedOnSDTVariableName();
			}
			else
			{
				BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
				if (node is BaseGridNode)
				{
					return (node as BaseGridNode).GetMainSDT();
				}
				else if (node is AttributesNode)
				{
					return (node as AttributesNode).GetLevelSDT();
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
				}
			}
		}

		/// <summary>
		/// Adds one child per candidate. BasedOnSDT decides the child kind, so useAttributes only
		/// matters when there is no SDT: true adds attribute nodes and false adds variable nodes
		/// based on the same BasedOn.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidateAttribute in candidateAttributes)
			{
				if(this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode newAttributeNode = new AttributeNode(this, this.FormDesignerPart);
						newAttributeNode.CandidateInternalName = candidateAttribute.Name;
						newAttributeNode.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
						newAttributeNode.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(newAttributeNode);
					}
					else
					{
						VariableNode newVariableNode = new VariableNode(this, this.FormDesignerPart);
						newVariableNode.CandidateInternalName = candidateAttribute.Name;
						newVariableNode.BasedOn = candidateAttribute.BasedOn;
						newVariableNode.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(newVariableNode);
					}
				}
				else
				{
					SDTVariableNode newSDTVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
                    // The candidate name is prefixed with the SDT name and an underscore, so SDT
                    // "Customer" and field "Name" give "Customer_Name", while Field keeps the bare
                    // field name.
                    newSDTVariableNode.CandidateInternalName = BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + candidateAttribute.Name;
					newSDTVariableNode.Field = candidateAttribute.Name;
					newSDTVariableNode.Visible = candidateAttribute.VisibleDefault;
					this.AddNewChild(newSDTVariableNode);
				}
			}
		}

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19925;
		}
	}
}
