/*
 * Abstract base for the PillProvider property, a reference that may point to a Data Provider or a
 * Procedure, or be left empty. Its default mirrors the parameters default: outside a collection,
 * for a based-on domain with enum value pills, it references a procedure in that domain's module
 * whose name the helper derives from the domain. Otherwise no default is given. The static
 * validator accepts a Data Provider whose output is a Pill collection, or a Procedure whose first
 * signature ends in a Pill collection parameter, and adds a warning for anything else.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using System;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using System.Linq;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public abstract class PillProviderProperty : KBObjectReferenceProperty
    {
        public const string PropertyName = "PillProvider";

        protected PillProviderProperty(IPillPropertiesContextProxy contextProxy)
            : base(PropertyName, PropertyName)
        {
            this.ObjectTypes = new Guid[] { ObjClass.DataProvider, ObjClass.Procedure };
            // Choosing none is allowed, while a reference to an object that cannot be found is
            // not.
            this.ReferenceAttribute.AllowNone = true;
            this.ReferenceAttribute.AllowMissingObject = false;
            this.DefaultResolver = new LocalDefaultResolver(contextProxy);
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            private readonly IPillPropertiesContextProxy contextProxy;
            public LocalDefaultResolver(IPillPropertiesContextProxy contextProxy)
            {
                this.contextProxy = contextProxy;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                Domain basedOnDomain = contextProxy.GetBasedOnDomain(properties);
                // The same three conditions as the PillProviderParameters default decide the case.
                // Both properties therefore receive defaults together or not at all.
                if (!contextProxy.IsInCollectionContext(properties) && basedOnDomain != null && Helpers.DataItemWithPillsHelper.HasEnumValuesPills(basedOnDomain))
                {
                    // The procedure is looked up in the domain's own model and module, under the
                    // name the helper builds from that domain.
                    Procedure proc = Procedure.Get(basedOnDomain.Model, new QualifiedName(basedOnDomain.Module, Helpers.DataItemWithPillsHelper.GetDomainPillProviderName(basedOnDomain)));
                    value = new KBObjectReference(proc);
                }
                return value != null;
            }

            public string[] GetDependencies()
            {
                return contextProxy.GetBasedOnPropertyNames().ToArray();
            }
        }

        /// <summary>
        /// Checks that the referenced object returns a collection of LanviRa.Controls.Pill.Pill; a
        /// wrong Data Provider adds a warning and returns false.
        /// </summary>
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            // An empty reference passes, consistent with AllowNone set above.
            if (objRef == null)
                return true;

            bool validResult = true;

            KBObject obj = objRef?.GetKBObject(model);
            DataProvider dataProvider = obj as DataProvider;
            if (dataProvider != null)
            {
                // Two checks apply: OutputSDT must resolve to the type named
                // LanviRa.Controls.Pill.Pill, and OutputCollection must be true. A missing
                // OutputSDT reference makes the chain null, which differs from that name and also
                // adds the warning.
                if (dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.
                    GetKBObject(dataProvider.Model).QualifiedNameString != "LanviRa.Controls.Pill.Pill"
                    || !dataProvider.GetPropertyValue<bool>("OutputCollection"))
                {
                    messages.Add(new OutputError(Messages.AttributePillsProviderIncorrectOutput, MessageLevel.Warning, position));
                    validResult = false;
                }
            }
            else
            {
                Procedure proc = obj as Procedure;
                // Only the first signature's last parameter is inspected. For example, a procedure
                // whose parameter list ends in a Pill collection passes and returns immediately.
                if (proc != null && proc.Rules.Signatures.Count > 0 && proc.Rules.Signatures.First().Parameters.Any() && proc.Rules.Signatures.First().Parameters.Last().TypeString == "Pill, LanviRa.Controls.Pill" && proc.Rules.Signatures.First().Parameters.Last().Object.IsCollection)
                {
                    return true;
                }
                // Reached when the Procedure check fails and also when the reference resolves to
                // neither a Data Provider nor a Procedure, including when no object is found.
                messages.Add(new OutputError(Messages.AttributePillsProviderIncorrectOutput, MessageLevel.Warning, position));
                validResult = false;
            }
            return validResult;
        }
    }
}
