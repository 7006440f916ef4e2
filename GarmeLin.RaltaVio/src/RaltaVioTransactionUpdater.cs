using System;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.Helpers.Slots;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;


namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Helper utility class to "patch" a transaction with the code needed to make it work
    /// properly when being launched as prompt.
    /// By "patching" we mean the following:
    /// 1) Slot section defined in 'START_SLOT' is removed if it does not apply, otherwise the Start event is ensured.
    /// 2) Slot section defined in 'AFTER_TRN_SLOT' is defined if it applies.
    /// It is important to remember that we can only modify the transaction Source without causing problems but
    /// we can not make any modifications in the structure or structure related parts (rules, events, etc), because
    /// the transaction may be locked if the user already has it open in the editor.
    /// </summary>
    public static class RaltaVioTransactionUpdater
    {
        public const string START_SLOT = "//+ RaltaVio.StartCode.Fixed";
        public const string AFTER_TRN_SLOT = "//+ RaltaVio.AfterTrn.Fixed";

        private const string CLOSE_SLOT = "//-";

        /// <summary>
        /// Applies all the required modifications in the source of the referred transaction.
        /// </summary>
        /// <param name="promptInstance">The instance of the Prompt Pattern with all the required
        /// configuration values.</param>
        /// <param name="transaction">The transaction to be modified.</param>
        /// <param name="generalSettings">The SELDAZO Tools general settings.</param>
        public static void Apply(RaltaVioInstance promptInstance, Transaction transaction, SELDAZOGeneralSettings generalSettings)
        {
            // Insert with "ReturnToTransaction" or "ReturnToPrompt" counts as insert. Only
            // "ReturnToPrompt" with a DA filter attribute enables the DA code.
            bool isDAReturn = false;
            bool hasInsert = false;

            //Configurate if respnsive or not
            bool isResponsive = DesignSystemFamilyProperty.Instance.GetValue(generalSettings) == DesignSystemFamily.Responsive;

            foreach (PromptElement prompt in promptInstance.Transaction.Prompts)
            {
                if (prompt.Modes.Insert && prompt.Modes.AfterInsert == "ReturnToTransaction")
                {
                    hasInsert = true;
                }
                else if (prompt.Modes.Insert && prompt.Modes.AfterInsert == "ReturnToPrompt")
                {
                    //DA return
                    hasInsert = true;
                    if (prompt.HasDAFilterAttribute())
                    {
                        isDAReturn = true;
                    }

                }
            }

            //Patch Source part
            UpdateEvents(transaction, isResponsive, hasInsert, isDAReturn);
        }


        /// <summary>
        /// Adds a variable to referred transaction (if not already present).
        /// The variable is added with no attributes, which causes main update
        /// form to be used to represent it graphically.
        /// </summary>
        /// <param name="transaction">The transaction where the variable is to be added.</param>
        /// <param name="name">The full name of the variable including unit part.</param>
        /// <returns>The added variable, or null if it cannot be added.</returns>
        private static Variable AddVariable(Transaction transaction, string name)
        {
            // Force the addition of the variable to the transaction
            Variable variableAdded = transaction.Variables.GetVariable(name);
            if (variableAdded == null)
            {
                // Variable doesn't exist, add it
                variableAdded = new Variable(transaction.Variables);
                variableAdded.Name = name;
                transaction.Variables.Variables.Add(variableAdded);
            }
            return variableAdded;
        }

        /// <summary>
        /// Updates the Source part of the Prompt for Transaction with the required code.
        /// It is important to remember that only the Source part can be modified because we
        /// can not make any modifications in the structure or structure related parts (rules,
        /// events, etc), because the transaction may be locked if the user already has it
        /// open in the editor.
        /// </summary>
        /// <param name="transaction">The transaction to be modified.</param>
        /// <param name="isResponsive">Whether the design system is responsive.</param>
        /// <param name="hasInsert">Whether any prompt allows inserting.</param>
        /// <param name="hasDACode">Whether the DA call has to be added.</param>
        private static void UpdateEvents(Transaction transaction, bool isResponsive, bool hasInsert, bool hasDACode)
        {
            var slotHelper = FixedSlotHelper.getInstance();

            //Patch Start Event
            BasicParser transactionSourceParser = new BasicParser(transaction.Events.Source);
            bool modified = false;
            // With a responsive design or no insert mode, the start slot is deleted. Otherwise a
            // Start event is guaranteed to exist.
            if (isResponsive || !hasInsert)
            {
                modified |= transactionSourceParser.DeleteBlock(new string[] { START_SLOT }, new string[] { CLOSE_SLOT });
            }
            else
            {
                // This branch always rewrites the source, even when the Start event was already
                // there.
                modified = true;
                var startEvent = transactionSourceParser.GetBlock(new string[] { "Event", "Start" }, new string[] { "EndEvent" });
                if (startEvent == null)
                {
                    var editor = new StringBuilder();
                    editor.AppendLine("Event Start");
                    editor.Append("EndEvent");
                    // A missing event is inserted at the very start of the source.
                    transactionSourceParser.InsertBefore(0, editor.ToString());
                }

            }

            //Patch After Trn Event
            if (!hasDACode || !hasInsert)
            {
                bool removeAfterTrnEventCode = transactionSourceParser.DeleteBlock(new string[] { AFTER_TRN_SLOT }, new string[] { CLOSE_SLOT });
                modified |= removeAfterTrnEventCode;
            }
            else
            {
                modified = true;

                var afterTrnEvent = transactionSourceParser.GetBlock(new string[] { "Event", "After", "Trn" }, new string[] { "EndEvent" });
                if (afterTrnEvent == null)
                {
                    var editor = new StringBuilder();
                    editor.AppendLine("Event After Trn");
                    editor.Append("EndEvent");
                    transactionSourceParser.InsertBefore(0, editor.ToString());
                }
                StringBuilder postCode = new StringBuilder();
                postCode.AppendLine("[web]");
                postCode.AppendLine("{");
                if (hasDACode)
                {
                    postCode.AppendLine(Indentation.Indent(PromptAddDACode(transaction), 1));
                }
                postCode.Append("}");
                // Places the slot code inside the After Trn event, which was created above when it
                // was missing.
                slotHelper.putBeginSlotInside(new string[] { AFTER_TRN_SLOT }, new string[] { CLOSE_SLOT }, postCode.ToString(), new string[] { "Event", "After", "Trn" }, new string[] { "EndEvent" }, transactionSourceParser);
            }

            //Source modified?
            if (modified)
            {
                transaction.Events.Source = transactionSourceParser.Text;
            }

        }

        /// <summary>
        /// Generates the required code to call the DA procedure.
        /// </summary>
        private static string PromptAddDACode(Transaction transaction)
        {
            StringBuilder taOneInfoBld = new StringBuilder();
            // Without a description attribute no call is emitted, and the slot ends up holding
            // only empty web braces.
            if (transaction.Structure.Root.DescriptionAttribute != null)
            {
                taOneInfoBld.AppendLine($"SELDAZOSetPromptDA.Call(!\"{transaction.QualifiedName.ToString()}\", {transaction.Structure.Root.DescriptionAttribute.Name}.ToString())");
            }

            return taOneInfoBld.ToString();
        }
    }
}
