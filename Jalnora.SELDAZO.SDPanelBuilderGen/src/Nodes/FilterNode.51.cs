/*
 * Represents one filter in a designer tree: it builds default filter conditions, declares the
 * filter's variables, checks its type, and produces layout XML for its field container.
 * GetDefaultValue sends Condition to one of two builders. A Standard filter builds its condition
 * from the BasedOn attribute. A StringSearch filter joins like-clauses over ConditionAttributes.
 * The default for ConditionAttributes is collected from BasedOn and from the enclosing grid. The
 * parent FiltersNode's VisualizationMode is read throughout. It decides whether conditions use the
 * root's SearchText variable or this node's FilterVariable, whether a Temp variable is generated,
 * and which container template the layout copies. Most members expect the parent to be a
 * FiltersNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Domain = Artech.Genexus.Common.Objects.Domain;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ControlVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using VariableVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "FilterVariable", "TempFilterVariable" and "FieldContainer" are the ids later passed
	/// to GetVariableNameFromId and GetControlNameFromId. Their name templates are built from
	/// InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Web, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Web, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Empty, ControlVisibilityType_Enum.Always, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, SDPanelBuilderGen.Helpers.INoSkip
	{
		public override string InternalCaption => InternalName;

		#region Node Properties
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

		[System.ComponentModel.DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		[BaseDesignerNodeVisibleResolver(nameof(FilterType))]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:" + nameof(BasedOn) + ":" + nameof(FilterType) + ":" + nameof(ConditionAttributes))]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		#endregion

		/// <summary>
		/// Hides ConditionAttributes unless FilterType is StringSearch; every other property is
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
		    return propertyName != nameof(ConditionAttributes) || FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Returns true only when a non-null value was produced, and unknown property names return
		/// false. A Standard filter always yields a ConditionType, even one with a null condition,
		/// so it always reports a default. A StringSearch filter reports none when there are no
		/// condition attributes.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
		    value = null;
		    switch (propertyName)
		    {
		        case nameof(Condition):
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
		            break;
		        case nameof(ConditionAttributes):
		            value = GetConditionAttributesDefaultValue();
		            break;
		    }

		    return value != null;
		}

		/// <summary>
		/// Starts with the BasedOn attribute, if any. When the filter sits in a FiltersNode under a
		/// base-table grid, it then adds the grid's string-typed attributes and its
		/// attribute-loaded variables of string type. Entity keys are compared, so the same
		/// attribute is never added twice.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			var refList = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				refList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				var parent = this.Parent.Parent as BaseGridNode;
				if (parent.GridType == GridType_Enum.WithBaseTableOnlyAttributes || parent.GridType == GridType_Enum.WithBaseTableWithVariables)
				{
					foreach (var gridAtt in parent.GridAttributes)
					{
						// Non-string grid attributes cannot take part in a like search, so they
						// are skipped.
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type))
							continue;

						// All(...) is true only when no existing reference has this key. For
						// example, if BasedOn is attribute A and the grid holds A and B, A is
						// skipped here and B is added.
						if (!refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							continue;

						refList.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					// Only variables that are based on an attribute and loaded from it are
					// considered; their attribute type decides inclusion.
					foreach (IGridVariableNode v in parent.GridVariables.Where(v =>
					        v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Attribute n = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(n.Type))
							continue;

						if (!refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
							continue;

						refList.ReferencedAttributes.Add(new KBObjectReference(n));
					}
				}
			}

			return refList;
		}

		/// <summary>
		/// With no attributes the result is null, which makes GetDefaultValue report no default.
		/// The native mode searches the root's SearchText variable; other modes use this node's own
		/// FilterVariable.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (this.ConditionAttributes.ReferencedAttributes.Count <= 0)
				return null;

			KBModel model = (KBModel) this.FormDesignerPart.Model;
			string varName;
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				varName = (string) this.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				varName = (string) this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}

			List<string> conditionItems = new List<string>();
			// With string attribute N, numeric attribute C and variable S, the result is: N like
			// "%" + &S + "%" or C.ToString() like "%" + &S + "%" when not &S.IsEmpty().
			foreach (var att in ConditionAttributes.ReferencedAttributes.Select(refAtt => (Attribute)refAtt.GetKBObject(model)))
			{
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					conditionItems.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
				else
					conditionItems.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
			}

			return string.Join(" or ", conditionItems) + " when not &" + varName + ".IsEmpty()";
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from this
		/// node. When either is missing, or BasedOn is not an attribute, it returns a ConditionType
		/// with a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				return new ConditionType(FormDesignerPart.KBObject, null);

			Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
			string cond;
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				cond = GetConditionForNativeFilter(att);
			}
			else
			{
				cond = GetConditionForInScreenFilter(basedOnRef, att);
			}

			return new ConditionType(FormDesignerPart.KBObject, cond);
		}

		/// <summary>
		/// A string attribute uses the StringSearch template from the designer settings. Other
		/// types are converted with ToString and matched with like. The Replace calls run over the
		/// whole text, so &lt;varName&gt; and &lt;attName&gt; inside the settings template are also
		/// filled in. &lt;varName&gt; becomes the root's SearchText variable.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string cond;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				cond = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				cond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			return cond.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")).Replace("<attName>", att.Name);
		}

		/// <summary>
		/// String attributes use the settings template. DATE and DATETIME attributes may become
		/// half of a range. Every other type uses equality against this filter's own variable.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string result = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				result = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				//Check preceding filter
				FilterNode precedingFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				// Only the immediately adjacent sibling elements are examined, and each must
				// itself be a FilterNode.
				FilterNode followingFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// Take two adjacent filters on the same date attribute, both with default
				// conditions. The first finds no matching predecessor but a matching successor, so
				// it becomes >=. The second matches its predecessor and becomes <=. Together they
				// form a range. If a neighbour's Condition has been edited, it no longer pairs.
				if (precedingFilter != null && precedingFilter.BasedOn != null && precedingFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					precedingFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)precedingFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (followingFilter != null && followingFilter.BasedOn != null && followingFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					followingFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)followingFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// Placeholders are filled with this node's own FilterVariable name, not the root's
			// search text.
			result = result.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable")).Replace("<attName>", att.Name);
			return result;
		}

		/// <summary>
		/// Uses the same variable choice as the string search condition: the root's SearchText in
		/// native mode, otherwise this filter's variable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string) this.GetVariableNameFromId("FilterVariable");
			}
			return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		/// <summary>
		/// A StringSearch filter must be based on CHARACTER, VARCHAR or LONGVARCHAR. Any other type
		/// adds a warning naming the filter and fails validation.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				var basedOn = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				var type = basedOn.Type;
				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Native rendering has no per-filter layout and throws. OnDemand and FixedPosition each
		/// take their own container template from the layout root.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		/// <summary>
		/// ImportNode into a new XmlDocument makes a deep copy. The template under layoutRoot is
		/// left unchanged, and each filter gets its own table. The copy is renamed to this node's
		/// FieldContainer control before it is serialized.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode newTable = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(newTable);
			SDLayoutHelper.SetProperty(newTable, "controlName", this.GetControlNameFromId("FieldContainer"));
			return newTable.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// The template must contain a data element bound to "&amp;FilterVariable", or a designer
		/// exception is thrown. Its labelPosition is parsed case-insensitively and defaults to
		/// None. Its class becomes a ClassType.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
        {
			XmlAttribute classAttr;
			XmlAttribute labelPosition;
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (dataNode == null)
				throw new SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			LabelPositionEnum pos;
			if ((labelPosition = dataNode.Attributes["labelPosition"]) != null)
				pos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosition.Value, true);
			else
				pos = LabelPositionEnum.None;

			ClassType cType = null;
			if ((classAttr = dataNode.Attributes["class"]) != null)
				cType = new ClassType(this.FormDesignerPart.Model, classAttr.Value);

			var varParams = new Dictionary<string, object>();
			// Properties from an optional ControlInfoNode child are passed along, so user control
			// settings reach the generated variable markup.
			this.AddControlInfoToProperties(varParams);
			// In OnDemand mode the control binds the Temp variable; in every other mode it binds
			// the filter variable itself.
			string varNode = SDLayoutHelper.Variable(
				(this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable"),
				pos, Description, false, cType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, varParams);

			// Replaces the entire content of the data element's parent, not just the data element,
			// with the generated variable markup.
			dataNode.ParentNode.InnerXml = varNode;
		}

		/// <summary>
		/// Runs lazily as an iterator, so nothing is created until the result is enumerated.
		/// FilterVariable always comes first. It takes its type from a Domain when BasedOn is a
		/// variable, otherwise from an Attribute. A second variable, TempFilterVariable, is yielded
		/// only in OnDemand mode.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable v = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Variable)
				v.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				v.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(v, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVar = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Variable)
					tempVar.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					tempVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				yield return new FormVariable(tempVar, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer a dedicated date container and fall back to the general
		/// top container when the layout lacks one. The result is null if neither table exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType dbType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			string containerName = dbType == Jalnora.Genexus.Common.eDBType.DATE || dbType == Jalnora.Genexus.Common.eDBType.DATETIME
				? "TopFiltersDateFieldContainer"
				: "TopFiltersFieldContainer";
			XmlNode retNode;
			if ((retNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName))) != null)
				return retNode;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same selection as the top container, using the OnDemand container names; it falls back
		/// to the general OnDemand container.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType dbType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			string containerName = dbType == Jalnora.Genexus.Common.eDBType.DATE || dbType == Jalnora.Genexus.Common.eDBType.DATETIME
				? "OnDemandFiltersDateFieldContainer"
				: "OnDemandFiltersFieldContainer";
			XmlNode retNode;
			if ((retNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName))) != null)
				return retNode;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
