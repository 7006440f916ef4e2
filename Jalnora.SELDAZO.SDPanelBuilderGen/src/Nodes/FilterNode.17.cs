/*
 * Describes one filter inside a filters list as a designer node. It supplies default values for
 * the filter's condition and condition attributes, checks that a string-search filter is based on
 * a string type, generates the filter's form variables, and produces the XML layout for its field
 * container. The visualization mode of the parent filters node drives most choices. Native mode
 * reads the root element's shared "SearchText" variable and has no layout of its own. OnDemand and
 * FixedPosition modes use this filter's own variables and separate layout template tables. Every
 * method that reads the mode casts Parent with `as FiltersNode`, so the node is expected to sit
 * directly under a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The variable ids "FilterVariable" and "TempFilterVariable" and the control id
	/// "FieldContainer" declared here are the ids that GetVariableNameFromId and
	/// GetControlNameFromId resolve further down.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Private, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.Conditional, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Properties

		[SuppressMessage("Microsoft.Design", "CA1065")]
		public override string InternalCaption
		{
			// The caption shown for the node is its internal name, which matches CaptionProperties
			// = "InternalName" on the class.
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

		/// <summary>
		/// Selects which default Condition GetDefaultValue builds, and whether ConditionAttributes
		/// is visible at all.
		/// </summary>
		[DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		
		/// <summary>
		/// When this property holds its default, the value comes from GetDefaultValue, which builds
		/// it from BasedOn, InternalName, FilterType and ConditionAttributes.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		#endregion

		#region IIsVisibleProperty Members

		/// <summary>
		/// Only ConditionAttributes is conditional, and it is shown only for StringSearch filters;
		/// every other property name is reported visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
				return (FilterType == FilterTypeEnum.StringSearch);
			return true;
		}

		#endregion

		#region IDefaultValueGenerator Members
		
		/// <summary>
		/// Returns true only when a non-null default was produced. A Standard filter always yields
		/// a ConditionType object, even one with null text. A StringSearch filter yields null when
		/// it has no condition attributes, and any other property name yields null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ConditionAttributes")
				value = GetConditionAttributesDefaultValue();
			else if (propertyName == "Condition")
				switch (FilterType)
				{
					case FilterTypeEnum.Standard:
						value = GetStandardConditionDefaultValue(properties);
						break;
					case FilterTypeEnum.StringSearch:
						value = GetStringSearchConditionDefaultValue();
						break;
					default:
						value = null;
						break;
				}
			else
				value = null;
			return value != null;
		}

		#endregion

		/// <summary>
		/// Builds the attributes to search. The BasedOn attribute goes first when the filter is
		/// field-based. Then, if the filter sits in a grid of type WithBaseTable or NoBaseTable,
		/// the grid's string-typed attributes are added, followed by string-typed grid variables
		/// that are field-based and loaded from an attribute.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			var ret = new AttributeReferenceList();
			KBModel model = (KBModel)this.FormDesignerPart.Model;
			if (this.BasedOn.BasedOn == BasedOnType.Field)
			{
				Genexus.Common.Objects.Attribute att = KBObject.Get(model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				ret.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode parentGridNode = Parent.Parent as BaseGridNode;

				if (parentGridNode.GridType == GridType_Enum.WithBaseTable || parentGridNode.GridType == GridType_Enum.NoBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in parentGridNode.GridAttributes)
					{
						Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(model) as Genexus.Common.Objects.Attribute;
						// The key comparison keeps an attribute already added, such as the BasedOn
						// one, from appearing twice in the list.
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && ret.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							ret.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					foreach (IGridVariableNode gridVar in parentGridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Field && v.LoadFromAttribute))
					{
						Genexus.Common.Objects.Attribute att = gridVar.BasedOn.GetTypedObject(model) as Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && ret.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							ret.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Joins one "like" clause per condition attribute with "or", then adds a guard so the
		/// filter is skipped while the variable is empty. For example, with attributes Name
		/// (string) and Id (numeric) and variable Q, the result is `Name like "%" + &amp;Q + "%" or
		/// Id.ToString() like "%" + &amp;Q + "%" when not &amp;Q.IsEmpty()`.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model = (KBModel)this.FormDesignerPart.Model;
			string varName;
			// Native filters all search through the root's shared SearchText variable, while
			// on-screen filters use their own FilterVariable.
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				varName = (string)GetVariableNameFromId("FilterVariable");
			else
				varName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");			
			List<string> conditions = new List<string>();
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
				foreach (Genexus.Common.Objects.Attribute att in from refAtt in ConditionAttributes.ReferencedAttributes 
						 select (Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model))
				{
					if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
					else
						conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");								
				}
			else
				return null;
			return string.Join(" or ", conditions.ToArray()) + " when not &" + varName + ".IsEmpty()";			
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the passed property bag rather than from this node's
		/// getters. Only a field-based filter with a non-empty name gets condition text; any other
		/// filter gets a ConditionType whose text is null.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			ConditionType ret;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Field && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute)KBObject.Get((KBModel)this.FormDesignerPart.Model, basedOnRef.ObjKey);
				string retStr;
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					retStr = GetConditionForNativeFilter(att);
				else
					retStr = GetConditionForInScreenFilter(basedOnRef, att);
				ret = new ConditionType(this.FormDesignerPart.KBObject, retStr);
			}
			else
				ret = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
			return ret;
		}

		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity", Justification="Mucho condicional")]
		private string GetConditionForNativeFilter(Genexus.Common.Objects.Attribute att)
		{
			string ret;
			if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				ret = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			else
				ret = ((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			ret = ret.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			ret = ret.Replace("<attName>", att.Name);
			return ret;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Mucho condicional")]
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Genexus.Common.Objects.Attribute att)
		{
			string ret;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				ret = ((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				FilterNode previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if (previousFilter != null && previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.Field && previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)previousFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					ret = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Field && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					ret = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					ret = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
				ret = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			// On-screen conditions are bound to this filter's own FilterVariable, not to the
			// root's SearchText variable.
			ret = ret.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			ret = ret.Replace("<attName>", att.Name);
			return ret;
		}
		
		/// <summary>
		/// Uses the same mode rule as the condition builders, so the variable name returned here is
		/// the one the generated conditions reference.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)GetVariableNameFromId("FilterVariable");
			else
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");			
		}

		#region IValidator Members

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR; otherwise an error positioned at this node is added and validation fails.
		/// Every other filter type passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType bfType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				if (bfType != eDBType.CHARACTER && bfType != eDBType.VARCHAR && bfType != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		#endregion

		#region ISDLayoutGenerator Memebers

		/// <summary>
		/// Genera el layout del filtro.
		/// </summary>		
		/// <param name="s">El tamaño del cual se quiere generar el layout</param>
		/// <param name="layoutRoot">La raiz del arbol de layout</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native filters have no layout, so asking for one throws. The two on-screen modes
			// differ only in which template table they copy, and any mode not listed falls through
			// to the final throw.
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
			}
			throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
		}

		/// <summary>
		/// The template table is deep-imported into a new document, so the edits here leave
		/// layoutRoot untouched. The returned XML string carries this filter's own FieldContainer
		/// control name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode content = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(content);
			SDLayoutHelper.SetProperty(content, "controlName", this.GetControlNameFromId("FieldContainer"));
			return content.OuterXml;
		}

		/// <summary>
		/// The ControlInfo child is optional; when it is absent, the property dictionary stays
		/// empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode ci = this.GetChildByType<ControlInfoNode>();
			if (ci != null)
				ci.SetControlInfoProperties(props);
		}

		#region Actualización del contenido del layout

		/// <summary>
		/// Actualiza el layout del control
		/// </summary>
		/// <param name="tableNode">La tabla que contiene la información de layout del filtro</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The template marks the filter's slot with a data element whose attribute is
			// literally "&FilterVariable"; a template without that element throws. The
			// labelPosition value is parsed ignoring case, and when it is absent, PlatformDefault
			// is used.
			XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&FilterVariable""]");
			if (dataNode != null)
			{
				XmlAttribute captionProperty = dataNode.Attributes["labelPosition"];
				LabelPositionEnum captionPosition;
				if (captionProperty != null)
					captionPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), captionProperty.Value, true);
				else
					captionPosition = LabelPositionEnum.PlatformDefault;
				XmlAttribute newClass = dataNode.Attributes["class"];
				ClassType kbClass = null;
				if (newClass != null)
					kbClass = new ClassType((KBModel)this.FormDesignerPart.Model, (string)newClass.Value);
				Dictionary<string, object> controlProps = new Dictionary<string, object>();
				AddControlInfoToProperties(controlProps);
				object varName;
				// In OnDemand mode, the layout edits the temporary variable, while the
				// FilterVariable that the conditions use stays separate.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
					varName = this.GetVariableNameFromId("TempFilterVariable");
				else
					varName = this.GetVariableNameFromId("FilterVariable");
				// Replaces the whole content of the data element's parent, so anything else inside
				// that parent is replaced by the generated variable markup. The filter's
				// Description is passed both where the caption goes and in one later argument.
				dataNode.ParentNode.InnerXml = SDLayoutHelper.Variable(varName, captionPosition,
					this.Description, false, kbClass, true, InvisibleModeEnum.CollapseSpace,
					true, this.Description, null, controlProps); 
			}
			else
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
		}

		#endregion

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Obtiene las variables generadas para este nodo.
		/// </summary>
		/// <param name="varPart">El part de variables sobre el cual se está generando.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Runs lazily as an iterator. FilterVariable is always yielded, and in OnDemand mode a
			// TempFilterVariable of the same base type is also yielded. A Domain BasedOn sets the
			// domain; any other kind is looked up as an attribute, and the `as` cast leaves it
			// null if the object is not an attribute.
			Variable var = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
			yield return new FormVariable(var, "FilterVariable");
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				// A fresh Variable instance is created, so the two form variables never share one
				// object.
				var = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
				else
					var.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			// The help page id is a fixed number for this node type.
			return 20008;
		}

		#region Layout Filters en DB Ondemand

		/// <summary>
		/// DATE and DATETIME filters look for a date-specific table first and fall back to the
		/// generic TopFiltersFieldContainer table. If neither table exists, the result is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string tableName;
			eDBType filterType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			if (filterType == eDBType.DATE || filterType == eDBType.DATETIME)
				tableName = "TopFiltersDateFieldContainer";
			else
				tableName = "TopFiltersFieldContainer";

			XmlNode store = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + tableName + "\"]");
			if (store == null)
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			return store;
		}

		/// <summary>
		/// Follows the same lookup and fallback as the FixedPosition variant, but with the OnDemand
		/// table names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string tableName;
			eDBType filterType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			if (filterType == eDBType.DATE || filterType == eDBType.DATETIME)
				tableName = "OnDemandFiltersDateFieldContainer";
			else
				tableName = "OnDemandFiltersFieldContainer";

			XmlNode store = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + tableName + "\"]");
			if (store == null)
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			return store;
		}

		#endregion
	}
}
