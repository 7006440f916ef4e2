/*
 * Defines a filter node for a panel designer, used under a filters node. It stores the filter's
 * properties, computes default values for its search condition and condition attributes, declares
 * the variables that hold the filter value, validates the filter, and renders its layout XML.
 * GetDefaultValue picks a condition builder by FilterType. The standard builder then picks native
 * or in-screen text by the parent's VisualizationMode, and fills `<attName>`/`<varName>` templates
 * with the attribute and variable names. In OnDemand mode GetVariables adds a temporary variable
 * and UpdateFieldContent binds the layout control to it. Most methods read `(Parent as
 * FiltersNode).VisualizationMode`, so they expect a FiltersNode parent.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control id "FieldContainer" and the variable ids "FilterVariable" and
	/// "TempFilterVariable" declared here are the keys later passed to GetControlNameFromId and
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.UDMCtrl, ControlVisibilityType_Enum.Both, "FilterContainer_{InternalName}", false)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.VariablePart, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.VariablePart, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
	{
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Most methods dereference BasedOn and its ObjKey, so the node expects an attribute or
		/// domain to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", (object)value); }
		}

		/// <summary>
		/// Whether this property is shown is decided by IsVisibleProperty, which hides it unless
		/// FilterType is StringSearch; its default comes from GetConditionAttributesDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The resolver lists the properties that the condition defaults read: InternalName and
		/// BasedOn for standard filters, FilterType to choose the builder, and ConditionAttributes
		/// for string searches.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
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
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", (object)value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ConditionAttributes is ever hidden; every other property name returns true.
			return propertyName != "ConditionAttributes" || this.FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Returns true only when a value was produced. A standard Condition always yields a
		/// ConditionType object, even one with null text, so it returns true. A string-search
		/// Condition yields null when no attributes are listed. ConditionAttributes always yields a
		/// list, possibly empty. Any other property name returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Condition":
					FilterTypeEnum type = FilterType;					
					switch (type)
					{
						case FilterTypeEnum.Standard:
							value = this.GetStandardConditionDefaultValue(properties);
							break;
						case FilterTypeEnum.StringSearch:
							value = this.GetStringSearchConditionDefaultValue();
							break;
						default:
							value = null;
							break;
					}					
					break;
				case "ConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Builds the attribute list in order: the BasedOn attribute (added without a string
		/// check), then the string-typed attributes of a parent grid with a base table, then the
		/// string-typed variables that load from attributes. Entries whose entity key is already
		/// listed are skipped. Example: a filter on CustomerName in a grid showing CustomerName and
		/// CustomerCity gives [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList condAtts = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				KBModel kbModel = (KBModel)this.FormDesignerPart.Model;
				KBObject var = KBObject.Get(kbModel, this.BasedOn.ObjKey);
				Genexus.Common.Objects.Attribute att = var as Genexus.Common.Objects.Attribute;
				condAtts.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			if (this.Parent is FiltersNode)
			{
				KBModel kbModel = (KBModel)this.FormDesignerPart.Model;
				FiltersNode filtersNode = (FiltersNode)this.Parent;
				BaseGridNode gridNode = filtersNode.Parent as BaseGridNode;
				if (gridNode != null)
				{
					if (gridNode.GridType == GridType_Enum.WithBaseTable)
					{
						foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
						{
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((gridAtt.Attribute.GetKBObject(kbModel) as Genexus.Common.Objects.Attribute).Type)
								&& condAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							{
								condAtts.ReferencedAttributes.Add(gridAtt.Attribute);
							}
						}

						// Only grid variables based on an attribute and loaded from it are
						// considered, since only those map to a stored attribute to search on.
						IEnumerable<IGridVariableNode> filteredBasedOnVarAttributes =
							from v
							in gridNode.GridVariables
							where v.BasedOn.BasedOn == BasedOnType.Attribute
							&& v.LoadFromAttribute
							select v;
						foreach (IGridVariableNode v in filteredBasedOnVarAttributes)
						{
							Genexus.Common.Objects.Attribute var = v.BasedOn.GetTypedObject(kbModel) as Genexus.Common.Objects.Attribute;
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(var.Type)
								&& condAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
							{
								condAtts.ReferencedAttributes.Add(new KBObjectReference(var));
							}
						}
					}
				}
			}
			return condAtts;
		}

		/// <summary>
		/// Each referenced attribute becomes a like clause, and non-string attributes are compared
		/// through ToString(). Clauses are joined with " or " and guarded by an emptiness check on
		/// the search variable. Example with CustomerName (string), CustomerId (number) and
		/// variable SearchText: `CustomerName like "%" + &amp;SearchText + "%" or
		/// CustomerId.ToString() like "%" + &amp;SearchText + "%" when not
		/// &amp;SearchText.IsEmpty()`.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel kbModel = (KBModel)this.FormDesignerPart.Model;
			// Non-native modes search on this filter's own variable; native mode uses the root
			// element's shared SearchText variable. GetVariableNameForLoadEvent applies the same
			// rule.
			string searchVarName = (this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? (string)base.GetVariableNameFromId("FilterVariable") : (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			List<string> conditions = new List<string>();
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
				{
					Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute)refAtt.GetKBObject(kbModel);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						conditions.Add(att.Name + " like \"%\" + &" + searchVarName + " + \"%\"");
					}
					else
					{
						conditions.Add(att.Name + ".ToString() like \"%\" + &" + searchVarName + " + \"%\"");
					}
				}
				return string.Join(" or ", conditions) + " when not &" + searchVarName + ".IsEmpty()";
			}
			// A null return makes GetDefaultValue report that no default exists.
			return null;
		}

		/// <summary>
		/// BasedOn and InternalName are read from the supplied property bag rather than from this
		/// node's getters. A filter that is not attribute-based or has no name gets a ConditionType
		/// with null condition text.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			string condition = null;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, null);
			}
			else
			{
				Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute)KBObject.Get((KBModel)this.FormDesignerPart.Model, basedOnRef.ObjKey);
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOnRef, att);
				}
				value = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}
			return value;
		}

		/// <summary>
		/// Native filters all search the root's SearchText variable. String attributes use the
		/// configured StringSearch template; others use a ToString like match. Example for
		/// OrderTotal: `OrderTotal.ToString() like "%"+&amp;SearchText+"%" when not
		/// &amp;SearchText.IsEmpty()`.
		/// </summary>
		private string GetConditionForNativeFilter(Genexus.Common.Objects.Attribute att)
		{
			string condition;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			// The placeholders are replaced after the settings template is appended, so that
			// template may also contain `<varName>` and `<attName>`.
			condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// In-screen filters compare against their own variable. String attributes use the
		/// StringSearch setting, and other non-date types use equality. For DATE/DATETIME, adjacent
		/// sibling filters on the same attribute form a range. Example: filters DateFrom then
		/// DateTo, both on OrderDate, give DateFrom `OrderDate &gt;= &amp;DateFrom` (its next
		/// sibling matches) and DateTo `OrderDate &lt;= &amp;DateTo` (its previous sibling
		/// matches).
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Genexus.Common.Objects.Attribute att)
		{
			string condition;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// The XPath takes only the immediately adjacent element; if it is not a FilterNode
				// the cast yields null and no pairing happens.
				FilterNode previousNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// The neighbor must still have a default Condition, so a neighbor with a
				// user-written condition is not treated as the other bound. The previous sibling
				// is checked first, so a filter between two matches becomes the upper bound.
				if (previousNode != null && previousNode.BasedOn != null &&
					previousNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					previousNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					previousNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextNode != null && nextNode.BasedOn != null &&
					nextNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					nextNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					nextNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					// A date filter with no matching neighbor falls back to an exact match.
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			condition = condition.Replace("<varName>", (string)base.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// Returns the same variable the generated conditions reference: the filter's own variable,
		/// or SearchText in native mode.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string)base.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}

		/// <summary>
		/// Only StringSearch filters are checked: the BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR, otherwise an error naming the filter is added and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch (this.FilterType)
			{
				case FilterTypeEnum.StringSearch:
					Genexus.Common.eDBType eDBType = BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
					if (eDBType != eDBType.CHARACTER && eDBType != eDBType.VARCHAR && eDBType != eDBType.LONGVARCHAR)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new ObjectDesigner.FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Native mode has no layout and throws. OnDemand and FixedPosition each pick their own
		/// template table from layoutRoot. Any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// Importing into a new XmlDocument deep-copies the template, so edits affect only this
			// filter's copy and leave layoutRoot unchanged.
			XmlNode newFieldContainerTable = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(newFieldContainerTable);
			SDLayoutHelper.SetProperty(newFieldContainerTable, "controlName", this.GetControlNameFromId("FieldContainer"));
			return newFieldContainerTable.OuterXml;
		}

		/// <summary>
		/// The ControlInfoNode child is optional; without it props stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string,object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template must contain a data element whose attribute is the literal
		/// "&amp;FilterVariable", or generation throws. Its labelPosition (absent means None) and
		/// class are carried over to the generated control. The generated control replaces the
		/// entire content of that element's parent, not just the data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			LabelPositionEnum variablePos = LabelPositionEnum.None;

			XmlAttribute labelNode = (XmlAttribute)dataNode.Attributes["labelPosition"];

			if (labelNode != null)
			{
				// Parsing ignores case, but a value that is not a LabelPositionEnum name throws.
				variablePos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelNode.Value, true);
			}

			// class field
			XmlAttribute classNode = (XmlAttribute)dataNode.Attributes["class"];
			ClassType classType = null;

			if (classNode != null)
			{
				classType = new ClassType((KBModel)this.FormDesignerPart.Model, (string)classNode.Value);
			}

			//------------- Generate control from variable -------------------------------
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// OnDemand binds the control to the temporary variable, which GetVariables declares
			// only in that mode. FixedPosition binds directly to the filter variable.
			object variableName = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? base.GetVariableNameFromId("TempFilterVariable") : base.GetVariableNameFromId("FilterVariable");
			// generate a control from the variable
			string newContent = Helpers.SDLayoutHelper.Variable(
					variableName,
					variablePos,
					this.Description,
					false,
					classType,
					true,
					InvisibleModeEnum.CollapseSpace,
					true,
					this.Description,
					null,
					props);

			//replace the content of the control's container with the new one
			dataNode.ParentNode.InnerXml = newContent;
		}

		#region virtual variable
		/// <summary>
		/// An iterator, so it runs only when enumerated. Both variables take their type from the
		/// same BasedOn, and any kind other than Domain is looked up as an attribute.
		/// FilterVariable is always yielded and TempFilterVariable only in OnDemand mode.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Genexus.Common.Variable variable = new Genexus.Common.Variable(varPart);
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
				variable.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
			else
				variable.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;

			yield return new FormVariable(variable, "FilterVariable");

			FiltersNode filtersNodeParent = this.Parent as FiltersNode;
			if (filtersNodeParent.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Genexus.Common.Variable bindingVar = new Genexus.Common.Variable(varPart);
				if (this.BasedOn.BasedOn != BasedOnType.Domain)
					bindingVar.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				else
					bindingVar.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
				yield return new FormVariable(bindingVar, "TempFilterVariable");
			}
		}
		#endregion

		/// <summary>
		/// Obtain table layout control name.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			// DATE/DATETIME filters prefer the "TopFiltersDateFieldContainer" table and fall back
			// to "TopFiltersFieldContainer" if it is absent. The result is null if neither table
			// exists.
			Jalnora.Genexus.Common.eDBType dbType = BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
			XmlNode fieldContainerTable = null;
			string controlNameFmt = (dbType == eDBType.DATE || dbType == eDBType.DATETIME)
				? "TopFiltersDateFieldContainer"
				: "TopFiltersFieldContainer";
			fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",controlNameFmt));
			return (fieldContainerTable != null) 
				? fieldContainerTable
				: layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Obtain the table layout control name 
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			// Same selection as the fixed-position lookup, using the OnDemand table names: the
			// date-specific table for DATE/DATETIME, falling back to
			// "OnDemandFiltersFieldContainer".
			Jalnora.Genexus.Common.eDBType dbType = BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
			XmlNode fieldContainerTable = null;
			string controlNameFmt = (dbType == eDBType.DATE || dbType == eDBType.DATETIME)
				? "OnDemandFiltersDateFieldContainer"
				: "OnDemandFiltersFieldContainer";
			fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlNameFmt));
			return (fieldContainerTable != null)
				? fieldContainerTable
				: layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
