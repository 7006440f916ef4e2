/*
 * Defines a string property whose offered values are the field names of the structure behind the
 * owning SDT variable node, at that node's path. A resolver supplies those names, a handler keeps
 * the node's internal name in step when the value is set or reset, and a validity check rejects
 * null or empty values.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using StructureObject = LanviRa.Utils.KBObjectUtils.StructureObject;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class FieldProperty : Property<string>
	{
		static FieldProperty()
		{
			Instance = new FieldProperty();
			// Values are looked up from the owning node each time they are requested, so one
			// shared instance can serve every node.
			Instance.ValuesResolver = new LocalValuesResolver();
		}

		private class LocalValuesResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return true;
			}

			public string GetNameFromValue(object value)
			{
				return (string)value;
			}

			public object GetValueFromName(string name)
			{
				return name;
			}

			/// <summary>
			/// Yields nothing when the owner is not an SDTVariableNode; otherwise lists the fields
			/// at the path filled in by GetParentSDTAndLevel, using each name as both label and
			/// value.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				SDTVariableNode parentSDTVariable = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
				if (parentSDTVariable != null)
				{
					var structureObject = new StructureObject(parentSDTVariable.SDTObject);
					string parentPath;
					parentSDTVariable.GetParentSDTAndLevel(parentSDTVariable, out parentPath);

					foreach (StructureObject.Field field in structureObject.GetFields(parentPath))
					{
						yield return new ValuesItem(field.Name, field.Name);
					}
				}
			}
		}

		private class LocalAfterSetValueHandler : IAfterSetValueHandler
		{
			public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				ValueChanged(properties, e);
			}

			public void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				ValueChanged(properties, e);
			}

			private void ValueChanged(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				SDTVariableNode variableNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
				if (variableNode != null)
				{
					string candidateInternalName = e.Value as string;
					if (candidateInternalName != null)
					{
						variableNode.CandidateInternalName = candidateInternalName;

						// Renames only when the internal name is unset or still looks derived from
						// the old value: with old value Name, an internal name of name2 matches
						// ^Name[0-9]*$ case-insensitively and is regenerated, while Title is kept.
						if ((variableNode.InternalName == null) || (e.OldValue == null) || (Regex.IsMatch(variableNode.InternalName, string.Format("^{0}[0-9]*$", e.OldValue), RegexOptions.IgnoreCase)))
						{
							variableNode.FormDesignerPart.SetNewInternalName(variableNode);
						}
					}
				}
			}
		}

		private class LocalValidResolver : IValidResolver
		{
			public string[] GetDependencies()
			{
				return null;
			}

			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				string newFieldValue = value as string;
				return ((newFieldValue != null) && (!string.IsNullOrEmpty(newFieldValue)));
			}
		}
	}
}
