/*
 * Defines the designer node for a single filter of a panel. It stores the filter's properties,
 * supplies defaults for Condition and ConditionAttributes, declares the variables the filter
 * needs, and emits its piece of layout XML. Nearly every default and output depends on the parent
 * FiltersNode's VisualizationMode. Native mode binds to the root element's SearchText variable,
 * and the other modes bind to this node's own FilterVariable. Several methods cast Parent to
 * FiltersNode and dereference it, so the node expects to sit directly under one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The variable and control ids declared here (TempFilterVariable, FilterVariable,
	/// FieldContainer) are the ids later passed to GetVariableNameFromId and GetControlNameFromId.
	/// Their name patterns embed InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Always, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.Always, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
	{
		/// <summary>
		/// Also used as the filter's name in the validation warning text.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition, DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Shown only for StringSearch filters (see IsVisibleProperty). Its default comes from
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName"), BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which reads the InternalName, BasedOn,
		/// FilterType and ConditionAttributes values named in the resolver.
		/// </summary>
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ConditionAttributes is the only property this node hides conditionally. Every other
			// name reports visible.
			if (propertyName == "ConditionAttributes")
			{
				return FilterType == FilterTypeEnum.StringSearch;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was built. FilterType values other than
		/// Standard and StringSearch, and any other property name, leave value null and return
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = FilterType;
				if (filterType == FilterTypeEnum.Standard)
				{
					value = GetStandardConditionDefaultValue(properties);
				}
				else if (filterType == FilterTypeEnum.StringSearch)
				{
					value = GetStringSearchConditionDefaultValue();
				}
				else
				{
					value = null;
				}
			}
			else if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else
			{
				value = null;
			}

			return value != null;
		}

		/// <summary>
		/// Starts with the BasedOn attribute when the filter is attribute-based. When the filter
		/// sits in a FiltersNode under a grid, it then appends the grid's string attributes and the
		/// string attributes behind grid variables loaded from attributes. Entries whose entity key
		/// is already listed are skipped, so each attribute appears once.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList conditionAttributesRef = new AttributeReferenceList();
			KBModel model = (KBModel)FormDesignerPart.Model;

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				conditionAttributesRef.ReferencedAttributes.Add(new KBObjectReference(attribute));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent.Parent as BaseGridNode;

				// The enum's default value is handled the same as WithBaseTable. Other grid types
				// contribute nothing beyond BasedOn.
				if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == default(GridType_Enum))
				{
					foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute gridAttribute = ((KBObjectReference)gridAtt.Attribute).GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type))
						{
							// Compares entity keys, so the BasedOn attribute added above is not
							// listed a second time.
							if (conditionAttributesRef.ReferencedAttributes.All(refAtt => refAtt.EntityKey != ((KBObjectReference)gridAtt.Attribute).EntityKey))
							{
								conditionAttributesRef.ReferencedAttributes.Add((KBObjectReference)gridAtt.Attribute);
							}
						}
					}

					// Only variables based on an attribute and loaded from it are considered.
					foreach (IGridVariableNode v in grid.GridVariables.Where(v => ((BasedOnReference)v.BasedOn).BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute attIn = ((BasedOnReference)v.BasedOn).GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attIn.Type))
						{
							// Here the variable's BasedOn ObjKey is compared against the keys
							// already collected.
							if (conditionAttributesRef.ReferencedAttributes.All(refAtt => refAtt.EntityKey != ((BasedOnReference)v.BasedOn).ObjKey))
							{
								conditionAttributesRef.ReferencedAttributes.Add(new KBObjectReference(attIn));
							}
						}
					}
				}
			}

			return conditionAttributesRef;
		}

		/// <summary>
		/// Builds one like-clause per condition attribute, joins them with " or ", and guards the
		/// whole expression with a trailing "when not &amp;var.IsEmpty()". For example, string
		/// attribute Name plus numeric Code with variable SearchText give: Name like "%" +
		/// &amp;SearchText + "%" or Code.ToString() like "%" + &amp;SearchText + "%" when not
		/// &amp;SearchText.IsEmpty(). An empty list returns null, so no default is reported.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = (KBModel)FormDesignerPart.Model;

				// Native mode searches through the root element's shared SearchText variable. The
				// other modes use this filter's own FilterVariable.
				string varName = ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native) ? FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : GetVariableNameFromId("FilterVariable");
				List<string> condition = new List<string>();
				foreach (KBObjectReference attReference in ConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)attReference.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						condition.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
					}
					else
					{
						// Non-string attributes are converted with ToString so the same like test
						// applies to them.
						condition.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
					}
				}

				return string.Join(" or ", condition) + " when not &" + varName + ".IsEmpty()";
			}

			return null;
		}

		/// <summary>
		/// Values are read from the supplied property bag rather than from this node's getters. A
		/// missing BasedOn, a non-attribute BasedOn (for example a domain) or an empty InternalName
		/// yields a ConditionType with null text instead of no default.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			Jalnora.Genexus.Common.Objects.Attribute att = null;
			string condition;

			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(FormDesignerPart.KBObject, null);
			}
			else
			{
				att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get((KBModel)FormDesignerPart.Model, basedOn.ObjKey);

				// Dispatches on the parent's VisualizationMode. Native and in-screen filters bind
				// to different variables and build different expressions.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOn, att);
				}

				value = new ConditionType(FormDesignerPart.KBObject, condition);
			}

			return value;
		}

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings plus an
        /// emptiness guard. Other types fall back to a ToString like test. The &lt;varName&gt; and
        /// &lt;attName&gt; placeholders are filled in afterwards, so the settings template may
        /// contain them as well.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            String condition = null;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            // Both placeholders must be replaced before returning. Any that are left would stay as
            // literal text in the condition.
            condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Strings use the settings template, and non-date types get an equality test. For DATE and
        /// DATETIME, two adjacent filters on the same attribute form a range. If the previous
        /// sibling matches, this node is the upper bound (&lt;=). Otherwise, if the next sibling
        /// matches, this node is the lower bound (&gt;=). Filters F1 and F2 in order, both on the
        /// same date attribute, yield F1 &gt;= and F2 &lt;=.
        /// </summary>
        private string GetConditionForInScreenFilter(Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// "[1]" looks only at the immediately adjacent sibling. A sibling of another node
				// type becomes null through the as cast.
				FilterNode precedingNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode followingNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				if (precedingNode != null &&
					precedingNode.BasedOn != null &&
					precedingNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					precedingNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)precedingNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (followingNode != null &&
					followingNode.BasedOn != null &&
					followingNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					followingNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)followingNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					// The preceding-sibling check above wins, so a middle filter in a run of three
					// becomes an upper bound.
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// The in-screen variant always binds to this node's FilterVariable, never to
			// SearchText.
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Picks the same variable as the default conditions: FilterVariable outside Native mode,
		/// and the root's SearchText in Native mode.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}

		/// <summary>
		/// StringSearch filters must be based on CHARACTER, VARCHAR or LONGVARCHAR. Any other type
		/// adds a warning-level message positioned at this node and fails validation. Standard
		/// filters always pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;

				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Native rendering cannot produce an SD layout and throws. OnDemand and FixedPosition each
		/// pick their own template table. Any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filters = Parent as FiltersNode;

			switch (filters.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);

				case VisualizationModeEnum.OnDemand:

					XmlNode onDemandFieldContainerTable = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
					return GetLayoutForOnScreenFilter(onDemandFieldContainerTable);

				case VisualizationModeEnum.FixedPosition:

					XmlNode topFieldContainerTable = GetTopFieldContainerTableLayoutControlName(layoutRoot);
					return GetLayoutForOnScreenFilter(topFieldContainerTable);

				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// Importing into a fresh XmlDocument deep-copies the template. The table in layoutRoot
			// stays untouched and can be reused for the next filter.
			XmlNode tableCopy = new XmlDocument().ImportNode(fieldContainerTable, true);

			// Get the FIELD tag which holds the GX variable
			UpdateFieldContent(tableCopy);

			// Gives each copied table this filter's own FieldContainer control name.
			SDLayoutHelper.SetProperty(tableCopy, "controlName", this.GetControlNameFromId("FieldContainer"));

			return tableCopy.OuterXml;
		}

		void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control-info properties are added only when a ControlInfoNode child exists.
			// Otherwise props stays empty.
			ControlInfoNode ln = GetChildByType<ControlInfoNode>();
			if (ln != null)
				ln.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Locates the data element bound to the placeholder "&amp;FilterVariable" and throws if
		/// the template lacks it. It reads the label position (case-insensitive, defaulting to
		/// PlatformDefault) and the optional CSS class from that element. It then replaces the
		/// whole content of its parent with markup generated for this node's variable.
		/// </summary>
		void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode fieldNode = tableNode.SelectSingleNode(@".//data[@attribute=""&FilterVariable""]");
			string text;

			XmlAttribute labelPositionAttribute;

			LabelPositionEnum labelPosition;

			if (fieldNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			labelPositionAttribute = fieldNode.Attributes["labelPosition"];
			if (labelPositionAttribute != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
			else
				labelPosition = LabelPositionEnum.PlatformDefault;

			XmlAttribute classAttribute = fieldNode.Attributes["class"];
			Dictionary<string, object> props;
			ClassType cssClass;
			if (classAttribute != null)
			{
				cssClass = new ClassType(base.FormDesignerPart.Model, classAttribute.Value);
			}
			else
			{
				cssClass = null;
			}
			props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// OnDemand binds the field to TempFilterVariable, which GetVariables declares only in
			// that mode. Other modes bind to FilterVariable.
			string variableName = ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand) ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable");
			text = SDLayoutHelper.Variable(variableName, labelPosition, Description, false, cssClass, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

			// Setting the parent's InnerXml replaces the placeholder data element itself together
			// with any siblings it had.
			fieldNode.ParentNode.InnerXml = text;
		}

		/// <summary>
		/// A lazy iterator, so nothing runs until the caller enumerates it. FilterVariable is
		/// always yielded. TempFilterVariable is added only in OnDemand mode. Both variables are
		/// typed alike: from the domain when BasedOn is a domain, and otherwise by looking up
		/// ObjKey as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FilterNode node = this;
			KBModel model = (KBModel)this.FormDesignerPart.Model;

			Variable variable = new Variable(varPart);
			if (node.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(model, node.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(variable, @"FilterVariable");

			if ((node.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variable = new Variable(varPart);
				if (node.BasedOn.BasedOn == BasedOnType.Domain)
				{
					variable.DomainBasedOn = KBObject.Get(model, node.BasedOn.ObjKey) as Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(variable, @"TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer the date-specific template table. If that table is
		/// absent, or for any other type, it returns the generic TopFiltersFieldContainer table,
		/// which may itself be null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = this.BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;

			string tableName = (type == eDBType.DATE) ? "TopFiltersDateFieldContainer" : (type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";


			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));

			if (node != null)
			{
				return node;
			}

			return layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
		}

		/// <summary>
		/// Same selection as the fixed-position lookup, but over the OnDemand template tables.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;
			string tableName = (type == eDBType.DATE) ? "OnDemandFiltersDateFieldContainer" : (type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";

			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));

			if (node != null)
			{
				return node;
			}

			return layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
