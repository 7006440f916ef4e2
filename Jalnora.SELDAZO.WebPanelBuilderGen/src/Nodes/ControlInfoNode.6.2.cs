/*
 * Supports a designer node for a control bound to an attribute, variable or structured-type
 * variable. Data-provider helpers resolve a provider's output structure through the form designer
 * model and look for named items in it, while the parent-based helpers branch on the kind of
 * parent node. PropagateDataSource copies the data-source choice from one node to another and,
 * only when the target then reports a table source, copies the list-related settings too.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,  ImageProperties = "ControlType")]    
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, IGetTypedObject
    {
        /// <summary>
        /// Returns true for an empty field name and when the name matches an item of the flattened
        /// output structure. Otherwise it adds a warning that names the field and the data
        /// provider, positioned at this node, and returns false. The structure is dereferenced
        /// directly, so callers pass a resolved SDT.
        /// </summary>
        private bool ValidateThatSDTFieldExists(Jalnora.Common.Diagnostics.OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return true;

            // Names are trimmed and lower-cased on both sides, so " CustomerName" matches
            // "customername"; the type pattern also rejects a found item that is not an SDTItem.
            if (!(dataProviderSDT.CalculateStructureWithoutSDTLevels().Items.FirstOrDefault(item => item.Name.Trim().ToLower() == fieldName.Trim().ToLower()) is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.PELRETECInformationBoundToItemDoesNotExist, fieldName, dp.Name), Jalnora.Common.Diagnostics.MessageLevel.Warning, new ObjectDesigner.FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether the provider's output structure has an item named by value, treating a
        /// missing provider or missing output structure as a pass.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;
            
            // The output structure is read from the "OutputSDT" property and resolved against the
            // designer model; a reference to anything other than an SDT is handled like no
            // reference.
            KBObjectReference outputReference = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
            SDT dataProviderSDT = outputReference == null ? null : outputReference.GetKBObject(FormDesignerPart.Model) as SDT;

            // With no structured output there is likewise nothing to check against.
            if (dataProviderSDT == null)
                return true;

            // Unlike ValidateThatSDTFieldExists, this comparison is exact and case-sensitive on
            // value.ToString(), so "Name" does not match "name".
            return dataProviderSDT.CalculateStructureWithoutSDTLevels().Items.FirstOrDefault(i => i.Name == value.ToString()) != null;
        }

        /// <summary>
        /// Yields null both for a null reference and for a reference whose object is not a
        /// DataProvider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;

            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;

        }

        /// <summary>
        /// Returns the class of the parent attribute, variable or SDT variable as a string, or null
        /// for any other parent.
        /// </summary>
        private string GetAttributeClass()
        {
            if (Parent is AttributeNode)
                return ((AttributeNode)Parent).GetClass().ToString();
            else if (Parent is VariableNode)
                return ((VariableNode)Parent).GetClass().ToString();
            else if (Parent is SDTVariableNode)
                return ((SDTVariableNode)Parent).GetClass().ToString();

            return null;
        }

        public ITypedObject GetTypedObject()
        {
            // An attribute parent whose KB object cannot be resolved gives null rather than an
            // exception; only parents of none of the three kinds throw.
            if (Parent is AttributeNode)
            {
                if (((AttributeNode)Parent).GetKBObject() == null)
                    return null;
                return (ITypedObject)((AttributeNode)Parent).GetKBObject();
            }
            else if (Parent is VariableNode)
                    return ((VariableNode)Parent).CalculateTypedObject();
            else if (Parent is SDTVariableNode)
            {
                return ((SDTVariableNode)Parent).CalculateTypedObject();
            }
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.ClassIsNull);
            
        }        

        /// <summary>
        /// Attributes report their own type; a variable based on an attribute reports that
        /// attribute's type, and a variable with no base attribute falls back to VARCHAR. Any other
        /// node, including an SDTVariableNode, throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {            
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            
            else if (node is VariableNode)
            {                
                VariableNode variable = node as VariableNode;
                if (variable.GetAttribute() != null)
                    return ((Jalnora.Genexus.Common.ITypedObject)variable.GetAttribute().GetKBObject(FormDesignerPart.Model)).Type;
                else
                    return eDBType.VARCHAR;
            }
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.CouldNotComputeDataType);
        }        
        
        /// <summary>
        /// True only for static or dynamic multiple-choice controls that also have add-item
        /// enabled.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            return (ControlType == ControlsFactory.eControlType.StaticMultipleChoice || ControlType == ControlsFactory.eControlType.DynamicMultipleChoice) && EnableAddItem;
        }

        /// <summary>
        /// The help page id is fixed for every control-info node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
    }

    #region Property Propagation Methods

    public partial class ControlInfoNode
    {
        /// <summary>
        /// The data-source choice is written first because the check below reads it back from the
        /// target.
        /// </summary>
        public static void PropagateDataSource(ControlInfoNode source, ControlInfoNode target)
        {
            target.SetPropertyValue(DatasourceFromProperty.PropertyName, source.GetPropertyValue(DatasourceFromProperty.PropertyName));
            // For a table source every listed setting is copied from source to target; for any
            // other source these settings on the target keep their previous values.
            if (target.Datasource == eDatasourceFrom.Table)
            {
                source.PropagatePropertyValue(DatasourceDataProviderProperty.PropertyName, target);
                source.PropagatePropertyValue(DatasourceDataproviderParametersProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemValuesProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemDescriptionsProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemImagesProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemDetailsProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemTrailingTextProperty.PropertyName, target);
                source.PropagatePropertyValue(ItemCategoryProperty.PropertyName, target);
                source.PropagatePropertyValue(DataProviderItemValuesProperty.PropertyName, target);
                source.PropagatePropertyValue(DataProviderItemDescriptionsProperty.PropertyName, target);
                source.PropagatePropertyValue(DataproviderItemImagesProperty.PropertyName, target);
                source.PropagatePropertyValue(DataproviderItemDetailsProperty.PropertyName, target);
                source.PropagatePropertyValue(DataproviderItemTrailingTextProperty.PropertyName, target);
                source.PropagatePropertyValue(SortDescriptionsProperty.PropertyName, target);
                source.PropagatePropertyValue(ConditionsProperty.PropertyName, target);
                source.PropagatePropertyValue(InstantiatedAttributesProperty.PropertyName, target);
                source.PropagatePropertyValue(NoResultsFoundTextProperty.PropertyName, target);
                source.PropagatePropertyValue(SearchFieldInviteMessageProperty.PropertyName, target);
                source.PropagatePropertyValue(EnableAddItemProperty.PropertyName, target);
                source.PropagatePropertyValue(AddItemCaptionProperty.PropertyName, target);
                source.PropagatePropertyValue(NewItemComponentProperty.PropertyName, target);

            }
        }
    }

    #endregion
}
