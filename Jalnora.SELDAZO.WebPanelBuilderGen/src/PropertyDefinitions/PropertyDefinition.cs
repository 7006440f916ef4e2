/*
 * Defines property definitions for designer nodes: the width and height sizes, the variable-name
 * properties for SDT or business component variables, and the Field property of an SDT variable
 * node. The concrete properties expose a shared Instance that is created once, and their resolvers
 * find the owning designer node from the property bag through
 * ObjectDesignerResolverHelper.GetOwnerNode. The Field property offers the SDT's fields as choices
 * and requires a non-empty value. After a set or reset, it pushes the chosen field name into the
 * node so that the node's internal name can be regenerated.
 */
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Common.Properties;
using System.Drawing;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	#region Size
	internal class WidthProperty : Common.PropertyDefinitions.WidthProperty
	{
	public static WidthProperty Instance { get; private set; } = new WidthProperty();
	}

	internal class HeightProperty : Common.PropertyDefinitions.HeightProperty
	{
		public static HeightProperty Instance { get; private set; } = new HeightProperty();
	}
	#endregion

	#region  Variable generation
	public class SdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
	{
		public static SdtOrBcVariableNameProperty Instance { get; private set; }

		static SdtOrBcVariableNameProperty()
		{
			Instance = new SdtOrBcVariableNameProperty();
		}
		private SdtOrBcVariableNameProperty()
			: base("InternalName")
		{
			// Visibility uses the resolver exposed by GridSdtOrBcProperty, so both properties
			// follow the same visibility rule.
			this.VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
		}
	}

	public class BasedOnSdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
	{
		public static BasedOnSdtOrBcVariableNameProperty Instance { get; private set; }

		static BasedOnSdtOrBcVariableNameProperty()
		{
			Instance = new BasedOnSdtOrBcVariableNameProperty();
		}
		private BasedOnSdtOrBcVariableNameProperty()
			: base("InternalName")
		{
			VisibleResolver = new LocalVisibleResolver();
		}
		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies() { return dependencies; }
			static string[] dependencies = new string[] { "BasedOnSDT" };

			/// <summary>
			/// Shown only when the owner is an AttributesNode with BasedOnSDT set and
			/// MustInheritedSDT returns false for its parent and that SDT; a missing node or SDT
			/// hides the property.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				AttributesNode node = ObjectDesignerResolverHelper.GetOwnerNode<AttributesNode>(properties);
				return node != null &&
					node.BasedOnSDT != null &&
					!SDTHandlingHelper.MustInheritedSDT(node.Parent, node.BasedOnSDT);
			}
		}
	}

	public partial class SdtOrBcVariableNamePropertyBase : Property<string>
	{
		private class LocalDefaultResolver : IDefaultResolver
		{
			private string[] dependencies;

			public LocalDefaultResolver(string dependsOnProperty)
			{
				this.dependencies = new string[] { dependsOnProperty };
			}

			/// <summary>
			/// Supplies a default only when the owner is a BaseDesignerNode whose
			/// GetVariableNameFromId returns a non-null name for "SDTVariable"; otherwise value is
			/// null and false is returned.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
				if (node != null)
				{
					value = node.GetVariableNameFromId("SDTVariable");
					return value != null;
				}
				value = null;
				return false;
			}

			/// <summary>
			/// Returns the single property name passed to the constructor.
			/// </summary>
			public string[] GetDependencies() { return dependencies; }

		}
	}
	#endregion

	#region Field
	public class FieldProperty : Property<string>
	{
		public static FieldProperty Instance { get; private set; }

		static FieldProperty()
		{
			FieldProperty.Instance = new FieldProperty();
			// The resolvers and handler are attached in the static constructor, so every use of
			// Instance already has them.
			FieldProperty.Instance.ValuesResolver = new LocalValuesResolver();
			FieldProperty.Instance.AfterSetValueHandler = new LocalAfterSetValueHandler();
			FieldProperty.Instance.ValidResolver = new LocalValidResolver();
		}

		private class LocalValuesResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported() { return true; }

			public string GetNameFromValue(object value) { return (string)value; }

			public object GetValueFromName(string name) { return name; }

			/// <summary>
			/// Yields nothing unless the owner is an SDTVariableNode. Otherwise it lists the fields
			/// of the node's SDT at the level returned by GetParentSDTAndLevel, using each field
			/// name as both the display name and the value.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				SDTVariableNode variableNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
				if (variableNode != null)
				{
					KBObjectUtils.StructureObject structure = new KBObjectUtils.StructureObject(variableNode.SDTObject);
					variableNode.GetParentSDTAndLevel(variableNode, out string parentLevel);
					foreach (KBObjectUtils.StructureObject.Field sdtField in structure.GetFields(parentLevel))
						yield return new ValuesItem(sdtField.Name, sdtField.Name);

				}
			}
		}
		private class LocalAfterSetValueHandler : IAfterSetValueHandler
		{
			public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e) { ValueChanged(properties, e); }

			public void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e) { ValueChanged(properties, e); }

			private void ValueChanged(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				// Non-SDT owners and non-string values are ignored, so a reset to null leaves the
				// node unchanged.
				SDTVariableNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
				if (node == null)
					return;

				string value = e.Value as string;
				if (value == null)
					return;

				node.CandidateInternalName = value;
				// The internal name is regenerated when there is no name or old value yet, or when
				// the current name still looks generated from the old field. For example, with old
				// value "Customer", the name "customer2" matches ^Customer[0-9]*$ ignoring case
				// and is replaced, while "MyVar" is kept.
				if (node.InternalName == null || e.OldValue == null || System.Text.RegularExpressions.Regex.IsMatch(node.InternalName, string.Format("^{0}[0-9]*$", e.OldValue), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					node.FormDesignerPart.SetNewInternalName(node);
				}
			}
		}
		private class LocalValidResolver : IValidResolver
		{
			public string[] GetDependencies() { return null; }
			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// Null, empty and non-string values are all invalid, because a failed cast yields
				// null.
				string stringValue = value as string;
				return stringValue != null && !string.IsNullOrEmpty((string)stringValue);
			}
		}
	}
	#endregion
}
