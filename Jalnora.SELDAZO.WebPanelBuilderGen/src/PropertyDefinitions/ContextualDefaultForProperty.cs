/*
 * Provides the property that marks a variable as the contextual default for a transaction
 * attribute, plus a variant for control-info nodes that wires this project's property singletons
 * into a shared base. For variable nodes, one MyResolver decides visibility, read-only state and
 * default value from the same check. That check finds the related transaction through
 * RelatedTransaction, then reads SetTransactionContextualDefaults on the enclosing grid. The
 * default is computed only when the property is editable.
 */
using System;
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class SetAsContextualDefaultForProperty : SetAsContextualDefaultForPropertyBase
    {
        protected SetAsContextualDefaultForProperty()
        {
            Resolvers = new MyResolver();
        }
        /// <summary>
        /// Visibility, read-only state and default are all re-evaluated when the parent changes, or
        /// when BasedOn, Type or the grid's SetTransactionContextualDefaults value changes.
        /// </summary>
        private static readonly string[] dependencies = new string[] { "OnParentChange", "BasedOn", "Type", SetTransactionContextualDefaultsProperty.Name };

        private class MyResolver : IDefaultResolver, IVisibleResolver, IReadOnlyResolver
        {

            #region IResolver Members
            public string[] GetDependencies()
            {
                return dependencies;
            }
            /// <summary>
            /// For example, a MaxFilter variable based on attribute X, in a grid whose transaction
            /// contains X with ContextualDefault set, gets a reference to X. If X is absent from
            /// the structure or not flagged, value stays null and false is returned.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                VariableNode variableNode;
                Transaction trn;
                if (!IsReadonly(properties, out variableNode, out trn))
                {
                    Artech.Genexus.Common.Objects.Attribute baseAtt = variableNode.BasedOn?.GetKBObject(PropertyBag.Model(properties)) as Artech.Genexus.Common.Objects.Attribute;
                    if (baseAtt != null)
                    {
                        TransactionAttribute trnAtt = trn.Structure.GetAttribute(baseAtt);
                        if (trnAtt != null && Jalnora.SELDAZO.Common.ContextualDefaultProperty.Instance.GetValue(trnAtt.Properties))
                            value = new KBObjectReference(baseAtt);
                    }
                }
                return value != null;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                VariableNode variableNode;
                Transaction trn;
                return IsVisible(properties, out variableNode, out trn);
            }

            public bool IsReadOnly(IPropertyBag properties)
            {
                VariableNode variableNode;
                Transaction trn;
                return IsReadonly(properties, out variableNode, out trn);
            }
            #endregion IResolver Members

            /// <summary>
            /// Visible only for a variable node with a related transaction, and then only if
            /// SetTransactionContextualDefaults is true on the grid found by RelatedTransaction.
            /// The out values are filled for the caller as far as the lookup got.
            /// </summary>
            private static bool IsVisible(IPropertyBag properties, out VariableNode node, out Transaction trn)
            {
                trn = null;
                node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as VariableNode;
                if (node != null)
                {
                    BaseGridNode baseGrid;
                    if ((trn = RelatedTransaction(node, out baseGrid)) != null)
                    {
                        return SetTransactionContextualDefaultsProperty.Instance.GetValue(baseGrid.Attributes);
                    }
                }

                return false;
            }

            /// <summary>
            /// Editable only when the property is visible, the node is a MinFilter or MaxFilter,
            /// and it is based on an attribute; every other case is read-only. The out values from
            /// IsVisible are passed through so GetDefaultValue can reuse them.
            /// </summary>
            private static bool IsReadonly(IPropertyBag properties, out VariableNode node, out Transaction trn)
            {
                bool isVisible = IsVisible(properties, out node, out trn);
                if (!isVisible)
                {
                    return true;
                }
                bool isFiltersNode = node.Type == Jalnora.SELDAZO.Common.FilterType.MinFilter || node.Type == Jalnora.SELDAZO.Common.FilterType.MaxFilter;
                if (!isFiltersNode || !node.IsBasedOnAttribute())
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// A ControlInfoNode takes its transaction from AddItemComponent and leaves baseGrid null;
        /// any other node uses the BaseTrn of its BaseGridNode ancestor. The as cast yields null
        /// when the referenced object is not a Transaction, and null is also returned for a node
        /// with no grid ancestor or no BaseTrn.
        /// </summary>
        public static Transaction RelatedTransaction(BaseDesignerNode node, out BaseGridNode baseGrid)
        {
            baseGrid = null;
            ControlInfoNode ctlInfo = node as ControlInfoNode;
            if (ctlInfo != null)
            {
                return ctlInfo.AddItemComponent.GetKBObject(node.Model) as Transaction;
            }
            else
            {
                if ((baseGrid = node.GetParent<BaseGridNode>()) != null)
                    return baseGrid.BaseTrn?.GetKBObject(node.Model) as Transaction;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the instance of this property for a Variable node
        /// </summary>
        public static SetAsContextualDefaultForProperty Instance { get; } = new SetAsContextualDefaultForProperty();
    }
    public class SetAsContextualDefaultForCtlProperty : SetAsContextualDefaultForCtlPropertyBase
    {
        private SetAsContextualDefaultForCtlProperty() { }

        /// <summary>
        /// These overrides hand the shared base the singletons defined in this project, so its
        /// logic reads and writes the web panel versions of these properties.
        /// </summary>
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.IncludeSearchProperty IncludeSearchProperty
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.IncludeSearchProperty.Instance;
            }
        }
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty EnableAddItemProperty
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.EnableAddItemProperty.Instance;
            }
        }

        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty AddItemComponentProperty
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.AddItemComponentProperty.Instance;
            }
        }

        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty ControlTypeProperty
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance;
            }
        }

        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty ItemDescriptionsProperty
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemDescriptionsProperty.Instance;
            }
        }

        /// <summary>
        /// Gets the instance of this property for a ControlInfo node
        /// </summary>
        public static readonly new SetAsContextualDefaultForCtlProperty Instance = new SetAsContextualDefaultForCtlProperty();
    }
}
