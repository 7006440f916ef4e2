/*
 * Defines a designer node for one filter of a panel, whose settings live in a property bag behind
 * typed properties. GetDefaultValue fills in ConditionAttributes and Condition from BasedOn,
 * FilterType, the grid that owns the filters and the parent FiltersNode's VisualizationMode. In
 * Native mode, conditions bind to the root element's SearchText variable; in other modes they bind
 * to this node's own FilterVariable. The node also validates string-search filters and emits its
 * variables. For layout, it copies a field-container table from a layout root and rebinds the
 * table's &FilterVariable placeholder. Most methods cast Parent to FiltersNode, so the node must
 * sit under one.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.XPath;
    using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Linq;

	using Jalnora.Common.Diagnostics;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Helpers.Reflection;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Data;
    using Jalnora.Common.Properties;
	using Jalnora.Common.Location;
    using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.BL.Framework;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.UIControls;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
    
    /// <summary>
    /// Declares the ids FilterVariable, TempFilterVariable and FieldContainer, each with a name
    /// template built on InternalName. The methods below resolve these ids through
    /// GetVariableNameFromId and GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Local, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.FormGeneratorCode, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
	
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
		#region Properties

		/// <summary>
		/// The caption shown for the node is its internal name, matching CaptionProperties in the
		/// node definition.
		/// </summary>
		public override string InternalCaption
        {
            get
            {
                return InternalName;
            }
        }

		#region Description
		[NodePropertyDefinition]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}
		#endregion

		#region BasedOn
		/// <summary>
		/// Several methods read BasedOn.BasedOn and BasedOn.ObjKey without a null check, so they
		/// rely on this property being set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
                return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}
		#endregion

		#region FilterType
		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get
			{
				return base.GetPropertyValue<FilterTypeEnum>("FilterType");
			}
			set
			{
                SetPropertyValue("FilterType", value);
			}
		}
		#endregion

        #region ConditionAttributes
        /// <summary>
        /// Shown only for StringSearch filters (see IsVisibleProperty). Its default comes from
        /// GetConditionAttributesDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return base.GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set
            {
                SetPropertyValue("ConditionAttributes", value);
            }
        }
        #endregion

        #region Condition
        /// <summary>
        /// The default depends on the four properties named in the resolver and is produced by
        /// GetDefaultValue according to FilterType.
        /// </summary>
        [NodePropertyDefinition(NotNull=false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get
			{
				return base.GetPropertyValue<ConditionType>("Condition");
			}
			set
			{
                SetPropertyValue("Condition", value);
			}
		}
		#endregion

        #region NoSkip
		[NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
		public bool NoSkip
        {
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }
		#endregion

		#endregion

		#region Methods

		#region DesignerNode methods
		/// <summary>
		/// Every property except ConditionAttributes is visible. ConditionAttributes is visible
		/// only when FilterType is StringSearch; for example, it returns false for a Standard
		/// filter.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "ConditionAttributes") || (FilterType == FilterTypeEnum.StringSearch);
		}

		/// <summary>
		/// Returns true only when a default was produced. Unknown property names, FilterType values
		/// other than Standard or StringSearch, and a string search with no condition attributes
		/// all leave value null and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "ConditionAttributes")
				value = GetConditionAttributesDefaultValue();
            else if (propertyName == "Condition")
            {
                switch (FilterType)
                {
                    case FilterTypeEnum.Standard:
                        value = GetStandardConditionDefaultValue(properties);
                        break;
                    case FilterTypeEnum.StringSearch:
                        value = GetStringSearchConditionDefaultValue();
                        break;
                }
            }

			return value != null;
		}

        /// <summary>
        /// Starts with the BasedOn attribute when the filter is attribute-based, whatever its type.
        /// Only inside a FiltersNode under a BaseGridNode does it add further string attributes
        /// from the grid.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList result;
            BaseGridNode grid;
            Attribute att;

            result = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                result.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            if ((Parent is FiltersNode) && (Parent.Parent is BaseGridNode))
            {
                grid = Parent.Parent as BaseGridNode;
                // The enum's default value is accepted alongside WithBaseTable; any other grid
                // type adds nothing beyond the BasedOn attribute.
                if ((grid.GridType == GridType_Enum.WithBaseTable) || (grid.GridType == default(GridType_Enum)))
                {
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

                        // Adds only string-typed grid attributes, and skips any whose EntityKey is
                        // already in the list, so the BasedOn attribute is not added twice.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && result.ReferencedAttributes.All((refAtt) => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            result.ReferencedAttributes.Add(gridAtt.Attribute);
                    }

                    // Only variables based on an attribute and loaded from it take part; each is
                    // compared against existing entries by the attribute's ObjKey.
                    foreach (IGridVariableNode var in grid.GridVariables.Where(v => (v.BasedOn.BasedOn == BasedOnType.Attribute) && v.LoadFromAttribute))
                    {
                        att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;

                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && result.ReferencedAttributes.All((refAtt) => refAtt.EntityKey != var.BasedOn.ObjKey))
                            result.ReferencedAttributes.Add(new KBObjectReference(att));
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Joins one like-clause per referenced attribute with "or", guarded by an emptiness test.
		/// For example, attributes Name (string) and Code (numeric) with variable Search give: Name
		/// like "%" + &amp;Search + "%" or Code.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			string variableName;
			List<string> conditions;
			KBModel model;
            Attribute att;

			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
                model = (KBModel)FormDesignerPart.Model;

				// Native mode searches through the panel-wide SearchText variable of the root
				// element; the other modes use this filter's own variable.
				if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
					variableName = (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				else
					variableName = (string)GetVariableNameFromId("FilterVariable");

				conditions = new List<string>();

				// Non-string attributes are converted with ToString() so the like operator can
				// still be applied to them.
				foreach(KBObjectReference refAtt in ConditionAttributes.ReferencedAttributes)
				{
                    att = (Attribute)refAtt.GetKBObject(model);
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        conditions.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
                    else
                        conditions.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
				}

				return string.Join(" or ", conditions) + " when not &" + variableName + ".IsEmpty()";
			}
			else
				return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag, not from this node's own
		/// properties.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			string cond = null;
			BasedOnReference bso;
			Attribute att;
            object value;
			
			bso = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			// If the filter is not attribute-based or has no name, the result is a ConditionType
			// with a null condition text. It is still non-null, so GetDefaultValue returns true.
			if ((bso == null) || (bso.BasedOn != BasedOnType.Attribute) || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = new ConditionType(FormDesignerPart.KBObject, null);
			else
			{
				att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, bso.ObjKey);

                if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
                    cond = GetConditionForNativeFilter(att);
                else
                    cond = GetConditionForInScreenFilter(bso, att);

                value = new ConditionType(FormDesignerPart.KBObject, cond);
			}

            return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings; other types
		/// fall back to a ToString() like-match. For attribute Amount and SearchText variable
		/// Search, that gives: Amount.ToString() like "%"+&amp;Search+"%" when not
		/// &amp;Search.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string cond;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				cond = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				cond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

            // The replacements run over the whole string, so placeholders inside the settings
            // template are substituted as well.
            cond = cond.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            cond = cond.Replace("<attName>", att.Name);

			return cond;
		}

        /// <summary>
        /// Strings use the settings template, and types other than dates use equality. A date or
        /// datetime filter pairs with an adjacent sibling on the same attribute to form a range.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
            string cond;
            FilterNode previousFilter;
            FilterNode nextFilter;

			// Uses the same StringSearch template as native filters, but later binds it to this
			// filter's own FilterVariable.
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				cond = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
			{
                // The XPath takes only the immediately adjacent element; the cast yields null when
                // that element is not a FilterNode.
                previousFilter = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                nextFilter = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // Example: filters From and To on OrderDate, in that order, both with default
                // conditions. From finds no matching previous sibling but a matching next one, so
                // it becomes OrderDate >= &From. To finds From before it, so it becomes OrderDate
                // <= &To. The previous sibling is checked first, and a sibling whose Condition was
                // edited does not pair.
                if ((previousFilter != null) && (previousFilter.BasedOn != null) && (previousFilter.BasedOn.BasedOn == BasedOnType.Attribute) && (previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey) && ((PropertyManager.PropertySpecDescriptor)previousFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                    cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                else if ((nextFilter != null) && (nextFilter.BasedOn != null) && (nextFilter.BasedOn.BasedOn == BasedOnType.Attribute) && (nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey) && ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                    cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                else
                    cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
			{
                cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

            cond = cond.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            cond = cond.Replace("<attName>", att.Name);
            
            return cond;
		}

        /// <summary>
        /// Uses the same variable choice as the condition defaults: the shared SearchText variable
        /// in Native mode, otherwise this node's FilterVariable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (((FiltersNode)Parent).VisualizationMode != VisualizationModeEnum.Native)
                return (string)GetVariableNameFromId("FilterVariable");
            else
                return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }
		#endregion

		#region NodeBase methods
        /// <summary>
        /// Only StringSearch filters are checked. The BasedOn object's type must be CHARACTER,
        /// LONGVARCHAR or VARCHAR; otherwise an error pointing at this node is added and false is
        /// returned. Every other filter type passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            eDBType attType;

            if (FilterType == FilterTypeEnum.StringSearch)
            {
                attType = ((ITypedObject)BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model)).Type;
                if ((attType != eDBType.CHARACTER) && (attType != eDBType.LONGVARCHAR) && (attType != eDBType.VARCHAR))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalCaption) ,MessageLevel.Error, new IPosition[1] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

		#endregion

		#endregion

		#region SDLayout

		/// <summary>
		/// Chooses the template table by the parent's visualization mode. Native mode and any
		/// unlisted mode throw, since only OnDemand and FixedPosition have a layout here.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            XmlNode fieldContainerTable;

            switch(((FiltersNode)Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                
                case VisualizationModeEnum.OnDemand:
                    fieldContainerTable = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
                    break;
                
                case VisualizationModeEnum.FixedPosition:
                    fieldContainerTable = GetTopFieldContainerTableLayoutControlName(layoutRoot);   
                    break;

				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }

            return GetLayoutForOnScreenFilter(fieldContainerTable);
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
            XmlNode variableGeneratedControl;

            // The deep import into a fresh XmlDocument means later edits change the copy rather
            // than the nodes under layoutRoot.
            variableGeneratedControl = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(variableGeneratedControl);

            // Renames the copied table to this node's FieldContainer control name.
            SDLayoutHelper.SetProperty(variableGeneratedControl, "controlName", GetControlNameFromId("FieldContainer"));
			return variableGeneratedControl.OuterXml;
		}

		/// <summary>
		/// Fills props from a child ControlInfoNode when one exists; otherwise the dictionary stays
		/// empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode ctlInfoRef;

			ctlInfoRef = GetChildByType<ControlInfoNode>();

			if (ctlInfoRef != null)
				ctlInfoRef.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Finds the data element whose attribute is the literal placeholder &amp;FilterVariable
		/// and throws if the template lacks one. It carries over the element's label position and
		/// class into the generated variable markup.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			string updatedLayout;
			XmlNode fieldContent;
            ClassType cls = null;
            XmlAttribute classAtt;
            Dictionary<string, object> ctlInfo;
            LabelPositionEnum pos;
            XmlAttribute labelPosition;

            fieldContent = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (fieldContent == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			labelPosition = (XmlAttribute)fieldContent.Attributes["labelPosition"];

			// A missing labelPosition attribute means PlatformDefault.
			if (labelPosition == null)
				pos = LabelPositionEnum.PlatformDefault;
			else
				pos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosition.Value, true);

			classAtt = (XmlAttribute)fieldContent.Attributes["class"];

			if (classAtt != null)
				cls = new ClassType((KBModel)FormDesignerPart.Model, classAtt.Value);

            ctlInfo = new Dictionary<string, object>();
            AddControlInfoToProperties(ctlInfo);
            
            // OnDemand filters show the temporary variable, while the other modes bind the filter
            // variable directly.
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
                updatedLayout = SDLayoutHelper.Variable(GetVariableNameFromId("TempFilterVariable"), pos, Description, false, cls, true, InvisibleModeEnum.CollapseSpace, true, Description, null, ctlInfo);
            else
                updatedLayout = SDLayoutHelper.Variable(GetVariableNameFromId("FilterVariable"), pos, Description, false, cls, true, InvisibleModeEnum.CollapseSpace, true, Description, null, ctlInfo);

            // Replaces the whole content of the placeholder's parent, so anything else inside that
            // parent is replaced as well.
            fieldContent.ParentNode.InnerXml = updatedLayout;
		}
		#endregion

		#region IVariablesGenerator

        /// <summary>
        /// Runs as an iterator, so nothing executes until enumeration. FilterVariable is always
        /// yielded; OnDemand mode adds TempFilterVariable with the same base.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;
			
			var = new Variable(varPart);

			// Anything not Domain-based is treated as attribute-based; the as cast yields null
			// when the object is not an Attribute.
			if (BasedOn.BasedOn != BasedOnType.Domain)
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			else
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;

            yield return new FormVariable(var, "FilterVariable");

            // The Parent cast happens only when enumeration continues past the first variable.
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
				var = new Variable(varPart);

				if (BasedOn.BasedOn != BasedOnType.Domain)
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				else
					var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;

                yield return new FormVariable(var, "TempFilterVariable");
			}
		}
		#endregion

        /// <summary>
        /// DATE and DATETIME filters prefer the date container, falling back to the general top
        /// container when the layout has none. The result is null if neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType attType;
            XmlNode fieldContainer;

            attType = ((ITypedObject)BasedOn.GetTypedObject((KBModel)((BaseDesignerNode)this).FormDesignerPart.Model)).Type;

            if ((attType == eDBType.DATE) || (attType == eDBType.DATETIME))
                fieldContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersDateFieldContainer"));
			else
				fieldContainer = layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

            if (fieldContainer != null)
                return fieldContainer;

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Same choice as for fixed-position filters, but among the on-demand containers.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType attType;
            XmlNode fieldContainer;

            attType = ((ITypedObject)BasedOn.GetTypedObject((KBModel)((BaseDesignerNode)this).FormDesignerPart.Model)).Type;

			if ((attType == eDBType.DATE) || (attType == eDBType.DATETIME))
                fieldContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersDateFieldContainer"));
			else
				fieldContainer = layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");

            if (fieldContainer != null)
                return fieldContainer;

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
	}
}
