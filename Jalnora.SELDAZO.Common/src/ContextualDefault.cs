using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.Linq;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Contextual default uses properties of the Attribute. However, some packages (Web panel, Panel and Dialog) uses attribute from table (where TRN Context is only filtered).
    /// and there is no way to differentiate between an attribute that is part of the TRN or part of the TRN context.
    /// To resolve that, packages define a SDT containing property Attribute and the property SetAsContextualDefaultFor.
    /// This class can colleccet and validate that information.
    /// </summary>
    public static class ContextualDefault
    {
        public static bool CodeRequired(Transaction trn)
        {
            // Code is needed as soon as one root-level attribute has the contextual default
            // property set; attributes of lower levels are not looked at.
            return Attributes(trn).Any();
        }

        public static bool CodeRequired(IEnumerable<IFilterAttribute> filterAttributes)
        {
            // Only filter attributes with SetAsContextualDefaultFor set need context code, which
            // matches the filter in InitializeTrnContext.
            return filterAttributes.Any(x => x.SetAsContextualDefaultFor != null);
        }

        public static IEnumerable<Attribute> Attributes(Transaction trn)
        {
            return trn.Structure.Root.Attributes.Where(x => ContextualDefaultProperty.Instance.GetValue(x.Properties)).Select(y => y.Attribute);
        }

        public static bool HasContextualDefault(Attribute att, Transaction trn)
        {
            // Only root-level attributes are searched; the same attribute in a lower level gives
            // false.
            return trn.Structure.Root.Attributes.FirstOrDefault(x => x.Attribute == att && HasContextualDefault(x)) != null;
        }

        public static bool HasContextualDefault(TransactionAttribute trnAtt)
        {
            return ContextualDefaultProperty.Instance.GetValue(trnAtt.Properties);
        }

        public static void InitializeTrnContext(IEnumerable<IFilterAttribute> filterAttributes, KBModel model, StringBuilder sb)
        {
            // A null list writes nothing, while CodeRequired would throw on null.
            if (filterAttributes == null)
            {
                return;
            }

            foreach (IFilterAttribute tableAttr in filterAttributes.Where(x => x.SetAsContextualDefaultFor != null))
            {
                // If the referenced attribute cannot be resolved, the name is null and the
                // generated AttributeName is empty.
                SetAttributeDefaultValueInContext(sb, tableAttr.SetAsContextualDefaultFor.GetKBObject(model)?.Name, "&" + tableAttr.Name + ".ToString()");
            }
        }

        public static void SetAttributeDefaultValueInContext(StringBuilder sb, string attributeName, string valueExpression)
        {
            // A new item is created for each call so that items already added to the context are
            // not changed.
            sb.AppendLine(StandardVariables.TrnContextAtt.Name + " = new()");
            sb.AppendLine(StandardVariables.TrnContextAtt.Name + ".ValueType = LanviRa.AttributeValueType.Default");
            sb.AppendLine(StandardVariables.TrnContextAtt.Name + ".AttributeName = !\"" + attributeName + "\"");
            //AttributeValue must contain all the possible values of the attribute to be set on link and Gem Context,
            // so it is fill as string, to allow storing them in char attributes
            sb.AppendLine(StandardVariables.TrnContextAtt.Name + ".AttributeValue = " + valueExpression);
            // Each call adds one item, so calling twice for the same attribute adds it twice.
            sb.AppendLine(StandardVariables.TrnContext.Name + ".Attributes.Add(" + StandardVariables.TrnContextAtt.Name + ")");
        }
    }
}
