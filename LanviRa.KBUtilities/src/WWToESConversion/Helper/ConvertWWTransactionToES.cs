/*
 * Converts a transaction's Work With pattern settings into an Entity Services pattern instance and
 * installs that instance on the transaction. ConvertTransaction drives the process in order: it
 * turns off pattern application, converts and then deletes the Work With instance, reloads the
 * transaction, and saves the converted settings plus the generated objects. The private helpers
 * form a tree of converters that each map one Work With element type to its Entity Services
 * counterpart, building the target element tree bottom-up. Any save or delete failure stops the
 * process and is reported through the returned list of objects that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWith;
using Artech.Packages.Patterns.Engine;
using Artech.Udm.Framework;
using GarmeLin.GarroTix;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Artech.Architecture.Common.Services;
using ActionElement = GarmeLin.GarroTix.ActionElement;
using ActionsElement = GarmeLin.GarroTix.ActionsElement;
using OrdersElement = GarmeLin.GarroTix.OrdersElement;
using OrderElement = GarmeLin.GarroTix.OrderElement;
using TransactionElement = GarmeLin.GarroTix.TransactionElement;
using EventElement = GarmeLin.GarroTix.EventElement;
using EventsElement = GarmeLin.GarroTix.EventsElement;
using TabElement = Artech.Packages.Patterns.WorkWith.TabElement;

namespace WWToESConversion.Helper
{
    /// <summary>
    /// Stateless converter: every member is static and all data flows through parameters and return
    /// values.
    /// </summary>
    public static class ConvertWWTransactionToES
    {
        /// <summary>
        /// Returns the objects whose save or delete failed, and stops at the first such failure. An
        /// empty list means the conversion completed, or that the transaction had no Work With
        /// instance to convert.
        /// </summary>
        public static List<KBObject> ConvertTransaction(Transaction trn)
        {
            // Gets at most one entry, because each failure path adds one object and then returns
            // at once.
            List<KBObject> objectsWithConversionErrors = new List<KBObject>();
            var patternVirtualPart = trn.Parts.Get<PatternVirtualPart>();
            GarroTixInstance esInstance = null;
            bool save = false;
            // Both the Entity Services item and the Work With item get ApplyPattern turned off.
            // save records whether anything changed, so the transaction is saved only when needed.
            foreach (PatternVirtualPartItem pattyPart in patternVirtualPart.Items)
            {
                if (pattyPart.Pattern.Id == Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid || pattyPart.Pattern.Id == Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.PatternsGuids.WorkWithGUID)
                {
                    pattyPart.ApplyPattern = false;
                    save = true;
                }
            }

            if (save)
            {
                try
                {
                    trn.Save();
                }
                catch (Exception e)
                {
                    // When this save fails, nothing has been converted or deleted yet, so the
                    // knowledge base stays as it was apart from the unsaved flags.
                    ProcessErrorWhenSavingObject(trn, objectsWithConversionErrors, e);
                    return objectsWithConversionErrors;
                }
            }

            // Without a Work With instance, esInstance stays null and the Entity Services block
            // below is skipped, so only the flag changes above take effect.
            PatternInstance prevPI = PatternInstance.Get(trn, Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.PatternsGuids.WorkWithGUID);
            if (prevPI != null)
            {
                // Conversion must run before the delete, because it reads the settings from
                // prevPI. If the delete fails, the new settings are not applied, and the instance
                // itself is reported as the failed object.
                esInstance = ConvertWorkWithInstance(trn, prevPI);
                try
                {
                    CommonServices.Output.AddLine("Deleting Work With instance");
                    prevPI.Delete();
                    CommonServices.Output.AddLine("Work With instance deleted");
                }
                catch (Exception e)
                {
                    ProcessErrorWhenSavingObject(prevPI, objectsWithConversionErrors, e);
                    return objectsWithConversionErrors;
                }
            }
            if (esInstance != null)
            {
                trn = Transaction.Get(trn.Model, new QualifiedName(trn.Name)); //recuperamos las transacción por si acaso se guardó el paso anterior.
                patternVirtualPart = trn.Parts.Get<PatternVirtualPart>(); //nos recargamos el part por si acaso se ha tocado en el paso anterior.
                // Only the first Entity Services item is processed; the break at the end of this
                // branch stops the loop after that item.
                foreach (PatternVirtualPartItem pvpItem in patternVirtualPart.Items)
                {
                    if (pvpItem.Pattern.Id.Equals(Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid))
                    {
                        pvpItem.ApplyPattern = true;
                        // Writes the converted settings into the item's own instance, the second
                        // copy, after the one written in ConvertWorkWithInstance. The part is then
                        // saved, followed by the transaction.
                        esInstance.SaveTo(pvpItem.PatternInstance);
                        patternVirtualPart.Save();
                        try
                        {
                            trn.Save();
                        }
                        catch (Exception e)
                        {
                            ProcessErrorWhenSavingObject(trn, objectsWithConversionErrors, e);
                            return objectsWithConversionErrors;
                        }
                        ApplySettings apps = new ApplySettings();
                        apps.ForceApply = true;
                        apps.ForceSave = true;
                        // Each object generated by the new instance is marked as default. So are
                        // its variables part and every part whose default can be calculated. A
                        // failed save returns at once, so the objects after it are left unsaved.
                        foreach (KBObject genObj in pvpItem.PatternInstance.GeneratedObjects)
                        {
                            genObj.IsDefault = true;
                            genObj.Parts.Get<VariablesPart>().IsDefault = true;
                            foreach (KBObjectPart kbp in genObj.Parts)
                            {
                                if (kbp.Default.CanCalculateDefault())
                                {
                                    kbp.IsDefault = true;
                                }
                            }

                            try
                            {
                                genObj.Save();
                            } 
                            catch (Exception e)
                            {
                                ProcessErrorWhenSavingObject(trn, objectsWithConversionErrors, e);
                                return objectsWithConversionErrors;
                            }
                        }
                        break;
                    }
                }
           
            }
            return objectsWithConversionErrors;
        }

        /// <summary>
        /// Used for both save and delete failures, so the log message always says "Error Saving"
        /// even when a delete failed. The object goes into the caller's list before the exception
        /// is logged against that object's model.
        /// </summary>
        private static void ProcessErrorWhenSavingObject(KBObject trn, List<KBObject> objectsWithConversionErrors, Exception e)
        {
            objectsWithConversionErrors.Add(trn);
            ErrorHandler.ExceptionToAllLogs($"Error Saving object {trn.QualifiedName}", e, trn.Model);
        }
       
        /// <summary>
        /// Builds a new Entity Services pattern instance owned by the transaction and named
        /// "ConvGarroTix" followed by the transaction name, for example
        /// ConvGarroTixCustomer. Its settings are written into that instance and also
        /// returned so they can be saved again onto the transaction's own instance.
        /// </summary>
        private static GarroTixInstance ConvertWorkWithInstance(Transaction parent, PatternInstance workWithInstance)
        {
            PatternInstance patternInstance = new PatternInstance(workWithInstance.Model,Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            patternInstance.Name = $"ConvGarroTix{parent.Name}";
            patternInstance.Parent = parent;
            GarroTixInstance pi = new GarroTixInstance(patternInstance);
            // The Entity Services instance gets exactly one transaction element, built from the
            // loaded Work With instance.
            pi.Transactions.Add(getTransactionElementFromWWInstance(WorkWithInstance.Load(workWithInstance)));
            pi.SaveTo(patternInstance);

            return pi;
        }

        /// <summary>
        /// Reads only the first level of the Work With instance. First() throws
        /// InvalidOperationException if there are no levels. A missing selection or view just
        /// leaves out the matching Work With or Entity Manager element.
        /// </summary>
        private static TransactionElement getTransactionElementFromWWInstance(WorkWithInstance wwInstance)
        {
            TransactionElement trnElement = new TransactionElement(wwInstance.Transaction.Transaction);
            SelectionElement selElement = wwInstance.Levels.First().Selection;
            if (selElement != null)
            {
                convertSelectionElementToWorkWith(trnElement, selElement);
            }
            ViewElement viewElement = wwInstance.Levels.First().View;
            if (viewElement != null)
            {
                convertViewToEntityManager(trnElement, viewElement);
            }
            return trnElement;
        }

       
        /// <summary>
        /// Adds a Work With element to the transaction element and fills it from the selection.
        /// IsMain is set to the string "True" only for the main selection; otherwise it keeps
        /// whatever the new element defaults to.
        /// </summary>
        private static WorkWithElement convertSelectionElementToWorkWith(TransactionElement parent, SelectionElement sel)
        {
            WorkWithElement wwElement = parent.AddWorkWith();
            wwElement.Caption = sel.Caption;
            wwElement.Description = sel.Description;
            if (sel.IsMain)
            {
                wwElement.IsMain = bool.TrueString;
            }
            wwElement.Modes = convertModesElement(sel.Modes);
            wwElement.Attributes = convertAttributesElement(sel.Attributes);
            // A grid load event is created only when some variable in the selection carries load
            // code. The Events collection is then replaced by a new one holding just that event.
            string loadCodeForGridVariables = getLoadCodeForGridVariables(sel.Attributes);
            if (loadCodeForGridVariables != null)
            {
                EventElement loadEvent = new EventElement();
                loadEvent.BeginCode = loadCodeForGridVariables;
                loadEvent.Name = "[MainGrid.Load]";
                wwElement.Events = new EventsElement();
                wwElement.Events.EventOrSubs.Add(loadEvent);
            }
            // The converted orders are assigned to wwElement.
            wwElement.Orders = convertOrdersElement(sel.Orders);
            // A null filter gives an empty conditions string here and a null Filter on the next
            // line.
            wwElement.Conditions = convertConditionsElement(sel.Filter?.Conditions);
            wwElement.Filter = convertFilterElement(sel.Filter);
            wwElement.Actions = convertActionsElement(sel.Actions);
            wwElement.Parameters = convertParametersToParameters(sel.Parameters);

            int pageParsed;
            // Must run after Attributes is assigned above. A page value that is not an integer,
            // such as an empty string, leaves the page setting untouched.
            if (int.TryParse(sel.Page, out pageParsed))
            {
                wwElement.Attributes.Page = pageParsed;
            }
            return wwElement;
        }

        /// <summary>
        /// Joins the load code of every variable in the attribute list, each followed by a line
        /// break. For example, variables with code "A" and "B" give "A" newline "B" newline.
        /// Attributes are skipped. Returns null rather than an empty string when no variable has
        /// code, which is what callers check for.
        /// </summary>
        private static string getLoadCodeForGridVariables(Artech.Packages.Patterns.WorkWith.AttributesElement atts)
        {
            StringBuilder sb = new StringBuilder();
            bool loadCode = false;
            foreach  (IWorkWithInstanceElement wwIE in atts.Items)
            {
                if (wwIE is Artech.Packages.Patterns.WorkWith.VariableElement)
                {
                    string variableLoadCode = (wwIE as Artech.Packages.Patterns.WorkWith.VariableElement).VariableLoadCode();
                    if (variableLoadCode != null && variableLoadCode != string.Empty)
                    {
                        sb.AppendLine(variableLoadCode);
                        loadCode = true;
                    }
                }
            }
            if (!loadCode)
            {
                return null;
            }
            else
            {
                return sb.ToString();
            }
        }

        /// <summary>
        /// Adds an Entity Manager element and fills it from the view. Each tab becomes one
        /// component, in tab order.
        /// </summary>
        private static EntityManagerElement convertViewToEntityManager(TransactionElement parentElement, ViewElement view)
        {
            EntityManagerElement emElement = parentElement.AddEntityManager();
            emElement.CaptionValue = view.Caption;
            emElement.Description = view.Description;
            emElement.BackToWorkWith = view.BackToSelection;
            emElement.FixedData = convertFixedData(view.FixedData);
            emElement.Components.Code = "Components";
            foreach (TabElement tabEl in view.Tabs)
            {
                IGarroTixInstanceElement esCompEl = convertTabToComponent(tabEl);
                // General tabs are cast so that the GeneralElement overload of Add is chosen.
                // Every other component goes through the generic overload.
                if (esCompEl is  GeneralElement)
                {
                    emElement.Components.Add((GeneralElement)esCompEl);
                }
                else
                {
                    emElement.Components.Add(esCompEl);
                }
            }
            return emElement;
        }

        /// <summary>
        /// Actions named exactly "Update" or "Delete" become mode flags, with their conditions
        /// copied. Every other action becomes an Entity Services action, plus an event when it has
        /// custom code. Both modes start as false, so a tab without these actions allows neither.
        /// actions and events stay null when nothing produces them.
        /// </summary>
        private static void inferModesAndActionsForTabularTab(TabElement tab, out TabularModesElement esTabModes, out ActionsElement actions, out EventsElement events)
        {
            actions = null;
            events = null;
            esTabModes = new TabularModesElement();
            esTabModes.Delete = false;
            esTabModes.Update = false;
            if (tab.Actions != null)
            {
                foreach (Artech.Packages.Patterns.WorkWith.ActionElement actionEl in tab.Actions)
                {
                    if (actionEl.Name == "Update")
                    {
                        esTabModes.Update = true;
                        esTabModes.UpdateCondition = actionEl.Condition;
                    }
                    else if (actionEl.Name == "Delete")
                    {
                        esTabModes.Delete = true;
                        esTabModes.DeleteCondition = actionEl.Condition;
                    }
                    else
                    {
                        ActionElement esActionEl = convertActionElement(actionEl);
                        // Passes in the current events and gets back the same collection, or a
                        // newly created one when this is the first action with custom code.
                        addActionEventToEventsIfNecessary(actionEl, events, out events);
                        if (actions == null)
                        {
                            actions = new ActionsElement();
                        }
                        actions.Add(esActionEl);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the component by tab type. A Tabular tab with code "General" becomes a General
        /// element, and any other Tabular tab becomes a parallel transaction. "Grid" becomes a sub
        /// Work With element and "UserDefined" becomes a user-defined component. Any other type
        /// returns null.
        /// </summary>
        private static IGarroTixInstanceElement convertTabToComponent(TabElement tab)
        {
            switch (tab.Type)
            {
                case "Tabular":
                    if (tab.Code == "General")
                    {
                        GeneralElement general = new GeneralElement();
                        general.Code = tab.Code;
                        general.Description= tab.Description;
                        general.Condition = tab.Condition;
                        TabularModesElement esTabModes;
                        ActionsElement actions;
                        EventsElement events;
                        // esTabModes always comes back as a new object, so this check and the
                        // Modes assignment below always run.
                        inferModesAndActionsForTabularTab(tab, out esTabModes, out actions, out  events);
                        if (esTabModes != null)
                        {
                            general.Modes = esTabModes;
                        }
                        if (actions != null)
                        {
                            general.Actions = actions;
                        }
                        if (events != null)
                        {
                            general.Events = events;
                        }
                        return general;
                    }
                    else
                    {

                        ParalelTransactionElement ptElement = new ParalelTransactionElement(tab.Code);
                        // A tab with its own transaction points at that transaction. A tab without
                        // one points at the Work With instance's own transaction and shows the
                        // tab's attributes in display mode.
                        if (tab.Transaction != null)
                        {
                            ptElement.RelatedTransaction = tab.Transaction.Transaction;
                            ptElement.Description = tab.Description;
                            ptElement.Condition = tab.Condition;
                            TabularModesElement esTabModes;
                            ActionsElement actionsTab;
                            EventsElement events;
                            inferModesAndActionsForTabularTab(tab, out esTabModes, out actionsTab, out  events);
                            if (esTabModes != null)
                            {
                                ptElement.Modes = esTabModes;
                            }
                            if (actionsTab != null)
                            {
                                ptElement.Actions = actionsTab;
                            }

                            if (events != null)
                            {
                                ptElement.Events = events;
                            }
                        }
                        else
                        {
                            ptElement.RelatedTransaction = tab.Instance.Transaction.Transaction;
                            ptElement.ContentInDisplayMode = "Attributes";
                            ptElement.Attributes = convertAttributesElementToAttributesInFormSection(tab.Attributes);
                            TabularModesElement esTabModes;
                            ActionsElement actions;
                            EventsElement events;
                            // Called here only for its actions and events; the modes it works out
                            // are replaced right below.
                            inferModesAndActionsForTabularTab(tab, out esTabModes, out actions, out  events);
                            // In IGR tabs, only insert action is allowed for ES. Other actions are kept as regular actions.
                            esTabModes = new TabularModesElement();
                            esTabModes.Delete = false;
                            esTabModes.Update = false;
                            if (actions != null)
                            {
                                ptElement.Actions = actions;
                            }
                            // Parameters are converted only when the tab has some; otherwise the
                            // element keeps its default parameters.
                            if (tab.Parameters != null)
                            {
                                ptElement.Parameters = convertParametersToParameters(tab.Parameters);
                            }
                            if (events != null)
                            {
                                ptElement.Events = events;
                            }
                            if (esTabModes != null)
                            {
                                ptElement.Modes = esTabModes;
                            }

                        }
                        return ptElement;
                    }
                case "Grid":
                    // The description is taken from the tab's Name, not its Description. Actions,
                    // attributes, parameters, modes and orders are each converted only when
                    // present on the tab.
                    SubWorkWithElement subWWElement = new SubWorkWithElement(tab.Code);
                    subWWElement.Description = tab.Name;
                    subWWElement.Condition = tab.Condition;
                    subWWElement.RelatedTransaction = tab.Transaction.Transaction;
                    if (tab.Actions != null)
                    {
                        subWWElement.Actions = convertActionsElement(tab.Actions);
                    }
                    if (tab.Attributes != null)
                    {
                        subWWElement.Attributes = convertAttributesElement(tab.Attributes);
                        int pageParsed;
                        // The page is applied only inside the attributes branch, since
                        // subWWElement.Attributes is set only there.
                        if (int.TryParse(tab.Page, out pageParsed))
                        {
                            subWWElement.Attributes.Page = pageParsed;
                        }
                    }
                    if (tab.Parameters != null)
                    {
                        subWWElement.Parameters = convertParametersToParameters(tab.Parameters);
                    }
                    if (tab.Modes != null)
                    {
                        subWWElement.Modes = convertModesElement(tab.Modes);
                    }

                    if (tab.Orders != null)
                    {
                        subWWElement.Orders = convertOrdersElement(tab.Orders);
                    }

                    // As with the main selection, a missing filter gives empty conditions and a
                    // null filter.
                    subWWElement.Conditions = convertConditionsElement(tab.Filter?.Conditions);
                    subWWElement.Filter = convertFilterElement(tab.Filter);
                    // The grid load event is created the same way as in
                    // convertSelectionElementToWorkWith, but only when the tab has attributes.
                    string loadCodeForGridVariables = tab.Attributes != null ? getLoadCodeForGridVariables(tab.Attributes) : null;
                    if (loadCodeForGridVariables != null)
                    {
                        EventElement loadEvent = new EventElement();
                        loadEvent.BeginCode = loadCodeForGridVariables;
                        loadEvent.Name = "[MainGrid.Load]";
                        subWWElement.Events = new EventsElement();
                        subWWElement.Events.EventOrSubs.Add(loadEvent);
                    }

                    return subWWElement;
                case "UserDefined":
                    UserDefinedElement udElement = new UserDefinedElement(tab.Code);
                    // Resolves the web panel by the tab's Wcname in the Work With instance's
                    // model. The tab's parameters become call arguments.
                    udElement.Gxobject = WebPanel.Get(tab.Instance.Model, new QualifiedName(tab.Wcname));
                    udElement.Description = tab.Description;
                    udElement.Condition = tab.Condition;
                    udElement.Arguments = convertParametersElementToArguments(tab.Parameters);
                    return udElement;
            }
            return null;
        }

        /// <summary>
        /// Wraps the view's fixed-data attributes as form-section attributes.
        /// </summary>
        private static GarmeLin.GarroTix.FixedDataElement convertFixedData(Artech.Packages.Patterns.WorkWith.FixedDataElement fixedDataElement)
        {
            return new GarmeLin.GarroTix.FixedDataElement
            {
                Attributes = convertAttributesElementToAttributesInFormSection(fixedDataElement.Attributes)
            };
        }

        /// <summary>
        /// Each mode flag is converted from its string value, and each mode condition is copied
        /// unchanged.
        /// </summary>
        private static GarmeLin.GarroTix.ModesElement convertModesElement(Artech.Packages.Patterns.WorkWith.ModesElement modes)
        {
            return new GarmeLin.GarroTix.ModesElement
            {
                Insert = getConvertedModeValue(modes.Insert),
                Update = getConvertedModeValue(modes.Update),
                Delete = getConvertedModeValue(modes.Delete),
                Display = getConvertedModeValue(modes.Display),
                Export = getConvertedModeValue(modes.Export),
                InsertCondition = modes.InsertCondition,
                UpdateCondition = modes.UpdateCondition,
                DeleteCondition = modes.DeleteCondition,
                DisplayCondition = modes.DisplayCondition,
                ExportCondition = modes.ExportCondition,
            };
        }

        /// <summary>
        /// Only the exact string "false" disables a mode. "true", "default", null and any other
        /// value, for example "False" with a capital letter, enable it, because the switch compares
        /// case-sensitively.
        /// </summary>
        private static bool getConvertedModeValue(string wwValue)
        {
            switch (wwValue)
            {
                case "false":
                    return false;
                case "true":
                case "default":
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns null for a null filter. Otherwise each filter attribute is converted, in order.
        /// </summary>
        private static GarmeLin.GarroTix.FilterElement convertFilterElement(Artech.Packages.Patterns.WorkWith.FilterElement filter)
        {
            if (filter != null)
            {
                GarmeLin.GarroTix.FilterElement esFilter = new GarmeLin.GarroTix.FilterElement();
                foreach (Artech.Packages.Patterns.WorkWith.FilterAttributeElement fatt in filter.Attributes)
                {
                    esFilter.Add(convertFilterAttributeElement(fatt));
                }
                return esFilter;
            }
            return null;
        }

        private static GarmeLin.GarroTix.FilterAttributeElement convertFilterAttributeElement(Artech.Packages.Patterns.WorkWith.FilterAttributeElement fatt)
        {
            GarmeLin.GarroTix.FilterAttributeElement esFilterAttribute = new GarmeLin.GarroTix.FilterAttributeElement(fatt.Name);
            esFilterAttribute.Description = fatt.Description;
            // Uses the filter's domain when one is set. Otherwise it looks up the attribute with
            // the same name as the filter in the instance's model.
            esFilterAttribute.BasedOn =  fatt.Domain !=null?fatt.Domain : Artech.Genexus.Common.Objects.Attribute.Get(fatt.Instance.Model, fatt.Name);
            esFilterAttribute.Default = fatt.Default;
            esFilterAttribute.AllValue = fatt.AllValue;
            // A prompt element is created only when the filter attribute has a prompt.
            if (fatt.Prompt != null)
            {
                esFilterAttribute.Prompt = new PromptInItemElement();
                esFilterAttribute.Prompt.Prompt = fatt.Prompt;
            }
            return esFilterAttribute;
        }

        

        /// <summary>
        /// Anything that is not an attribute is cast to a variable element. Any other element type
        /// would throw InvalidCastException.
        /// </summary>
        private static GarmeLin.GarroTix.AttributesElement convertAttributesElement(Artech.Packages.Patterns.WorkWith.AttributesElement atts)
        {
            GarmeLin.GarroTix.AttributesElement esAtts = new GarmeLin.GarroTix.AttributesElement();
            foreach (IWorkWithInstanceElement wwAtt in atts.Items)
            {
                if (wwAtt is Artech.Packages.Patterns.WorkWith.AttributeElement)
                {
                    esAtts.Add(convertAttributeElement((Artech.Packages.Patterns.WorkWith.AttributeElement)wwAtt));
                }
                else
                {
                    esAtts.Add(convertVariableElement((Artech.Packages.Patterns.WorkWith.VariableElement)wwAtt));
                }
            }
            return esAtts;
        }

        /// <summary>
        /// Same split as convertAttributesElement, but variables become form-section variables.
        /// </summary>
        private static AttributesInFormSectionElement convertAttributesElementToAttributesInFormSection(Artech.Packages.Patterns.WorkWith.AttributesElement attributesElement)
        {
            AttributesInFormSectionElement esAtts = new AttributesInFormSectionElement();
            foreach (IWorkWithInstanceElement wwAtt in attributesElement.Items)
            {
                if (wwAtt is Artech.Packages.Patterns.WorkWith.AttributeElement)
                {
                    esAtts.Add(convertAttributeElement((Artech.Packages.Patterns.WorkWith.AttributeElement)wwAtt));
                }
                else
                {
                    esAtts.Add(convertVariableElementToVariableInFormSectionElement((Artech.Packages.Patterns.WorkWith.VariableElement)wwAtt));
                }
            }
            return esAtts;
        }

        /// <summary>
        /// Copies the variable's settings; the link is converted only when present.
        /// </summary>
        private static VariableInFormSectionElement convertVariableElementToVariableInFormSectionElement(Artech.Packages.Patterns.WorkWith.VariableElement var)
        {
            VariableInFormSectionElement esVariable = new VariableInFormSectionElement(var.Name);
            esVariable.Description = var.Description;
            esVariable.BasedOn = var.Domain;
            esVariable.Visible = var.Visible;
            esVariable.ThemeClass = var.ThemeClass;
            esVariable.Format = var.Format;
            if (var.Link != null)
            {
                esVariable.Link = convertLinkElement(var.Link);
            }
            return esVariable;
        }

        /// <summary>
        /// Copies the same fields as the form-section variant, for grid use.
        /// </summary>
        private static GarmeLin.GarroTix.VariableElement convertVariableElement(Artech.Packages.Patterns.WorkWith.VariableElement var)
        {
            GarmeLin.GarroTix.VariableElement esVariable = new GarmeLin.GarroTix.VariableElement(var.Name);
            esVariable.Description = var.Description;
            esVariable.BasedOn =  var.Domain;
            esVariable.Visible = var.Visible;
            esVariable.ThemeClass = var.ThemeClass;
            esVariable.Format = var.Format;
            if (var.Link != null)
            {
                esVariable.Link = convertLinkElement(var.Link);
            }
            return esVariable;
        }
        /// <summary>
        /// Attribute reference and display settings are copied one to one.
        /// </summary>
        private static GarmeLin.GarroTix.AttributeElement convertAttributeElement(Artech.Packages.Patterns.WorkWith.AttributeElement att)
        {
            return new GarmeLin.GarroTix.AttributeElement(att.Attribute)
            {
                Description = att.Description,
                Autolink = att.Autolink,
                Visible = att.Visible,
                ThemeClass = att.ThemeClass,
                Format = att.Format,
            };
        }

        private static GarmeLin.GarroTix.LinkElement convertLinkElement(Artech.Packages.Patterns.WorkWith.LinkElement link)
        {
            GarmeLin.GarroTix.LinkElement esLink = new GarmeLin.GarroTix.LinkElement();
            // The web panel is resolved only for a non-empty name. Arguments are always built,
            // even when no web panel is set.
            if (link.Webpanel != null && link.Webpanel != string.Empty)
            {
                esLink.Webpanel = WebPanel.Get(link.Instance.Model, new QualifiedName(link.Webpanel));
            }
            esLink.Arguments = convertParametersElementToArguments(link.Parameters);
            return esLink;
        }

        /// <summary>
        /// Each parameter becomes one argument, in order.
        /// </summary>
        private static ArgumentsElement convertParametersElementToArguments(Artech.Packages.Patterns.WorkWith.ParametersElement parametersElement)
        {
            GarmeLin.GarroTix.ArgumentsElement esArguments = new GarmeLin.GarroTix.ArgumentsElement();
            foreach (Artech.Packages.Patterns.WorkWith.ParameterElement parm in parametersElement)
            {
                esArguments.Arguments.Add(convertParameterElementToArgument(parm));
            }
            return esArguments;
        }

        private static ArgumentElement convertParameterElementToArgument(Artech.Packages.Patterns.WorkWith.ParameterElement parm)
        {
            GarmeLin.GarroTix.ArgumentElement esArgument = new GarmeLin.GarroTix.ArgumentElement();
            // Passes the parameter as a variable reference. For example, parameter CustomerId
            // becomes "&CustomerId".
            esArgument.Value = "&" + parm.Name;
            return esArgument;
        }

        /// <summary>
        /// Each parameter keeps its name and takes its domain as BasedOn.
        /// </summary>
        private static GarmeLin.GarroTix.ParametersElement convertParametersToParameters(Artech.Packages.Patterns.WorkWith.ParametersElement parametersElement)
        {
            GarmeLin.GarroTix.ParametersElement esParameters = new GarmeLin.GarroTix.ParametersElement();
            foreach (Artech.Packages.Patterns.WorkWith.ParameterElement parm in parametersElement)
            {
                esParameters.Parameters.Add(convertParameterElementToParameter(parm));
            }
            return esParameters;
        }

        private static GarmeLin.GarroTix.ParameterElement convertParameterElementToParameter(Artech.Packages.Patterns.WorkWith.ParameterElement parm)
        {
            return new GarmeLin.GarroTix.ParameterElement(parm.Name)
            {
                BasedOn = parm.Domain
            };
        }

        private static OrdersElement convertOrdersElement(Artech.Packages.Patterns.WorkWith.OrdersElement orders)
        {
            GarmeLin.GarroTix.OrdersElement esOrders = new GarmeLin.GarroTix.OrdersElement();
            foreach (Artech.Packages.Patterns.WorkWith.OrderElement order in orders)
            {
                convertOrderElement(esOrders.AddOrder(), order);
            }
            // Only unnamed orders get generated names, and the counter advances only for them. For
            // example, orders [unnamed, "ByName", unnamed] become Order0, ByName, Order1.
            int count = 0;
            foreach (OrderElement order in esOrders.Orders)
            {
                if (string.IsNullOrWhiteSpace(order.Name))
                {
                    order.Name = $"Order{count}";
                    count++;
                }
            }
            return esOrders;
        }

        /// <summary>
        /// Fills the order that AddOrder has already added to the collection, copying its
        /// attributes in order.
        /// </summary>
        private static GarmeLin.GarroTix.OrderElement convertOrderElement(GarmeLin.GarroTix.OrderElement esOrder, Artech.Packages.Patterns.WorkWith.OrderElement order)
        {
            foreach (Artech.Packages.Patterns.WorkWith.OrderAttributeElement att in order.Attributes)
            {
                esOrder.Attributes.Add(convertOrderAttributeElement(att));
            }
            return esOrder;
        }

        /// <summary>
        /// Keeps the attribute, its description and its sort direction.
        /// </summary>
        private static GarmeLin.GarroTix.OrderAttributeElement convertOrderAttributeElement(Artech.Packages.Patterns.WorkWith.OrderAttributeElement ordatt)
        {
            return new GarmeLin.GarroTix.OrderAttributeElement(ordatt.Attribute)
            {
                Description = ordatt.Description,
                Ascending = ordatt.Ascending,
            };
        }

        private static ActionsElement convertActionsElement(Artech.Packages.Patterns.WorkWith.ActionsElement actions)
        {
            GarmeLin.GarroTix.ActionsElement esActions = new GarmeLin.GarroTix.ActionsElement();
            foreach (Artech.Packages.Patterns.WorkWith.ActionElement action in actions)
            {
                // The standard mode names are dropped because they are carried by the modes
                // element. The comparison is case-sensitive, so "insert" in lower case would be
                // kept as an action.
                if (action.Name != "Insert" && action.Name != "Update" && action.Name != "Delete" && action.Name != "Display" && action.Name != "Export")
                {
                    esActions.Add(convertActionElement(action));
                }
            }
            return esActions;
        }

        /// <summary>
        /// Only actions with custom code get an event. It is named after the action in quotes, so
        /// an action "Approve" gives "'DoApprove'", and the custom code becomes its body.
        /// </summary>
        private static EventElement getEventElementForTransaction(Artech.Packages.Patterns.WorkWith.ActionElement action)
        {
            if (action.CustomCode != null && action.CustomCode != string.Empty)
            {
                return new EventElement()
                {
                    Name = $"'Do{action.Name}'",
                    BeginCode = action.CustomCode,
                    Type = "Event",
                };
            }
            return null;
        }

        /// <summary>
        /// events equals currentEvents unless the action yields an event. Then the event is added
        /// to currentEvents, or to a new collection when currentEvents is null.
        /// </summary>
        private static void addActionEventToEventsIfNecessary(Artech.Packages.Patterns.WorkWith.ActionElement action, EventsElement currentEvents, out EventsElement events)
        {
            events = currentEvents;
            EventElement actionEvent = getEventElementForTransaction(action);
            if (actionEvent  != null)
            {
                events = currentEvents==null? new EventsElement(): currentEvents;
                events.EventOrSubs.Add(actionEvent);
            }
        }

        private static ActionElement convertActionElement(Artech.Packages.Patterns.WorkWith.ActionElement action)
        {
            // The control name is cleaned by GetValidControlName. The called object and its
            // arguments are copied only when there is no custom code, since the custom code runs
            // in the generated event instead.
            ActionElement esAction = new ActionElement(GetValidControlName(action.Name));
            esAction.Caption = action.Caption;
            if (action.CustomCode == null ||  action.CustomCode ==  string.Empty)
            {
                esAction.Gxobject = action.Gxobject;
                esAction.Arguments = convertParametersElementToArguments(action.Parameters);
            }
            if (action.InGrid)
            {
                esAction.Layout = "InGrid";
            }
            if (action.MultiRowSelection)
            {
                esAction.RowSelection = "Multiple";
            }
            esAction.Image = action.Image;
            esAction.DisabledImage = action.DisabledImage;
            esAction.Tooltip = action.Tooltip;
            esAction.Condition = action.Condition;
            esAction.ButtonClass = action.ButtonClass;
            return esAction;
        }

        /// <summary>
        /// Removes every character that is not an ASCII letter, digit or underscore, then strips
        /// leading digits and underscores. For example, "2nd Step!" becomes "2ndStep" and then
        /// "ndStep". A name such as "123" becomes an empty string.
        /// </summary>
        private static string GetValidControlName(string name)
        {
            return Regex.Replace(name, "[^A-Z0-9a-z_]", "").TrimStart("0123456789_".ToCharArray());
        }

        /// <summary>
        /// Puts each condition on its own line, ending in ";". For example, conditions "A&gt;1" and
        /// "B&lt;2" give "A&gt;1;" and "B&lt;2;" on separate lines. A null conditions element gives
        /// an empty string.
        /// </summary>
        private static string convertConditionsElement(Artech.Packages.Patterns.WorkWith.ConditionsElement conds)
        {
            StringBuilder sb = new StringBuilder();
            if (conds != null)
            {
                foreach (Artech.Packages.Patterns.WorkWith.ConditionElement cond in conds)
                {
                    sb.AppendLine(convertConditionElement(cond) + ";");
                }

            }
            return sb.ToString();
        }

        /// <summary>
        /// The condition text is passed through unchanged.
        /// </summary>
        private static string convertConditionElement(Artech.Packages.Patterns.WorkWith.ConditionElement cond)
        {
            return cond.Value;
        }

        public static void ShowError(string error)
        {

        }



    }
}
