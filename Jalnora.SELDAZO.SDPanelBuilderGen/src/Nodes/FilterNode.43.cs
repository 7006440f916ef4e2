/*
 * Defines a designer node for one filter of a grid's filter list, whose parent is expected to be a
 * FiltersNode. That parent's VisualizationMode drives most decisions. Native mode binds conditions
 * to the root element's shared SearchText variable and generates no layout. FixedPosition and
 * OnDemand modes use this node's own FilterVariable, and OnDemand adds a TempFilterVariable that
 * is bound in the layout. GetDefaultValue builds the default ConditionAttributes and Condition
 * text, GetVariables declares the variables, InternalValidateData checks string-search typing, and
 * GetLayout copies a template table from the layout and rewrites its data element for this filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using BasedOnType = Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids FieldContainer, FilterVariable and TempFilterVariable declared here are the ids
	/// later passed to GetControlNameFromId and GetVariableNameFromId, with {InternalName} filled
	/// from this node's internal name.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Public, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Overrides

		/// <summary>
		/// The caption is just the internal name, which matches CaptionProperties = "InternalName"
		/// in the node definition.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}
		#endregion

		#region Properties
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Marked NotNull, and most methods below dereference BasedOn without a null check, so a
		/// node without it fails during variable, layout or validation work.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// FilterType chooses which default-condition builder GetDefaultValue uses and whether
		/// ConditionAttributes is shown.
		/// </summary>
		[DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// The visibility resolver is keyed on FilterType because IsVisibleProperty shows this list
		/// only for StringSearch filters.
		/// </summary>
		[NodePropertyDefinition(NotNull=false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The default-value resolver lists exactly the properties the default condition is built
		/// from: InternalName and BasedOn for Standard, ConditionAttributes for StringSearch, and
		/// FilterType to choose between them.
		/// </summary>
		[NodePropertyDefinition(NotNull=false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get => GetPropertyValue<bool>("NoSkip");
			set => SetPropertyValue("NoSkip", value);
		}

		#endregion

		/// <summary>
		/// Only ConditionAttributes is ever hidden; every other property name reports visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{                                  
			if(propertyName == "ConditionAttributes")
			{
				return FilterType == FilterTypeEnum.StringSearch;
			}
			
			return true;
		}
        
        /// <summary>
        /// Returns true only when a non-null default was produced. A Standard filter always gets a
        /// ConditionType object, even if its text is null, so it returns true. A StringSearch
        /// filter with no condition attributes yields null and returns false, and any other
        /// property name also returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
			else if(propertyName == "Condition")
			{
				switch (FilterType)
				{
					case FilterTypeEnum.StringSearch:
						value = GetStringSearchConditionDefaultValue();
						break;
					case FilterTypeEnum.Standard: 
						value = GetStandardConditionDefaultValue(properties); 
						break;
					default: value = null; break;
				}
			}
			else
				value = null;

			return value != null;
		}

        /// <summary>
        /// Collects attributes in order: the BasedOn attribute (of any type), then string-typed
        /// grid attributes, then string-typed attributes behind grid variables loaded from
        /// attributes. Entries are de-duplicated by entity key, so if BasedOn is a string attribute
        /// that is also a grid column, it appears once.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList result = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                // The casts assume FormDesignerPart is a KBObjectPart whose Model is a KBModel;
                // the same pattern recurs throughout the class.
                KBModel model = (KBModel)((KBObjectPart)FormDesignerPart).Model;
                Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                result.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            // Grid attributes are only considered when the filter sits under a FiltersNode whose
            // own parent is a grid with a base table, or with the enum's default grid type.
            if (this.Parent is FiltersNode)
            {
                BaseGridNode gridNode = ((BaseDesignerNode)this.Parent).Parent as BaseGridNode;

                if (gridNode != null && (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == default(GridType_Enum)))
                {
                    foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
                    {
                        KBModel model = (KBModel)((KBObjectPart)FormDesignerPart).Model;
                        // Non-string grid attributes are skipped here, unlike the BasedOn
                        // attribute added above.
                        if (!(gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).Type.IsStringDataType())
                            continue;

                        if (result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            result.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }
                
                    //The value returned is the string search attribute (not temp).
                    //If there is a variable based on the same attribute as the string
                    //search variable, then the default value will be for that variable and not the other, so
                    //varaibles loaded from grid and the search variables will be the same, ( to
                    //be used as a filter to get the current grid information)

                    //for instance, if there is 2 variables based on the same attribute, 
                    //only the one loaded from the grid has to be checked as the default value.
                    foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        KBModel model = (KBModel)((KBObjectPart)FormDesignerPart).Model;
                        Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (!att.Type.IsStringDataType())
                        {
                            continue;
                        }

                        // A variable's attribute is skipped when its key is already in the list,
                        // for example when the same attribute was added from a grid column.
                        if (!(result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey)))
                        {
                            continue;
                        }

                        result.ReferencedAttributes.Add(new KBObjectReference(att));
                    }
                }
            }
            
            return result;
        }
                
        /// <summary>
        /// Builds one like clause per attribute, joins them with " or ", and guards the whole
        /// condition with an emptiness test. For a string attribute A, a numeric attribute B and
        /// variable SearchText, the result is: A like "%" + &amp;SearchText + "%" or B.ToString()
        /// like "%" + &amp;SearchText + "%" when not &amp;SearchText.IsEmpty(). It returns null for
        /// an empty list.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
		{
            if(ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel model = (KBModel)((KBObjectPart)FormDesignerPart).Model;
            
                // Native mode searches with the root element's SearchText variable; the other
                // modes use this filter's own FilterVariable. The parent is cast with as and used
                // directly, so it must be a FiltersNode.
                string varName = ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? GetVariableNameFromId("FilterVariable") : ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
                List<string> conditions = new List<string>();

                foreach (KBObjectReference refAtt in ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

                    //Don't use the .ToString() like ... with string attributes for performance issues.
                    if(att.Type.IsStringDataType())
                        conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                    else
                        conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                }

                return String.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";   
            }
            
			return null;
		}

        /// <summary>
        /// Reads BasedOn and InternalName from the property bag being resolved rather than from
        /// this node's stored values. A condition text is built only for attribute-based filters
        /// with a non-empty internal name; otherwise the ConditionType carries null text.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			string varName = null;

			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get((KBModel)((KBObjectPart)FormDesignerPart).Model, basedOnRef.ObjKey);

				// Native filters search via the root's SearchText variable, while in-screen
				// filters compare against their own variable.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					varName = GetConditionForNativeFilter(att);
				else
					varName = GetConditionForInScreenFilter(basedOnRef, att);
			}

			// The condition is always attached to the KBObject that owns the designer part,
			// whether or not varName was set.
			return new ConditionType((Jalnora.Architecture.Common.Objects.KBObject)((KBObjectPart)FormDesignerPart).KBObject, varName);
		}

        /// <summary>
        /// For string attributes, uses the StringSearch template from the designer settings, which
        /// is expected to contain the &lt;attName&gt; and &lt;varName&gt; placeholders. Non-string
        /// attributes match through ToString() with a like pattern. Both forms get a guard so the
        /// filter is ignored while the search text is empty.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
       {
            string varName;

            if (att.Type.IsStringDataType())
                varName = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            else
                varName = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

            varName = varName.Replace("<attName>", att.Name);
            // Every <varName> placeholder, including both inside the emptiness guard, becomes the
            // root SearchText variable name.
            varName = varName.Replace("<varName>", ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("SearchText"));

            return varName;                       
        }

        /// <summary>
        /// Chooses the comparison by type: the settings' string template for strings, equality for
        /// most types, and range bounds for DATE and DATETIME. For dates, two adjacent filters on
        /// the same attribute, both still holding their default condition, form a range. The first
        /// one sees a matching next sibling and gets &gt;=, and the second sees a matching previous
        /// sibling and gets &lt;=.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string varName;

            if (att.Type.IsStringDataType())
            {
                varName = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The [1] predicate picks only the immediately adjacent sibling, so the range pair
                // must be consecutive; a non-FilterNode neighbour yields null.
                FilterNode previousNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextNode = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                //if previous node has the same att. reference and a default condition, assume that this is an upper limit.
                if (previousNode != null && previousNode.BasedOn != null && previousNode.BasedOn.BasedOn == BasedOnType.Attribute && previousNode.BasedOn.ObjKey == basedOnRef.ObjKey && previousNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                    varName = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                //if next node has the same att. reference and a default condition, assume that this is a lower limit.
                else if (nextNode != null && nextNode.BasedOn != null && nextNode.BasedOn.BasedOn == BasedOnType.Attribute && nextNode.BasedOn.ObjKey == basedOnRef.ObjKey && nextNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                    varName = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                else
                    varName = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            else
            {
                varName = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // Placeholders are replaced here with this filter's FilterVariable name and the
            // attribute's name.
            varName = varName.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            varName = varName.Replace("<attName>", att.Name);

            return varName;
        }

        /// <summary>
        /// Gives the load event the same variable that the condition builders use for the current
        /// visualization mode.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return GetVariableNameFromId("FilterVariable");
            else
                return ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
        }

		/// <summary>
		/// Only StringSearch filters are checked. BasedOn must resolve to a CHARACTER, VARCHAR or
		/// LONGVARCHAR type, otherwise one error positioned at this node is added and false is
		/// returned.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType attType = ((ITypedObject)BasedOn.GetTypedObject(((KBObjectPart) FormDesignerPart).Model)).Type;
				if (attType != eDBType.CHARACTER && attType != eDBType.VARCHAR && attType != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new IPosition[1]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Native mode has no generated layout and throws. OnDemand and FixedPosition each locate
		/// their own template table in the layout, and any other mode value throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// The template is deep-copied into a new XmlDocument, so the edits below leave the
			// shared template in layoutRoot untouched and it can serve every filter.
			XmlNode node = new XmlDocument().ImportNode(fieldContainerTable, true);
			this.UpdateFieldContent(node);
			SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("FieldContainer"));
			return node.OuterXml;
		}

		/// <summary>
		/// Copies control-info settings only when this node has a ControlInfoNode child; otherwise
		/// props stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode child = this.GetChildByType<ControlInfoNode>();
			if (child == null)
				return;
			child.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Finds the data element bound to the literal placeholder &amp;FilterVariable and throws
		/// if the template lacks it. Its class and labelPosition (parsed case-insensitively, None
		/// when absent) are carried over to the generated markup.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (node == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			XmlAttribute xmlAttribute1 = node.Attributes["class"];
			ClassType classType = !(xmlAttribute1 != null) ? (ClassType)null : new ClassType((KBModel)((KBObjectPart)this.FormDesignerPart).Model, (string)xmlAttribute1.Value);
			XmlAttribute xmlAttribute2 = node.Attributes["labelPosition"];
			LabelPositionEnum labelPosition;
			if (xmlAttribute2 != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof (LabelPositionEnum), xmlAttribute2.Value, true);
			else
				labelPosition = LabelPositionEnum.None;
			bool isVisible = true;
			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);
			// OnDemand filters bind the temp variable, while FixedPosition binds the real
			// FilterVariable. Description is passed in two argument positions, and the
			// control-info properties are passed as the final argument.
			string insertedHtml = SDLayoutHelper.Variable((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? (object)this.GetVariableNameFromId("TempFilterVariable") : (object)this.GetVariableNameFromId("FilterVariable"), labelPosition, (object)this.Description, false, (object)classType, isVisible, InvisibleModeEnum.CollapseSpace, true, (object)this.Description, (object)null, props);
			// The whole inner XML of the data element's parent is replaced, so any siblings of
			// that element inside the parent are discarded.
			node.ParentNode.InnerXml = insertedHtml;
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// This is a lazy iterator, so the parent's mode is read when the sequence is enumerated.
		/// FilterVariable is yielded in every case, and TempFilterVariable is added only for
		/// OnDemand. Each variable is based on a Domain when BasedOn is a domain and on an
		/// Attribute otherwise.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FilterNode filterNode = this;
            Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);

			if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((KBModel)((KBObjectPart)filterNode.FormDesignerPart).Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((KBModel)((KBObjectPart)filterNode.FormDesignerPart).Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(var, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
                Jalnora.Genexus.Common.Variable tempVar = new Jalnora.Genexus.Common.Variable(varPart);
				if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
					tempVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((KBModel)((KBObjectPart)filterNode.FormDesignerPart).Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					tempVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((KBModel)((KBObjectPart)filterNode.FormDesignerPart).Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(tempVar, "TempFilterVariable");
			}
		}

		#endregion

		/// <summary>
		/// Date and datetime filters prefer a dedicated TopFiltersDateFieldContainer table and fall
		/// back to TopFiltersFieldContainer. The result is null when neither exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = ((ITypedObject)this.BasedOn.GetTypedObject(((KBObjectPart)this.FormDesignerPart).Model)).Type;
			string format = attType == eDBType.DATE || attType == eDBType.DATETIME ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
			XmlNode singleNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", (object)format));
			if (singleNode == null)
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			return singleNode;
		}

		/// <summary>
		/// Same selection for on-demand filters: a date-specific table for DATE and DATETIME,
		/// falling back to OnDemandFiltersFieldContainer, or null when no table matches.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = ((ITypedObject)this.BasedOn.GetTypedObject(((KBObjectPart)this.FormDesignerPart).Model)).Type;
			if (attType == eDBType.DATE || attType == eDBType.DATETIME)
			{
				XmlNode singleNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", (object)"OnDemandFiltersDateFieldContainer"));
				if (singleNode != null)
					return singleNode;
			}
			else
			{
				XmlNode singleNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", (object)"OnDemandFiltersFieldContainer"));
				if (singleNode != null)
					return singleNode;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
