/*
 * Defines a designer node that stands for one variable in a dynamic layout. Its settings are
 * stored in the node's property bag and read and written by name. During generation, the variable
 * name looked up from the id "Variable" feeds the abstract and concrete form markup, the variable
 * declaration and two XPath queries that find the control in existing content. The preference
 * settings drive SelectAttributeBasedOnInference, which walks a fixed chain of fallbacks to pick
 * one attribute from those the caller supplies.
 */
using Artech.Architecture.Common.Definitions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Messages;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.UIControlEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIControlEditors;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// VariableDef declares the id "Variable" with the name pattern Variable_{InternalName}, and
	/// the members below resolve the real name through that id.
	/// </summary>
	[NodeDefinition(
		"LayoutDefinitionVariable",
		false,
		"Variable",
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		Description = "Variable")]
	[VariableDef("Variable", VariableVisibilityType_Enum.IfOptional, "Variable_{InternalName}", true)]
	public class LayoutDefinitionVariableNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		#region Properties

		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Optional
		{
			get
			{
				return GetPropertyValue<bool>("Optional");
			}
			set
			{
				this.SetPropertyValue("Optional", value);
			}
		}

		/// <summary>
		/// Default true, but whether it is shown in the property grid is decided by
		/// IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		public bool UseInGridNavigation
		{
			get
			{
				return GetPropertyValue<bool>("UseInGridNavigation");
			}
			set
			{
				this.SetPropertyValue("UseInGridNavigation", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferPrimaryKey
		{
			get
			{
				return GetPropertyValue<bool>("PreferPrimaryKey");
			}
			set
			{
				this.SetPropertyValue("PreferPrimaryKey", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferDescriptionAttribute
		{
			get
			{
				return GetPropertyValue<bool>("PreferDescriptionAttribute");
			}
			set
			{
				this.SetPropertyValue("PreferDescriptionAttribute", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferImageAttribute
		{
			get
			{
				return GetPropertyValue<bool>("PreferImageAttribute");
			}
			set
			{
				this.SetPropertyValue("PreferImageAttribute", value);
			}
		}

		/// <summary>
		/// Has no default, and a null value has two effects: it turns off all three domain-based
		/// inference passes, and it makes GetVariables declare the variable as INT.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Data Source Inference")]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain");
			}
			set
			{
				this.SetPropertyValue("PreferAttributesBasedOnDomain", value);
			}
		}
		#endregion

		/// <summary>
		/// Only UseInGridNavigation is conditional, and every other property name returns true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseInGridNavigation")
			{
				// The grandparent decides, not the parent. The property is shown only when the
				// grandparent is a LayoutDefinitionRootNode whose LayoutType is Grid. In every
				// other case it is hidden.
				BaseDesignerNode currentNode = (BaseDesignerNode)((BaseDesignerNode)this.Parent).Parent;
				if (currentNode != null && currentNode is LayoutDefinitionRootNode)
					return (currentNode as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid;

				return false;
			}

			return true;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return WebLayoutHelper.Variable(this.GetVariableNameFromId("Variable"), null, this.InternalName);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			return WebForm.Variable(GetVariableNameFromId("Variable"), null);
		}

		/// <summary>
		/// Yields exactly one variable under the id "Variable". The variable is based on the
		/// referenced object when that object resolves in the model to a Domain. If the reference
		/// is null, cannot be resolved, or resolves to something other than a Domain, the variable
		/// falls back to type INT.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;

			var = new Variable(varPart);

			if (this.PreferAttributesBasedOnDomain != null)
			{
				var preferedDomainObject = this.PreferAttributesBasedOnDomain.GetKBObject(FormDesignerPart.Model);
				if (preferedDomainObject != null && preferedDomainObject is Domain)
					var.DomainBasedOn = preferedDomainObject as Domain;
				else
					var.Type = eDBType.INT;
			}
			else
				var.Type = eDBType.INT;

			yield return new FormVariable(var, "Variable");
		}


		/// <summary>
		/// Matches any descendant data element whose attribute value is the variable name with a
		/// leading &amp;.
		/// </summary>
		public string VariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Variable") + "\"]";
			}
		}

		/// <summary>
		/// Does the same lookup for HTML forms, matching gxAttribute elements by their AttID value.
		/// </summary>
		public string VariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Variable") + "\"]";
			}
		}

		/// <summary>
		/// The cell is appended only when the variable is not found, so a variable that is already
		/// placed is not added a second time.
		/// </summary>
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// A null container counts as not found, even when an HTML form contains the variable.
		/// Otherwise, a match in the container or in any one of the HTML forms is enough.
		/// </summary>
		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			return
				contentContainer != null &&
				(
				 contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null ||
				 htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null)
				);
		}

		/// <summary>
		/// Tries each preference in a fixed order, and each step runs only while nothing has been
		/// chosen yet. The order is primary key, then description attribute, then image attribute,
		/// then three domain-based passes.
		/// </summary>
		public void SelectAttributeBasedOnInference(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, out AbstractAttribute inferredAtt, out bool isPK)
		{
			inferredAtt = null;
			isPK = false;
			if (this.PreferPrimaryKey)
			{
				inferredAtt = pkAtts.FirstOrDefault();
				// isPK only records that the key preference was applied. It is set even when
				// pkAtts is empty and a later step picks the attribute.
				isPK = true;
			}
			if (inferredAtt == null && this.PreferDescriptionAttribute)
				inferredAtt = datt;
			if (inferredAtt == null && this.PreferImageAttribute)
				inferredAtt = iatt;
			// The first domain pass looks for a candidate whose own BasedOn key equals the
			// preferred domain's key.
			if (inferredAtt == null && this.PreferAttributesBasedOnDomain != null)
				inferredAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && ((BasedOnReference)t.BasedOn).ObjKey == this.PreferAttributesBasedOnDomain.ObjKey);
			// The second pass resolves each BasedOn in the model. It accepts a candidate only when
			// the reference is an Attribute whose domain is the preferred one.
			if (inferredAtt == null && this.PreferAttributesBasedOnDomain != null)
				inferredAtt = candidateAttributes.FirstOrDefault(t =>
				{
					if (t.BasedOn == null)
						return false;

					Genexus.Common.Objects.Attribute basedOnAttribute = KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)t.BasedOn).ObjKey) as Genexus.Common.Objects.Attribute;
					return basedOnAttribute != null &&
						   basedOnAttribute.DomainBasedOn != null &&
						   basedOnAttribute.DomainBasedOn.Key == this.PreferAttributesBasedOnDomain.ObjKey;
				});

			// The last resort compares data types, from strictest to loosest: exact type, then
			// equal Type value, then the same family.
			if (inferredAtt == null && this.PreferAttributesBasedOnDomain != null)
			{
				var typedObject = this.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model);
				if (typedObject != null)
				{
					// Because filtered is lazy, the filter runs again for each FirstOrDefault that
					// follows.
					IEnumerable<AbstractAttribute> filtered = candidateAttributes.Where(t => FilterProbablyAlreadyMatchedItemsAndNull(t));
					inferredAtt = filtered.FirstOrDefault(t => typedObject.MatchExactDataType(t.BasedOn.GetTypedObject(this.FormDesignerPart.Model)));

					if (inferredAtt == null) { inferredAtt = filtered.FirstOrDefault(t => typedObject.Type == (t.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type); }
					if (inferredAtt == null) { inferredAtt = filtered.FirstOrDefault(t => typedObject.MatchFamilyDataType(t.BasedOn.GetTypedObject(this.FormDesignerPart.Model))); }
				}
			}
		}

		/// <summary>
		/// Keeps candidates whose BasedOn resolves to a typed object and that are not description,
		/// image or primary-key attributes. Because unresolvable references are excluded, the type
		/// comparisons can call members on the resolved object.
		/// </summary>
		private bool FilterProbablyAlreadyMatchedItemsAndNull(AbstractAttribute t)
		{
			if (t.BasedOn == null)
				return false;

			return ((BasedOnReference)t.BasedOn).GetTypedObject(this.FormDesignerPart.Model) != null &&
				   !t.IsDescriptionAttribute &&
				   !t.IsImageAttribute &&
				   !t.IsPrimaryKey;
		}

		/// <summary>
		/// Returns the fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20791;
		}
	}
}
