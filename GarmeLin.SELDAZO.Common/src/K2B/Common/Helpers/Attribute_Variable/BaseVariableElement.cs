/*
 * Serves as the base for items that become variables: it resolves the variable's type and writes
 * the definitions a generator collects. DefineVariable writes the item's own definition, either as
 * Variable tag XML for an external object or through KMWVariableDefinitionHelper otherwise. In the
 * second case it then adds the extra variables yielded by DefineVariables. BasedOnAttDom and
 * TypeInfo resolve the type from K2BBasedOn, or else from a model attribute with the item's name.
 * They throw PatternApplicationException when no attribute exists or when the object is neither a
 * domain nor an attribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns;
using LanviRa.Utils;
using Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes;
using GarmeLin.SELDAZO.Common;
using Messages = GarmeLin.SELDAZO.Common.Resources.Messages;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable
{
    public abstract class BaseVariableElement : BaseItemElement
    {
        public abstract CommonControlInfo GetControlInfo();

        public abstract KBObject K2BBasedOn { get; }

        public string VariableName
        {
            get
            {
                return Variables.VariableName(K2BItemName);
            }
        }

        /// <summary>
        /// The external-object branch returns early, so no collection item, pending values or pill
        /// variables are added for it.
        /// </summary>
        public virtual void DefineVariable(IDictionary<string, string> varDefinitions)
        {
            if (K2BBasedOn is ExternalObject)
            {
                StringBuilder stringBuilder = new StringBuilder();
                // An external object named "Geo" gives ATTCUSTOMTYPE "exo:Geo", and AttCollection
                // carries IsCollection.
                Dictionary<string, object> properties = new Dictionary<string, object>()
                {
                    {
                        "Name",
                        K2BItemName
                    },
                    {
                        "ATTCUSTOMTYPE",
                        string.Format("exo:{0}", K2BBasedOn.Name)
                    },
                    {
                        "AttCollection",
                        IsCollection
                    }
                };
                Dictionary<string, object> nameProperties = new Dictionary<string, object>()
                {
                    {
                        "Name",
                        K2BItemName
                    }
                };
                // The name appears both on the opening tag and in the property list.
                stringBuilder.Append(General.BeginTag("Variable", nameProperties));
                stringBuilder.Append(General.Properties(properties));
                stringBuilder.Append(General.EndTag("Variable"));
                Helper.AddVariable(varDefinitions, K2BItemName, stringBuilder.ToString());
                return;
            }
            Dictionary<string, object> props = new Dictionary<string, object>()
            {
                {
                    "AttCollection",
                    IsCollection
                }
            };
            // Reading TypeInfo here can throw when the item has no based-on object and no
            // attribute of the same name.
            Helper.AddVariable(varDefinitions, K2BItemName, KMWVariableDefinitionHelper.DefineVariable(K2BItemName, Helper.TypeInfo(K2BItemName, TypeInfo, Model), props));
            foreach (VariableDefinition item in DefineVariables())
            {
                Helper.AddVariable(varDefinitions, item);
            }
        }

        /// <summary>
        /// Yields up to three kinds of extra variables lazily: the collection item, the pending
        /// values collection and any pill variables. GetControlInfo runs only when enumeration
        /// reaches it.
        /// </summary>
        public IEnumerable<VariableDefinition> DefineVariables()
        {
            if (this.IsCollection)
            {
                // For a collection item "Countries" this yields a single-value "Countries_Item" of
                // the same type.
                VariableDefinition collectionItemDefinition = new VariableDefinition(this.CollectionItemVariableName, this.TypeInfo)
                {
                    IsCollection = false
                };
                yield return collectionItemDefinition;
            }
            CommonControlInfo controlInfo = this.GetControlInfo();
            // Applies to radio buttons that are collections or draw their data from attributes,
            // and yields a "_PendingValues" collection variable.
            if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.RadioButton && (this.IsCollection || controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes))
            {
                VariableDefinition collectionDefinition = new VariableDefinition(this.GetSuggestPendingValuesVariableName(), this.TypeInfo)
                {
                    IsCollection = true
                };
                yield return collectionDefinition;
            }
            // Pill variables are produced only when the item implements IDataItemWithPills and its
            // instance model is a KBModel.
            if (this is IDataItemWithPills && this.GetIK2BInstance() != null && this.GetIK2BInstance().Model is KBModel)
            {
                // The finally block disposes the enumerator even when the consumer stops
                // enumerating early.
                IEnumerator<VariableDefinition> enumerator = DataItemWithPillsHelper.GetPillDefinitionVariables((IDataItemWithPills)this, this.GetIK2BInstance().Model).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        VariableDefinition pillVariableDefinition = enumerator.Current;
                        yield return pillVariableDefinition;
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
        }

        public override KBObject BasedOnAttDom
        {
            get
            {
                if (this.K2BBasedOn != null)
                {
                    return this.K2BBasedOn;
                }
                // Looks up an attribute by K2BItemName and throws with "Attribute" and the name in
                // the message when none exists.
                return Artech.Genexus.Common.Objects.Attribute.Get(Model, K2BItemName) ?? throw new PatternApplicationException(string.Format(Messages.KBModelNotHasKBObject, "Attribute", K2BItemName));
            }
        }

        public override ITypedObject TypeInfo
        {
            get
            {
                // Each check reads BasedOnAttDom again, which repeats the attribute lookup when
                // K2BBasedOn is null.
                if (BasedOnAttDom is Domain)
                {
                    return (Domain)BasedOnAttDom;
                }
                if (BasedOnAttDom is Artech.Genexus.Common.Objects.Attribute)
                {
                    return (Artech.Genexus.Common.Objects.Attribute)BasedOnAttDom;
                }
                // Any other based-on kind, such as an external object, throws here.
                // DefineVariable's external-object branch never reads TypeInfo.
                throw new PatternApplicationException(Messages.TypeError);
            }
        }

        /// <summary>
        /// Only this class and its subclasses can set the value, and it drives AttCollection and
        /// the collection item variable.
        /// </summary>
        public virtual bool IsCollection { get; protected set; }

        public string CollectionItemVariableName
        {
            get
            {
                return this.K2BItemName + "_Item";
            }
        }

        public string GetSuggestPendingValuesVariableName()
        {
            return this.K2BItemName + "_PendingValues";
        }
    }
}
