/*
 * Turns a pattern instance's stored element tree into an object graph of transaction elements, and
 * then, in Prepare, enriches that graph before generation. Load is the usual entry: it returns a
 * per-instance cached object, or parses, checks the model and runs Prepare once, then caches the
 * result until the pattern part reports a change. Prepare fills in missing events nodes and
 * generates attribute links and pop-overs. It also builds standard actions (insert, update,
 * delete, display, two-pane, multiple delete, refresh, report, export and inline save/cancel) for
 * every work-with, sub-work-with and tabular element. Those actions are collected per grid in a
 * name-keyed dictionary, configured by settings and edit mode, and then moved to the front of the
 * grid's action list. The class also answers theme, label and grid-settings lookups by walking up
 * element parents, and it resolves "/instance/transaction[n]/..." paths to elements.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using GarmeLin.GarroTix.Helpers.Item;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;
using StandardAction = LanviRa.Utils.StandardAction;
using GarmeLin.GarroTix.Helpers;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using Strings = LanviRa.Utils.Helpers.Strings;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Root of the instance element tree: it owns the transaction elements and is their parent. It
    /// is also the object handed to elements for theme, label, grid settings and security lookups,
    /// which is why it implements those interfaces.
    /// </summary>
    public class GarroTixInstance : IK2BInstance, IGetObjectTheme, IGetItemHelper, IGetLabels, IGetGridSettings, IManagerSecurity,
        IGarroTixInstanceElement, IK2BInstanceElement
    {
        /// <summary>
        /// Property name under which the parsed and prepared object is stored on the pattern
        /// instance; Load reads it and AssociatedInstance_InstanceChanged resets it.
        /// </summary>
        private const string k_CacheProperty = "GarroTixInstance-Object";
        /// <summary>
        /// Returns the cached object when present, so repeated calls for the same pattern instance
        /// share one prepared graph until the instance changes. A null instance throws
        /// ArgumentNullException before any lookup.
        /// </summary>
        public static GarroTixInstance Load(PatternInstance instance)
        {
            if (instance == null)
            { throw new ArgumentNullException("instance"); }
            // The parsed instance is cached on the pattern instance. The InstanceChanged handler
            // clears it, so the next Load parses and prepares again.
            GarroTixInstance cachedObject = instance.GetPropertyValue<GarroTixInstance>(k_CacheProperty);
            if (cachedObject != null)
            {
                return cachedObject;
            }

            // This constructor parses the stored element tree, so the new object already holds all
            // transactions before the model check and Prepare run.
            GarroTixInstance pattern = new GarroTixInstance(instance);

            // The model check runs before Prepare, which reads the model's settings.
            Jalnora.SELDAZO.Common.EventsHandlers.CheckCurrentModel(instance.Model);

            // If the model check or Prepare throws, neither the handler nor the cache entry is
            // set, so the next Load starts over from parsing.
            pattern.Prepare(instance);
            // The handler keeps this object alive for as long as the pattern part exists.
            instance.PatternPart.InstanceChanged += new EventHandler<InstanceChangedEventArgs>(pattern.AssociatedInstance_InstanceChanged);
            // The object is cached only after Prepare has finished, so a cached object always has
            // m_Prepared set.
            instance.SilentSetPropertyValue(k_CacheProperty, pattern);
            return pattern;
        }

        /// <summary>
        /// Each call parses the instance again and returns a new object that is neither cached nor
        /// subscribed to instance changes.
        /// </summary>
        public static GarroTixInstance FastLoad(PatternInstance instance)
        {
            if (instance == null)
            { throw new ArgumentNullException("instance"); }

            // Skips the cache, model check and Prepare: events nodes, auto links, pop-overs and
            // standard actions are not added.
            return new GarroTixInstance(instance);
        }

        /// <summary>
        /// Dropping the cache entry is all that happens here; the next Load builds and prepares a
        /// new object. This handler stays subscribed, so every prepared object stays attached to
        /// the pattern part's InstanceChanged event.
        /// </summary>
        private void AssociatedInstance_InstanceChanged(object sender, InstanceChangedEventArgs args)
        {
            args.Instance.ResetProperty(k_CacheProperty);
        }

        /// <summary>
        /// An exact string comparison: "Previous versions compatible", null or any other text gives
        /// false. IsGeneratingResponsive returns the same result.
        /// </summary>
        public bool ShouldGenerateResponsive()
        {
            return this.WebFormDefaults == GarroTixInstance.WebFormDefaultsValue.ResponsiveWebDesign;
        }

        /// <summary>
        /// Set at the end of a successful Prepare, and checked at its start, so the element tree is
        /// enriched at most once per object.
        /// </summary>
        private bool m_Prepared;
        /// <summary>
        /// Counter behind GetNextNumber and ResetAutoNumber; it is shared by every caller of this
        /// instance and only grows between resets.
        /// </summary>
        int _autoNumber;

        /// <summary>
        /// The steps run in a fixed order: events nodes first, then attribute links, then
        /// pop-overs, and standard actions last. When the object is already prepared, only the
        /// performance measurement runs.
        /// </summary>
        void Prepare(PatternInstance instance)
        {
            // The helper is ended at the bottom of the method, so an exception thrown during
            // preparation skips End.
            LanviRa.Utils.Helpers.PerformanceHelper performanceHelper = new LanviRa.Utils.Helpers.PerformanceHelper(instance, "Prepare");
            // Prepare adds actions and links to the element tree, so running it twice would
            // duplicate them.
            if (!m_Prepared)
            {
                SetEventsNode();
                // One shared collection is passed to both link and pop-over generation, and links
                // are generated first.
                BaseCollection<AttributeMetadataNode> attMetadataNodeCollection = new BaseCollection<AttributeMetadataNode>();

                AutoLinkAttributes(attMetadataNodeCollection);
                AutoPopOverAttributes(attMetadataNodeCollection);
                CheckStandardActionsConsistence(instance);

                m_Prepared = true;
            }
            performanceHelper.End();
        }

        /// <summary>
        /// Makes sure every entity manager, its sub-work-with and parallel transaction components,
        /// its General component and every work-with has a non-null Events element, so later code
        /// can use them without null checks. Unlike the All* enumerators, this walks every
        /// transaction, including those marked AddedByPrepare.
        /// </summary>
        private void SetEventsNode()
        {
            foreach (TransactionElement transactionElement in Transactions)
            {
                foreach (EntityManagerElement entityManagerElement in transactionElement.EntityManagers)
                {
                    if (entityManagerElement.Events == null)
                    {
                        entityManagerElement.Events = new EventsElement();
                    }
                    // The query keeps only the components that are SubWorkWithElement; the loop
                    // variable then types them as such.
                    foreach (SubWorkWithElement subWorkWith in from c in entityManagerElement.Components.GetComponents() where c is SubWorkWithElement select c)
                    {
                        if (subWorkWith.Events == null)
                        {
                            subWorkWith.Events = new EventsElement();
                        }
                    }
                    foreach (ParalelTransactionElement paralelTransaction in from c in entityManagerElement.Components.GetComponents() where c is ParalelTransactionElement select c)
                    {
                        if (paralelTransaction.Events == null)
                        {
                            paralelTransaction.Events = new EventsElement();
                        }
                    }
                    // A missing General component is tolerated here and simply gets no events
                    // node. AllTabularObjects, which Prepare reaches later through
                    // CheckStandardActionsConsistence, throws in that case.
                    if (entityManagerElement.Components.General != null && entityManagerElement.Components.General.Events == null)
                    {
                        entityManagerElement.Components.General.Events = new EventsElement();
                    }
                }
                foreach (WorkWithElement workWith in transactionElement.WorkWiths)
                {
                    if (workWith.Events == null)
                    {
                        workWith.Events = new EventsElement();
                    }
                }
            }
        }

        /// <summary>
        /// For each work-with and sub-work-with, a fresh dictionary collects the standard actions
        /// keyed by name. LocateStandardGridActions then places each collected action at the front
        /// of the grid's action list, in enumeration order, so the one enumerated last ends up
        /// first. Tabular elements are handled separately and put their actions straight into their
        /// own action list.
        /// </summary>
        private void CheckStandardActionsConsistence(PatternInstance instance)
        {
            foreach (WorkWithElement workWith in AllWorkWiths())
            {
                // Passed by ref to AddStandardActions, which only adds entries; the same
                // dictionary object is then used for the inline, placement and report steps of
                // this work-with.
                IDictionary<String, ActionElement> standartActions = new Dictionary<string, ActionElement>();
                // Any one of these seven modes is enough to call AddStandardActions, which then
                // decides for each action name on its own whether to create it or move a user
                // action of that name.
                if (workWith.Modes.GenerateStandardAction("Insert") ||
                       workWith.Modes.GenerateStandardAction("Delete") ||
                       workWith.Modes.GenerateStandardAction("Display") ||
                       workWith.Modes.GenerateStandardAction("Update") ||
                       workWith.Modes.GenerateStandardAction("LanviRa_Reserved_DisplayDA") ||
                       workWith.Modes.GenerateStandardAction("LanviRa_TwoPaneUpdate") ||
                       workWith.Modes.GenerateStandardAction("LanviRa_TwoPaneDelete"))
                {
                    //para no generar los StandardActions de un WW que no tenga EM pero el entity general este configurado como STANDARD
                    if (workWith.EntityManagerElement != null && workWith.EntityManagerElement.Components.General == null && workWith.EditMode == "Standard")
                        continue;
                    // AddStandardActions may add nothing and only emit a warning, for example when
                    // no entity manager exists and the edit mode is "Standard".
                    AddStandardActions(workWith, workWith.RelatedTransactionElement, ref standartActions);
                }
                if (workWith.Modes.GenerateStandardAction("Refresh"))
                {
                    // Dictionary.Add throws on a duplicate key. If a report generator produced an
                    // action named "Refresh" or "Report", the later Add here or below would fail.
                    standartActions.Add("Refresh", CreateRefreshAction());
                }

                // One action per export generator that should be generated, named from the
                // generator id. These are added in generator order, after Refresh and before
                // Report.
                foreach (ActionElement action in CreateReportActions(workWith))
                {
                    standartActions.Add(action.Name, action);
                }

                if (workWith.Modes.GenerateStandardAction("Report"))
                {
                    standartActions.Add("Report", CreateReportAction(workWith));
                }
                // Inline save and cancel are added to the same dictionary before placement, so
                // they are moved to the front together with the other standard actions.
                AddInlineEditModeStandardActions(workWith, standartActions);
                LocateStandardGridActions(workWith, standartActions);

            }
            // Sub-work-withs follow the same steps as work-withs, except that they have no early
            // skip for "Standard" edit mode without a General component. They are also checked for
            // row selection settings after their actions are placed.
            foreach (SubWorkWithElement subWorkWith in AllSubWorkWiths())
            {
                IDictionary<String, ActionElement> standartActions = new Dictionary<string, ActionElement>();
                if (subWorkWith.Modes.GenerateStandardAction("Delete") ||
                    subWorkWith.Modes.GenerateStandardAction("Display") ||
                    subWorkWith.Modes.GenerateStandardAction("Insert") ||
                    subWorkWith.Modes.GenerateStandardAction("Update") ||
                    subWorkWith.Modes.GenerateStandardAction("LanviRa_Reserved_DisplayDA") ||
                    subWorkWith.Modes.GenerateStandardAction("LanviRa_TwoPaneUpdate") ||
                    subWorkWith.Modes.GenerateStandardAction("LanviRa_TwoPaneDelete"))
                {
                    // The sub-work-with's own related transaction element decides whether an
                    // entity manager exists to call.
                    AddStandardActions(subWorkWith, subWorkWith.RelatedTransactionElement, ref standartActions);
                }
                if (subWorkWith.Modes.GenerateStandardAction("Refresh"))
                {
                    standartActions.Add("Refresh", CreateRefreshAction());
                }
                foreach (ActionElement action in CreateReportActions(subWorkWith))
                {
                    standartActions.Add(action.Name, action);
                }

                if (subWorkWith.Modes.GenerateStandardAction("Report"))
                {
                    standartActions.Add("Report", CreateReportAction(subWorkWith));
                }
                AddInlineEditModeStandardActions(subWorkWith, standartActions);
                LocateStandardGridActions(subWorkWith, standartActions);

                //Validamos que el SubWW no tenga la propiedad de row selection persistance en "true", y row selection key "<none>"
                if (BaseGridObject.HasRowSelectionPersistanceButNoSelectedKey(subWorkWith))
                {
                    // Throwing here aborts Prepare; because Load caches only after Prepare
                    // returns, the partly enriched object is not kept.
                    throw new PatternApplicationException(string.Format(Messages.EntityServicesErrorSubWWRequiresSelectionKey, subWorkWith.Name));
                }
            }

            foreach (var tabularElement in AllTabularObjects())
            {
                // The General element is the entity's own content and skips the web component
                // check entirely. Only parallel transactions must have a transaction generated as
                // a web component.
                bool isGeneralElement = tabularElement is GeneralElement;
                if (!isGeneralElement)
                {
                    // Tabular elements other than General need a transaction generated as web
                    // component. Otherwise they get a warning and no standard actions, unless
                    // content is shown only as a transaction in display mode.
                    bool webComp = tabularElement.RelatedTransaction?.GetPropertyValue<string>("WEB_COMP") == "Yes";
                    if (!webComp)
                    {
                        if (tabularElement.ContentInDisplayMode == "Transaction" &&
                            tabularElement.ContentInEditModes == "Transaction")
                        {
                            // The position points at the pattern part, so the warning is linked to
                            // the instance rather than to a specific element.
                            CommonServices.Output.Add(new OutputError(
                                   string.Format(Messages.ComponentWillNotBeCalledBecauseTrnNotWC,
                                       tabularElement.Description, tabularElement.RelatedTransactionName,
                                       tabularElement.RelatedTransactionName),
                                   MessageLevel.Warning,
                                   Compatibility.GetKBObjectPosition(instance.PatternPart)));
                            continue;
                        }

                        // Display shows the transaction but edit modes do not, so there is nothing
                        // to warn about and no actions to add.
                        if (tabularElement.ContentInDisplayMode == "Transaction")
                            continue;

                        // This warning is reached when display content is not "Transaction" and
                        // the transaction is not a web component. No standard tabular actions are
                        // generated for the element.
                        CommonServices.Output.Add(new OutputError(
                               string.Format(Messages.StandardActionsWillNotBeGeneratedBecauseTrnNotWC,
                                   tabularElement.Name, tabularElement.RelatedTransactionName,
                                   tabularElement.RelatedTransactionName),
                               MessageLevel.Warning,
                               Compatibility.GetKBObjectPosition(instance.PatternPart)));
                        continue;
                    }

                }

                // Standard tabular actions apply only when edit content is a transaction or a web
                // component; attribute-based content is skipped.
                if (tabularElement.ContentInEditModes != "Transaction" && tabularElement.ContentInEditModes != "WebComponent")
                    continue;

                // AddTabularStandardAction also requires the related transaction to have the
                // entity services pattern applied; otherwise nothing happens, not even a warning.
                if (tabularElement.Modes.GenerateStandardAction("Update") || tabularElement.Modes.GenerateStandardAction("Delete"))
                {
                    AddTabularStandardAction(tabularElement, tabularElement.RelatedTransactionElement);
                }
            }
        }

        /// <summary>
        /// Only grids with "Inline" edit mode and Insert or Update enabled get the two actions.
        /// Both are in-grid actions with Condition "false", and their behaviour comes from event
        /// code produced by InlineEditModeHelper.
        /// </summary>
        private void AddInlineEditModeStandardActions(IGridElement ww, IDictionary<String, ActionElement> standardActions)
        {
            bool insertMode = ww.Modes.GenerateStandardAction("Insert");
            bool updateMode = ww.Modes.GenerateStandardAction("Update");
            if (ww.EditMode == "Inline" && (insertMode || updateMode))
            {
                // These two names must match the literals passed to InlineEditModeHelper for
                // Insert and Update in SetInlineEditModePropertiesToAction, which refer to these
                // actions by name.
                ActionElement saveAction = new ActionElement("LanviRa_InlineSave");
                saveAction.Layout = "InGrid";
                saveAction.Condition = "false";

                // updateMode and insertMode tell the save code which operations it must handle;
                // GetParameters adds the sub-work-with's key parameters when there are any.
                saveAction.EventBeginCode = InlineEditModeHelper.GetSaveActionCode(ww.RelatedTransaction, "Grid", ww.Attributes.Attributes, GetParameters(ww), "Message", updateMode, insertMode, ww.Instance.Settings.Transaction.GenerateAfterTrnMessages);

                saveAction.StandardActivityType = StandardActivityType.EntityInlineAction;
                saveAction.ButtonClass = "K2BT_InlineEditAction";
                saveAction.MoveToOverflowMenu = "Never";

                // Dictionary.Add throws on a duplicate key; the dictionary holds only standard
                // action names at this point, so the two inline names are new.
                standardActions.Add("LanviRa_InlineSave", saveAction);

                ActionElement cancelAction = new ActionElement("LanviRa_InlineCancel");
                cancelAction.Layout = "InGrid";
                cancelAction.Condition = "false";

                cancelAction.EventBeginCode = InlineEditModeHelper.GetCancelActionCode("Grid");

                cancelAction.StandardActivityType = StandardActivityType.EntityInlineAction;

                cancelAction.ButtonClass = "K2BT_InlineEditAction";
                cancelAction.MoveToOverflowMenu = "Never";

                standardActions.Add("LanviRa_InlineCancel", cancelAction);
            }
        }

        /// <summary>
        /// The result is a deferred query: the filter runs each time the sequence is enumerated.
        /// First() requires the instance to have at least one transaction element.
        /// </summary>
        private static IEnumerable<Artech.Genexus.Common.Objects.Attribute> GetParameters(IGridElement ww)
        {
            if (ww is SubWorkWithElement)
            {
                // For a SubWorkWith, the parameters are the related transaction's attributes that
                // are subtypes of a primary key attribute of the instance's first transaction. Any
                // other grid gets an empty list.
                return ww.RelatedTransaction.GetAttributes().Cast<Artech.Genexus.Common.Objects.Attribute>().Where(
                    att => ww.Instance.Transactions.First().Transaction.Structure.Root.PrimaryKey.Any(
                        pk => att.IsSubtypeOf(pk.Attribute)));
            }

            return Enumerable.Empty<Artech.Genexus.Common.Objects.Attribute>();
        }

        /// <summary>
        /// An empty dictionary leaves the grid's action list untouched. When it is non-empty, each
        /// action is moved to the front in turn, so the last action enumerated becomes the first
        /// one in the list.
        /// </summary>
        private void LocateStandardGridActions(IGridElement igridElement, IDictionary<String, ActionElement> standardActions)
        {
            if (standardActions.Count > 0)
            {
                igridElement.Actions = igridElement.Actions ?? new ActionsElement();
                foreach (ActionElement action in standardActions.Values)
                {
                    AddBeginAction(igridElement, action);
                }
            }
        }

        /// <summary>
        /// A tabular element gets its update and delete actions only when its related transaction
        /// has the entity services pattern applied.
        /// </summary>
        private void AddTabularStandardAction(ITabularElement tabularElement, Helpers.IReferencedTransaction relatedTransaction)
        {
            if (HasEntityServicesPatterns(relatedTransaction.Transaction))
            {
                AddStandardActions(tabularElement);
            }
        }

        /// <summary>
        /// Delete is placed first and Update after it, and each goes to the front of the list, so
        /// the final order starts with Update, then Delete, then the remaining actions. For
        /// example, [Export, Delete] with both generated becomes [Update, Delete, Export, Delete]:
        /// the generated Delete is a new object, so the user's Delete is not filtered out by
        /// AddBeginAction.
        /// </summary>
        public void AddStandardActions(ITabularElement tabularElement, bool genAsImage = false)
        {
            ActionElement deleteAction = null;
            if (tabularElement.Modes.GenerateStandardAction("Delete"))
            {
                deleteAction = CreateTabularStandardAction("Delete", tabularElement, genAsImage);
            }
            else
            {
                // When the action is not generated, an existing user-defined "Delete" is still
                // moved to the front by AddBeginAction.
                deleteAction = tabularElement?.Actions?.Actions.Find(a => a.Name == "Delete");
            }

            if (deleteAction != null)
            {
                AddBeginAction(tabularElement, deleteAction);
            }

            ActionElement updateAction = null;
            if (tabularElement.Modes.GenerateStandardAction("Update"))
            {
                updateAction = CreateTabularStandardAction("Update", tabularElement, genAsImage);
            }
            else
            {
                // The null-conditional operators return null when the element has no action list,
                // and then nothing is moved.
                updateAction = tabularElement?.Actions?.Actions.Find(a => a.Name == "Update");
            }

            if (updateAction != null)
            {
                AddBeginAction(tabularElement, updateAction);
            }
        }

        /// <summary>
        /// Builds a tabular Update or Delete action from its tabular settings entry. Missing
        /// element Actions are created first, so AddBeginAction always has a list to add to.
        /// </summary>
        private ActionElement CreateTabularStandardAction(string actionName, ITabularElement tabularElement, bool genAsImage = false)
        {
            if (tabularElement.Actions == null)
            {
                tabularElement.Actions = new ActionsElement();
            }

            // The settings entry supplies caption, images, layout, event key and visibility per
            // screen size; each visual property is merged with the new action's own value.
            SettingsActionElement settings = Settings.StandardActions.FindTabularAction(actionName);
            ActionElement action = new ActionElement(actionName);
            action.EventNameSet = true;
            // The event is named by prefix, for example "DoUpdate"; unlike grid standard actions,
            // the name is not quoted.
            action.EventName = "Do" + actionName;
            action.EventAlreadyDefined = true;
            action.Caption = Helper.MergeProperty(action.Caption, settings.Caption);
            action.Tooltip = Helper.MergeProperty(action.Tooltip, settings.Tooltip);
            action.AlternateText = Helper.MergeProperty(action.AlternateText, settings.AlternateText);
            action.ButtonClass = Helper.MergeProperty(action.ButtonClass, settings.ButtonClass);
            action.Image = Helper.MergeProperty(action.Image, settings.Image);
            action.GenAsImage = genAsImage;
            action.DisabledImage = Helper.MergeProperty(action.DisabledImage, settings.DisabledImage);
            // Tabular update and delete appear only in display mode. Any mode condition is ANDed
            // on, e.g. "&Mode = K2BTrnMode.Display and (&CanEdit)".
            action.Condition = "&Mode = K2BTrnMode.Display";
            action.EventKey = settings.ActualEventKey;

            // Condition is called again on the next line, so it should return the same text both
            // times.
            if (tabularElement.Modes.Condition(actionName) != string.Empty)
            {
                action.Condition += " and (" + tabularElement.Modes.Condition(actionName) + ")";
            }

            action.Layout = settings.Layout;
            // Security details are filled in only when the element asks for security on standard
            // actions. Otherwise the action keeps its default activity type, transaction, entity
            // and activity name.
            action.HasSecurity = tabularElement.GenerateStandardActionsSecurity;
            if (action.HasSecurity)
            {
                // The activity type comes from the action name through
                // StandardAction.SecurityActivityType, converted to the enum, so it follows
                // "Update" or "Delete".
                action.StandardActivityType = (StandardActivityType)StandardActivityTypePropertyBase.ConvertFrom(StandardAction.SecurityActivityType(action.Name));
                action.TransactionName = tabularElement.RelatedTransactionName;
                action.EntityName = tabularElement.EntitySecurityName;
                if (actionName == "Update")
                {
                    action.ActivityName = tabularElement.UserActivityUpdate;
                }
                else if (actionName == "Delete")
                {
                    action.ActivityName = tabularElement.UserActivityDelete;
                }
            }
            action.ShowInExtraSmall = settings.ShowInExtraSmall;
            action.ShowInSmall = settings.ShowInSmall;
            action.ShowInMedium = settings.ShowInMedium;
            action.ShowInLarge = settings.ShowInLarge;
            action.MoveToOverflowMenu = "Never";

            return action;
        }

        /// <summary>
        /// Puts the action at position zero of the component's list. For example, [A, B, X] with X
        /// added becomes [X, A, B], and [A, B] with X added becomes [X, A, B]. Filtering compares
        /// references, so a different ActionElement with the same name stays in the list.
        /// </summary>
        private void AddBeginAction(IK2BESComponent esComponent, ActionElement action)
        {
            if (esComponent.Actions != null)
            {
                // The current items are copied before Actions is replaced, so the new action can
                // be placed first. The action is filtered out of the copy so that an existing
                // instance of it is moved rather than duplicated.
                BaseCollection<IGarroTixInstanceElement> savedStack = new BaseCollection<IGarroTixInstanceElement>(esComponent.Actions.Items);
                // The old container is replaced by a new ActionsElement, so only its items
                // survive, not any other state held on the old container object.
                esComponent.Actions = new ActionsElement();
                esComponent.Actions.Add(action);
                foreach (IGarroTixInstanceElement actionSaved in savedStack.Where(a => a != action))
                {
                    esComponent.Actions.Add(actionSaved);
                }
            }
            else
            {
                esComponent.Actions = new ActionsElement();
                esComponent.Actions.Add(action);
            }
        }

        /// <summary>
        /// Refresh uses the event name "Refresh" without the "Do" prefix and an empty condition. It
        /// has no linked object and no security settings; its look and layout come from the Refresh
        /// settings entry.
        /// </summary>
        private ActionElement CreateRefreshAction()
        {
            SettingsActionElement refreshSettings = Settings.StandardActions.Refresh;
            ActionElement refreshAction = new ActionElement("Refresh")
            {
                Layout = refreshSettings.Layout,
                EventNameSet = true,
                EventName = "Refresh",
                EventAlreadyDefined = true,
                Condition = string.Empty,
                Gxobject = null
            };
            refreshAction.Caption = Helper.MergeProperty(refreshAction.Caption, refreshSettings.Caption);
            refreshAction.Tooltip = Helper.MergeProperty(refreshAction.Tooltip, refreshSettings.Tooltip);
            refreshAction.AlternateText = Helper.MergeProperty(refreshAction.AlternateText, refreshSettings.AlternateText);
            refreshAction.Image = Helper.MergeProperty(refreshAction.Image, refreshSettings.Image);
            refreshAction.DisabledImage = Helper.MergeProperty(refreshAction.DisabledImage, refreshSettings.DisabledImage);
            refreshAction.ButtonClass = Helper.MergeProperty(refreshAction.ButtonClass, refreshSettings.ButtonClass);
            refreshAction.ImageClass = Helper.MergeProperty(refreshAction.ImageClass, refreshSettings.ImageClass);
            refreshAction.MoveToOverflowMenu = "Never";
            refreshAction.ShowInExtraSmall = refreshSettings.ShowInExtraSmall;
            refreshAction.ShowInSmall = refreshSettings.ShowInSmall;
            refreshAction.ShowInMedium = refreshSettings.ShowInMedium;
            refreshAction.ShowInLarge = refreshSettings.ShowInLarge;
            return refreshAction;
        }

        /// <summary>
        /// A lazy iterator: generators are inspected only while the caller enumerates, which
        /// happens in the foreach that fills the dictionary. Generators whose ShouldBeGenerated is
        /// false produce no action.
        /// </summary>
        private IEnumerable<ActionElement> CreateReportActions(IGridElement igridElement)
        {
            foreach (ExportGenerators.ReportGeneratorDefinition exportGenerator in igridElement.ExportGenerators)
            {
                if (exportGenerator.ObjectGenerator.ShouldBeGenerated)
                {
                    yield return CreateReportAction(exportGenerator, igridElement);
                }
            }
        }

        /// <summary>
        /// The action name comes from the generator id, and the event is that name with a "Do"
        /// prefix. The called object is the report helper's generated object in the module of the
        /// instance's parent object, and the visual properties come from the generator's action
        /// data.
        /// </summary>
        private ActionElement CreateReportAction(ExportGenerators.ReportGeneratorDefinition exportGenerator, IGridElement igridElement)
        {
            string reportActionName = CollectionProcessingObject.ReportTypeToString(exportGenerator.ObjectGenerator.Id);
            ActionElement reportAction = new ActionElement(reportActionName);
            reportAction.ObjectName = exportGenerator.ObjectGenerator.BaseReportHelper.GeneratedObjectName;
            reportAction.EventNameSet = true;
            reportAction.EventName = "Do" + reportActionName;
            reportAction.EventAlreadyDefined = true;
            reportAction.Condition = exportGenerator.Condition;
            reportAction.ModuleName = igridElement.Instance.ParentObject.QualifiedName.ModuleName;
            PopulateActionFromSettings(reportAction, exportGenerator.ActionData);
            reportAction.HasSecurity = igridElement.GenerateStandardActionsSecurity;
            if (reportAction.HasSecurity)
            {
                reportAction.StandardActivityType = StandardActivityType.Export;
                reportAction.TransactionName = igridElement.RelatedTransactionName;
                reportAction.EntityName = igridElement.EntitySecurityName;
                // A template-wide export activity type overrides the grid's list activity; an
                // empty string means the grid's list activity is used.
                if (Settings.Template.ExportUserActivityType != string.Empty)
                {
                    reportAction.ActivityName = Settings.Template.ExportUserActivityType;
                }
                else
                {
                    reportAction.ActivityName = igridElement.UserActivityList;
                }
            }
            reportAction.MoveToOverflowMenu = "Never";
            return reportAction;
        }

        /// <summary>
        /// Layout is overwritten from the settings, while the text and image properties are merged
        /// with the action's current values. The four screen-size visibility flags are copied as
        /// they are.
        /// </summary>
        private static void PopulateActionFromSettings(ActionElement action, IActionBase settingsAction)
        {
            action.Layout = settingsAction.Layout;
            action.Caption = Helper.MergeProperty(action.Caption, settingsAction.Caption);
            action.Tooltip = Helper.MergeProperty(action.Tooltip, settingsAction.Tooltip);
            action.AlternateText = Helper.MergeProperty(action.AlternateText, settingsAction.AlternateText);
            action.Image = Helper.MergeProperty(action.Image, settingsAction.Image);
            action.DisabledImage = Helper.MergeProperty(action.DisabledImage, settingsAction.DisabledImage);
            action.ButtonClass = Helper.MergeProperty(action.ButtonClass, settingsAction.ButtonClass);
            action.ImageClass = Helper.MergeProperty(action.ImageClass, settingsAction.ImageClass);
            action.ShowInExtraSmall = settingsAction.ShowInExtraSmall;
            action.ShowInSmall = settingsAction.ShowInSmall;
            action.ShowInMedium = settingsAction.ShowInMedium;
            action.ShowInLarge = settingsAction.ShowInLarge;
        }

        /// <summary>
        /// Same shape as the export actions, but it uses the Report settings entry, the grid's own
        /// generated report object and the mode condition for "Report". The report user activity
        /// type overrides the list activity when it is not empty.
        /// </summary>
        private ActionElement CreateReportAction(IGridElement igridElement)
        {
            SettingsActionElement reportActionSettings = Settings.StandardActions.Report;
            ActionElement reportAction = new ActionElement("Report");
            reportAction.Layout = reportActionSettings.Layout;
            reportAction.EventNameSet = true;
            reportAction.EventName = "Do" + "Report";
            reportAction.ObjectName = igridElement.GeneratedReportObjectName;
            reportAction.ModuleName = igridElement.Instance.ParentObject.QualifiedName.ModuleName;
            reportAction.EventAlreadyDefined = true;
            reportAction.Condition = igridElement.Modes.Condition("Report");
            reportAction.Caption = Helper.MergeProperty(reportAction.Caption, reportActionSettings.Caption);
            reportAction.Tooltip = Helper.MergeProperty(reportAction.Tooltip, reportActionSettings.Tooltip);
            reportAction.AlternateText = Helper.MergeProperty(reportAction.AlternateText, reportActionSettings.AlternateText);
            reportAction.Image = Helper.MergeProperty(reportAction.Image, reportActionSettings.Image);
            reportAction.DisabledImage = Helper.MergeProperty(reportAction.DisabledImage, reportActionSettings.DisabledImage);
            reportAction.ButtonClass = Helper.MergeProperty(reportAction.ButtonClass, reportActionSettings.ButtonClass);
            reportAction.ImageClass = Helper.MergeProperty(reportAction.ImageClass, reportActionSettings.ImageClass);
            reportAction.MoveToOverflowMenu = "Never";
            reportAction.HasSecurity = igridElement.GenerateStandardActionsSecurity;
            if (reportAction.HasSecurity)
            {
                reportAction.StandardActivityType = StandardActivityType.Export;
                reportAction.TransactionName = igridElement.RelatedTransactionName;
                reportAction.EntityName = igridElement.EntitySecurityName;
                if (Settings.Template.ReportUserActivityType != string.Empty)
                {
                    reportAction.ActivityName = Settings.Template.ReportUserActivityType;
                }
                else
                {
                    reportAction.ActivityName = igridElement.UserActivityList;
                }
            }
            reportAction.ShowInExtraSmall = reportActionSettings.ShowInExtraSmall;
            reportAction.ShowInSmall = reportActionSettings.ShowInSmall;
            reportAction.ShowInMedium = reportActionSettings.ShowInMedium;
            reportAction.ShowInLarge = reportActionSettings.ShowInLarge;

            return reportAction;
        }

        /// <summary>
        /// True when a pattern instance of the entity services pattern exists for the transaction.
        /// </summary>
        internal static bool HasEntityServicesPatterns(Transaction trn)
        {
            if (PatternInstance.Get(trn, K2BPattern.EntityServices.Guid) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides how standard actions are produced for a grid. With an entity manager to call,
        /// they are built with its name and parameters. Without one, a non-Standard edit mode on a
        /// work-with, or on a grid whose transaction has the pattern, builds them with an empty
        /// entity manager name. Every other case produces a warning.
        /// </summary>
        private void AddStandardActions(IGridElement igridElement, Helpers.IReferencedTransaction referencedTransaction,
             ref IDictionary<string, ActionElement> dicStandardActions)
        {

            if (igridElement.Actions == null)
            {
                igridElement.Actions = new ActionsElement();
            }
            // Actions is created before this early return, so every grid passed in leaves with a
            // non-null action list.
            if (referencedTransaction == null)
            {
                return;
            }
            if (referencedTransaction.HasEntityManagerToCall)
            {
                // The entity manager's parameter collection is passed on for building the action
                // arguments when an action calls the entity manager.
                AddStandardActions(igridElement, referencedTransaction.EntityManagerName, referencedTransaction.ParametersCollection, referencedTransaction.Transaction, ref dicStandardActions);
            }
            else
            {
                // With no entity manager to call, non-Standard edit modes can still call the
                // transaction directly; an empty entity manager name is passed. Standard mode has
                // nothing to call, so it falls through to warnings.
                if ((igridElement.EditMode != "Standard") && ((igridElement is WorkWithElement) || HasEntityServicesPatterns(igridElement.RelatedTransaction)))
                {
                    // For example, a work-with in "PopUp" edit mode without an entity manager
                    // still gets Update, Delete and Insert, because those call the transaction in
                    // a pop-up and need no entity manager.
                    AddStandardActions(igridElement, string.Empty, referencedTransaction.ParametersCollection, referencedTransaction.Transaction, ref dicStandardActions);
                    return;
                }

                // A sub-work-with whose transaction lacks the pattern gets this more specific
                // warning and returns before the general one below.
                if (!HasEntityServicesPatterns(igridElement.RelatedTransaction) && igridElement is SubWorkWithElement)
                {
                    CommonServices.Output.Add(
                        new OutputError(string.Format(Messages.StandardActionsNotGeneratedK2BESNotApplied, igridElement.Description,
                        igridElement.RelatedTransactionName), MessageLevel.Warning));
                    return;
                }

                // Always true at this point, since this is the else of the same check. The warning
                // is raised for any grid that reached here without returning.
                if (!referencedTransaction.HasEntityManagerToCall)
                {
                    CommonServices.Output.Add(
                        new OutputError(
                            string.Format(Messages.StandardActionsNotGeneratedEMNotFound, igridElement.Description,
                                          igridElement.RelatedTransactionName,
                                          igridElement is WorkWithElement ? "WorkWith" : "SubWorkWith"),
                            MessageLevel.Warning));
                }

            }

        }

        /// <summary>
        /// Handles the standard names in a fixed order: Delete, MultipleDelete, Update, Display,
        /// DisplayDA, Insert, TwoPaneDelete, TwoPaneUpdate. Each name is created when its mode
        /// generates it; otherwise a user action with that name is moved into the dictionary. Each
        /// name is added at most once per call, so Add sees no duplicates as long as the dictionary
        /// starts empty.
        /// </summary>
        private void AddStandardActions(IGridElement igridElement, string entityManagerObjectName,
                                         IBaseCollection<String> entityManagerParameters,
                                         Transaction relatedTransaction, 
                                         ref IDictionary<string, ActionElement> dicStandardActions)
        {
            if (igridElement.Modes.GenerateStandardAction("Delete"))
            {
                // CreateStandardAction applies settings first and then the edit-mode-specific
                // target, object and arguments.
                dicStandardActions.Add("Delete",
                    CreateStandardAction("Delete", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "Delete");
            }

            if (igridElement.Modes.GenerateStandardAction("MultipleDelete"))
            {
                dicStandardActions.Add("MultipleDelete",
                    CreateStandardAction("MultipleDelete", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "MultipleDelete");
            }

            if (igridElement.Modes.GenerateStandardAction("Update"))
            {
                dicStandardActions.Add("Update",
                    CreateStandardAction("Update", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "Update");
            }
            // A Display action needs a target. That is either an entity manager name, a pop-up
            // that also shows display mode, or a master-detail layout that shows display in its
            // component. Without one of these, Display and DisplayDA are not created or moved at
            // all.
            bool mustBcCreateDisplayAction = !String.IsNullOrEmpty(entityManagerObjectName) || ((igridElement.EditMode == "PopUp" && igridElement.Modes.UsePopUpInDisplayMode) || (igridElement.EditMode == "Master Detail" && igridElement.Modes.ShowDisplayModeInComponent));
            if (mustBcCreateDisplayAction)
            {
                if (igridElement.Modes.GenerateStandardAction("Display"))
                {
                    dicStandardActions.Add("Display",
                       CreateStandardAction("Display", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
                }
                else
                {
                    MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "Display");
                }

                if (igridElement.Modes.GenerateStandardAction("LanviRa_Reserved_DisplayDA"))
                {
                    dicStandardActions.Add("LanviRa_Reserved_DisplayDA",
                       CreateStandardAction("LanviRa_Reserved_DisplayDA", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
                }
                else
                {
                    MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "LanviRa_Reserved_DisplayDA");
                }
            }

            if (igridElement.Modes.GenerateStandardAction("Insert"))
            {
                dicStandardActions.Add("Insert",
                    CreateStandardAction("Insert", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "Insert");
            }

            if (igridElement.Modes.GenerateStandardAction("LanviRa_TwoPaneDelete"))
            {
                dicStandardActions.Add("LanviRa_TwoPaneDelete",
                    CreateStandardAction("LanviRa_TwoPaneDelete", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "LanviRa_TwoPaneDelete");
            }

            if (igridElement.Modes.GenerateStandardAction("LanviRa_TwoPaneUpdate"))
            {
                dicStandardActions.Add("LanviRa_TwoPaneUpdate",
                    CreateStandardAction("LanviRa_TwoPaneUpdate", igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction));
            }
            else
            {
                MoveActionToStandardActionDictionary(igridElement, dicStandardActions, "LanviRa_TwoPaneUpdate");
            }
        }

        /// <summary>
        /// Requires igridElement.Actions to be non-null, which AddStandardActions ensures before
        /// this is reached. A grid without an action of that name is left unchanged.
        /// </summary>
        private static void MoveActionToStandardActionDictionary(IGridElement igridElement, IDictionary<string, ActionElement> dicStandardActions, string actionName)
        {
            // An existing user action with a standard name is moved out of the grid's action list
            // into the dictionary. It is then placed again at the front by
            // LocateStandardGridActions, so it is not lost when the standard action itself is not
            // generated.
            ActionElement standardAction = igridElement.Actions.FindAction(actionName);
            if (standardAction != null)
            {
                // The user's own action object is what gets placed back later, so its settings are
                // kept as they were defined.
                dicStandardActions.Add(actionName, standardAction);
                // The list is rebuilt into a new container rather than edited in place while it is
                // being enumerated.
                ActionsElement copyActions = igridElement.Actions;
                igridElement.Actions = new ActionsElement();
                foreach (IGarroTixInstanceElement partActionElement in copyActions.Items)
                {
                    // Every item is kept except ActionElements with this exact name; other element
                    // kinds in the list are never dropped.
                    if (!(partActionElement is ActionElement) || (partActionElement as ActionElement).Name!= actionName)
                    {
                        igridElement.Actions.Items.Add(partActionElement);
                    }
                }
            }
        }

        private string GetPKValuesFromSelectedRow(IGridElement iGridElement)
        {
            // Produces the Load arguments in key order, e.g. "&SelectedRow.Id,&SelectedRow.Line".
            return string.Join(",",
                iGridElement.RelatedTransaction.Structure.Root.PrimaryKey.Select(p => "&SelectedRow." + p.Name).ToArray());
        }

        /// <summary>
        /// Produces the text of generated event code that deletes every selected row. It loads each
        /// row by key into the multiple-delete variable, deletes it, counts successes and errors,
        /// and for each failure builds and shows a message from the error text and the row's
        /// messages. Commit or rollback follows the setting, and the grid is refreshed last.
        /// </summary>
        public string GenerateMultipleDeleteConfirmedSubroutineCode(IGridElement iGridElement)
        {
            SettingsDeleteActionElement deleteSettings = iGridElement.Instance.Settings.StandardActions.Delete;
            System.Text.StringBuilder eventBeginCodeBuilder = new System.Text.StringBuilder();
            // Both counters are reset before the loop so the rollback or commit decision reflects
            // only this run.
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetDeletedCountVariable() + " = 0");
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetErrorCountVariable() + " = 0");
            eventBeginCodeBuilder.AppendLine("For &SelectedRow in &SelectedRows");
            // The key values passed to Load come from GetPKValuesFromSelectedRow, so the arguments
            // follow the primary key order of the related transaction.
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetMultipleDeleteBCVariable() + ".Load(" + GetPKValuesFromSelectedRow(iGridElement) + ")");
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetMultipleDeleteBCVariable() + ".Delete()");
            eventBeginCodeBuilder.AppendLine("If &" + BaseGridObject.GetMultipleDeleteBCVariable() + ".Success()");

            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetDeletedCountVariable() + " += 1");
            if (iGridElement.EditMode == "Master Detail")
            {
                // In master-detail mode, deleting the record shown in the detail pane resets that
                // pane. The row's key is compared with the "&p" variables, e.g. "&SelectedRow.Id =
                // &pId and &SelectedRow.Line = &pLine".
                string transactionPk = string.Join(" and ", iGridElement.RelatedTransaction.Structure.Root.PrimaryKey.Select(tAtt => "&SelectedRow." + tAtt.Name + " = &p" + tAtt.Name).ToArray());
                eventBeginCodeBuilder.AppendLine("If " + transactionPk);
                {
                    eventBeginCodeBuilder.AppendLine("TwoPaneTitle.Visible = False");
                    eventBeginCodeBuilder.AppendLine("TwoPaneNoItemSelectedContainer.Visible = True");
                    eventBeginCodeBuilder.AppendLine("TwoPaneActionsContainer.Visible = False");
                    eventBeginCodeBuilder.AppendLine("TwoPaneMoreInformation.Visible = False");
                    eventBeginCodeBuilder.AppendLine("TwoPaneComponent.Visible = False");
                }
                eventBeginCodeBuilder.AppendLine("EndIf");
            }
            eventBeginCodeBuilder.AppendLine("Else");
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetErrorCountVariable() + " += 1");
            // The configured error message is written verbatim as the right-hand side of the
            // assignment, so it must already be a valid expression in the generated code.
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetErrorMessageVariable() + " = " + iGridElement.Modes.MultipleDeleteErrorMessage);
            eventBeginCodeBuilder.AppendLine("For &Message in &" + BaseGridObject.GetMultipleDeleteBCVariable() + ".GetMessages()");
            eventBeginCodeBuilder.AppendLine("&" + BaseGridObject.GetErrorMessageVariable() + " += newline() + \" - \" + &Message.Description");
            eventBeginCodeBuilder.AppendLine("EndFor");
            eventBeginCodeBuilder.AppendLine("msg(&" + BaseGridObject.GetErrorMessageVariable() + ")");
            eventBeginCodeBuilder.AppendLine("EndIf");
            eventBeginCodeBuilder.AppendLine("EndFor");
            // Only "RollbackAll" and "CommitCorrectChanges" emit transaction handling; any other
            // value adds neither commit nor rollback, and the grid is still refreshed.
            switch (deleteSettings.MultipleDeleteErrorHandling)
            {
                // With "RollbackAll", a single failed row undoes every deletion of the run;
                // otherwise all deletions are committed and the success message is shown.
                case "RollbackAll":
                    eventBeginCodeBuilder.AppendLine("If &" + BaseGridObject.GetErrorCountVariable() + " > 0");
                    eventBeginCodeBuilder.AppendLine("Rollback");
                    eventBeginCodeBuilder.AppendLine("msg(" + iGridElement.Modes.MultipleDeleteRollbackMessage + ")");
                    eventBeginCodeBuilder.AppendLine("Else");
                    eventBeginCodeBuilder.AppendLine("Commit");
                    eventBeginCodeBuilder.AppendLine("msg(" + iGridElement.Modes.MultipleDeleteSuccessMessage + ")");
                    eventBeginCodeBuilder.AppendLine("EndIf");
                    break;
                // With "CommitCorrectChanges", the successful deletions are committed even when
                // some rows failed, and the success message is always shown.
                case "CommitCorrectChanges":
                    eventBeginCodeBuilder.AppendLine("Commit");
                    eventBeginCodeBuilder.AppendLine("msg(" + iGridElement.Modes.MultipleDeleteSuccessMessage + ")");
                    break;
            }
            eventBeginCodeBuilder.AppendLine("Grid.Refresh()");

            return eventBeginCodeBuilder.ToString();
        }

        /// <summary>
        /// Applies the grid standard action settings for the action's name to a new action. The
        /// event name is quoted with a "Do" prefix, for example "'DoUpdate'". Layout is chosen by
        /// action kind, and the condition comes from the grid's modes. Activity names follow the
        /// name, and Display, Delete and Update get single row selection when they are not in the
        /// grid.
        /// </summary>
        public void CopyPropertiesFromSettings(ActionElement action, IGridElement igridElement)
        {
            // FindAction looks the settings up by the action name; DisplayDA never comes through
            // here, because CreateStandardAction uses SetDisplayDABasicProperties for it.
            SettingsActionElement settingsAction = Settings.StandardActions.FindAction(action.Name);
            action.EventNameSet = true;
            action.EventName = "'Do" + action.Name + "'";
            if (action.Name == "LanviRa_TwoPaneUpdate" || action.Name == "LanviRa_TwoPaneDelete")
            {
                // Two-pane actions use the fixed "TwoPane" layout regardless of the settings
                // entry.
                action.Layout = "TwoPane";

            }
            else if (action.Name == "MultipleDelete")
            {
                SettingsDeleteActionElement deleteSettingsAction = settingsAction as SettingsDeleteActionElement;
                // The MultipleDelete settings entry must be a SettingsDeleteActionElement, or the
                // cast yields null and this line throws.
                action.Layout = deleteSettingsAction.MultipleDeleteLayout;
                // Multiple delete works on the selected visible rows only, and its work is done by
                // the generated begin code instead of a called object.
                action.RowSelection = "Multiple";
                action.RowSelectionScope = "OnlyVisibleRows";
                // The confirmation flag is read from the Delete settings, not from the
                // MultipleDelete entry found above.
                if (Settings.StandardActions.Delete.MultipleDeleteRequireConfirmation)
                {
                    action.ConfirmMessage = igridElement.Modes.MultipleDeleteConfirmationMessage;
                    action.Confirm = true;
                }
                action.EventBeginCode = GenerateMultipleDeleteConfirmedSubroutineCode(igridElement);
            }
            else
            {
                action.Layout = settingsAction.Layout;
            }
            if (action.Name == "Display" || action.Name == "Delete" ||
                action.Name == "Update")
            {
                // These three settings are cast to SettingsActionWidthElement; a settings type
                // without a column width would throw here.
                action.ColumnWidth = ((SettingsActionWidthElement)settingsAction).ColumnWidth;
            }
            // The condition is replaced, not combined, with the grid's mode condition for this
            // action name.
            action.Condition = igridElement.Modes.Condition(action.Name);
            action.Caption = Helper.MergeProperty(action.Caption, settingsAction.Caption);

            // A second merge with the instance name; the result depends on how MergeProperty
            // treats a value that is already set.
            action.Caption = Helper.MergeProperty(action.Caption, this.Name);
            action.Tooltip = Helper.MergeProperty(action.Tooltip, settingsAction.Tooltip);
            action.AlternateText = Helper.MergeProperty(action.AlternateText, settingsAction.AlternateText);
            action.Image = Helper.MergeProperty(action.Image, settingsAction.Image);
            // ImageClass is merged only when the settings define one, so an empty setting leaves
            // the action's own value in place.
            if (!String.IsNullOrEmpty(settingsAction.ImageClass))
            {
                action.ImageClass = Helper.MergeProperty(action.ImageClass, settingsAction.ImageClass);
            }
            action.DisabledImage = Helper.MergeProperty(action.DisabledImage, settingsAction.DisabledImage);
            // ButtonClass is assigned directly from the settings rather than merged, so the
            // settings value replaces whatever the action held.
            action.ButtonClass = settingsAction.ButtonClass;
            action.ShowActionOnlyIfAvailable = settingsAction.ShowActionOnlyIfAvailable;

            action.ShowInExtraSmall = settingsAction.ShowInExtraSmall;
            action.ShowInSmall = settingsAction.ShowInSmall;
            action.ShowInMedium = settingsAction.ShowInMedium;
            action.ShowInLarge = settingsAction.ShowInLarge;

            // Only Insert takes an event key from the settings here. Insert, Update, Display,
            // Delete and the two-pane variants get the matching user activity name; other names
            // keep their default.
            if (action.Name == "Insert")
            {
                action.EventKey = settingsAction.ActualEventKey;
                action.ActivityName = igridElement.UserActivityInsert;
            }
            if (action.Name == "Update" || action.Name == "LanviRa_TwoPaneUpdate")
            {
                action.ActivityName = igridElement.UserActivityUpdate;
            }
            if (action.Name == "Display")
            {
                action.ActivityName = igridElement.UserActivityDisplay;
            }
            if (action.Name == "Delete" || action.Name == "LanviRa_TwoPaneDelete")
            {
                action.ActivityName = igridElement.UserActivityDelete;
            }
            action.HasSecurity = igridElement.GenerateStandardActionsSecurity;
            if (action.HasSecurity)
            {
                // The activity type is derived from the action name, so each standard name maps to
                // its own security activity.
                action.StandardActivityType = (StandardActivityType)StandardActivityTypePropertyBase.ConvertFrom(StandardAction.SecurityActivityType(action.Name));
                action.TransactionName = igridElement.RelatedTransactionName;
                action.EntityName = igridElement.EntitySecurityName;
            }
            if (action.Name == "Delete" || action.Name == "Update" || action.Name == "Display")
            {
                // Actions shown outside the grid act on the selected row, so they need single-row
                // selection; in-grid actions get their row from their own position.
                if (action.Layout != "InGrid")
                {
                    action.RowSelection = "Single";
                }
            }
        }

        /// <summary>
        /// Insert, Update and Delete always open the related transaction in a pop-up that refreshes
        /// the grid on return. Every other action does the same when the display mode also uses a
        /// pop-up. Otherwise the action goes to the display-through-entity-manager path, which only
        /// changes Display and DisplayDA.
        /// </summary>
        public void SetPopUpEditModePropertiesToAction(ActionElement action, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            if (action.Name == "Update" ||
                action.Name == "Delete" ||
                action.Name == "Insert" ||
                igridElement.Modes.UsePopUpInDisplayMode)
            {
                action.RefreshGrid = true;
                action.Target = "PopUp";
                action.ObjectName = igridElement.RelatedTransaction.Name;
                action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
                // Autoresize and a fixed size are exclusive: with autoresize on, no height or
                // width is set.
                if (igridElement.Modes.PopUpAutoresize)
                {
                    action.PopUpAutoresize = true;
                }
                else
                {
                    // Height and width are written as their string forms, for example 600 becomes
                    // "600".
                    action.PopUpHeight = igridElement.Modes.PopUpHeight.ToString();
                    action.PopUpWidth = igridElement.Modes.PopUpWidth.ToString();
                }
                SetTransactionStandardParameters(igridElement, action, relatedTransaction);
            }
            else
            {
                SetDispayActionsPropertiesCallEntityManager(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
        }

        /// <summary>
        /// Only Display and DisplayDA are changed: both call the entity manager with its
        /// parameters. Display also gets the "Standard" target, while DisplayDA keeps whatever
        /// target it had. Any other action name leaves the action unchanged.
        /// </summary>
        public void SetDispayActionsPropertiesCallEntityManager(ActionElement action, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            if (action.Name == "LanviRa_Reserved_DisplayDA")
            {
                action.ObjectName = entityManagerObjectName;
                action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
                SetEntitymanagerStandardParameters(igridElement, action, entityManagerParameters, relatedTransaction);
            }
            else if (action.Name == "Display")
            {
                action.ObjectName = entityManagerObjectName;
                action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
                action.Target = "Standard";
                SetEntitymanagerStandardParameters(igridElement, action, entityManagerParameters, relatedTransaction);
            }
        }

        /// <summary>
        /// In master-detail mode, edit actions, and display actions when display is shown in the
        /// component, load the transaction into the two-pane component. They get transaction
        /// arguments and the event code that updates the two-pane panels. Display actions without
        /// ShowDisplayModeInComponent call the entity manager instead.
        /// </summary>
        public void SetMasterDetailEditModePropertiesToAction(ActionElement action, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            if (action.Name == "Update" || action.Name == "Delete" ||
                 action.Name == "LanviRa_TwoPaneUpdate" || action.Name == "Insert" ||
                 action.Name == "LanviRa_TwoPaneDelete" || igridElement.Modes.ShowDisplayModeInComponent)
            {
                // Display actions in the component keep no object name here; the component is
                // loaded by the generated 'SelectRecord' code instead.
                if (action.Name != "Display" &&
                    action.Name != "LanviRa_Reserved_DisplayDA")
                {
                    action.ObjectName = relatedTransaction.Name;
                    action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
                }
                action.Target = "Component";
                SetTransactionStandardParameters(igridElement, action, relatedTransaction);
                GenerateMasterDetailActionsCode(action, igridElement);
            }
            else
            {
                SetDispayActionsPropertiesCallEntityManager(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
        }

        /// <summary>
        /// Standard edit mode sends every standard action to the entity manager, including Insert,
        /// Update and Delete. All of them get its arguments, and all but DisplayDA get the
        /// "Standard" target.
        /// </summary>
        public void SetStandardEditModePropertiesToAction(ActionElement action, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            action.ObjectName = entityManagerObjectName;
            action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
            if (action.Name != "LanviRa_Reserved_DisplayDA")
            {
                action.Target = "Standard";
            }
            SetEntitymanagerStandardParameters(igridElement, action, entityManagerParameters, relatedTransaction);
        }

        /// <summary>
        /// DisplayDA is not a button. In Standard, Inline, or PopUp-without-display-pop-up modes it
        /// stays in the grid without its own event name. Otherwise it fires on a click of the
        /// transaction's description attribute, for example "CustomerName.Click", and has no layout
        /// of its own.
        /// </summary>
        public void SetDisplayDABasicProperties(ActionElement action, IGridElement igridElement, Transaction relatedTransaction)
        {
            if (igridElement.EditMode == "Standard" || igridElement.EditMode == "Inline" || (igridElement.EditMode == "PopUp" && !igridElement.Modes.UsePopUpInDisplayMode))
            {
                action.Layout = "InGrid";
                action.EventNameSet = false;
            }
            else
            {
                action.Layout = "None";
                action.EventNameSet = true;
                action.EventName = relatedTransaction.Structure.Root.DescriptionAttribute.Attribute.Name + ".Click";
            }
            action.HasSecurity = igridElement.GenerateStandardActionsSecurity;
            if (action.HasSecurity)
            {
                action.StandardActivityType = StandardActivityType.Display;
                action.TransactionName = igridElement.RelatedTransactionName;
                action.EntityName = igridElement.EntitySecurityName;
                action.ActivityName = igridElement.UserActivityDisplay;
            }

            // The description attribute becomes the link attribute in both cases; this requires
            // the transaction to have a description attribute.
            action.LinkAttribute = (Artech.Genexus.Common.Objects.Attribute)relatedTransaction.Structure.Root.DescriptionAttribute;
        }

        /// <summary>
        /// Creates one grid standard action in two stages: common properties (settings, or the
        /// DisplayDA basics), then edit-mode-specific target, object and arguments. An edit mode
        /// that is not "PopUp", "Master Detail" or "Inline" is handled as Standard.
        /// </summary>
        private ActionElement CreateStandardAction(string actionName, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            ActionElement action = new ActionElement(actionName);
            if (actionName != "LanviRa_Reserved_DisplayDA")
            {
                CopyPropertiesFromSettings(action, igridElement);
            }
            else
            {
                SetDisplayDABasicProperties(action, igridElement, relatedTransaction);
            }

            if (igridElement.EditMode == "PopUp")
            {
                SetPopUpEditModePropertiesToAction(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
            else if (igridElement.EditMode == "Master Detail")
            {
                SetMasterDetailEditModePropertiesToAction(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
            else if (igridElement.EditMode == "Inline")
            {
                SetInlineEditModePropertiesToAction(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
            else
            {
                SetStandardEditModePropertiesToAction(action, igridElement, entityManagerObjectName, entityManagerParameters, relatedTransaction);
            }
            if (actionName == "MultipleDelete")
            {
                //Se cuelga del evento click no tienen acción asociada
                action.ObjectName = null;
                action.Gxobject = null;
            }
            // Every standard action is kept out of the overflow menu.
            action.MoveToOverflowMenu = "Never";

            return action;
        }

        /// <summary>
        /// In inline mode, Display and DisplayDA still call the entity manager, while Delete,
        /// Insert and Update run code generated in the grid itself. Other names, such as
        /// MultipleDelete or the two-pane actions, are left as the settings configured them.
        /// </summary>
        private void SetInlineEditModePropertiesToAction(ActionElement action, IGridElement igridElement, string entityManagerObjectName, IBaseCollection<string> entityManagerParameters, Transaction relatedTransaction)
        {
            switch (action.Name)
            {
                case "LanviRa_Reserved_DisplayDA":
                case "Display":
                    action.ObjectName = entityManagerObjectName;
                    action.ModuleName = igridElement.RelatedTransaction.QualifiedName.ModuleName;
                    if (action.Name == "Display")
                    {
                        action.Target = "Standard";
                    }
                    // Key arguments come from the grid row. A key attribute shown in the grid is
                    // passed through its in-grid variable, for example "&" plus that variable's
                    // name; a key attribute not shown is passed by its attribute name.
                    IBaseCollection<string> pkAssignments = new BaseCollection<string>();
                    foreach (TransactionAttribute tAtt in relatedTransaction.Structure.Root.PrimaryKey)
                    {
                        // The comparison is by attribute object reference, so the grid column must
                        // refer to the same attribute object as the key.
                        CommonAttribute igridElementAttribute = igridElement.Attributes.Attributes.FirstOrDefault(ia => ia.Attribute == tAtt.Attribute);
                        if (igridElementAttribute != null)
                        {
                            pkAssignments.Add("&" + igridElementAttribute.GetInGridVariableName());
                        }
                        else
                        {
                            pkAssignments.Add(tAtt.Name);
                        }
                    }
                    SetEntitymanagerStandardParameters(igridElement, action, pkAssignments, relatedTransaction);
                    break;
                case "Delete":
                    action.EventBeginCode = InlineEditModeHelper.GetDeleteAtionCode(relatedTransaction, "Grid", "Message", igridElement.Attributes.Attributes, igridElement.Instance.Settings.Transaction.GenerateAfterTrnMessages);
                    // Security for inline actions follows the transaction's own security property,
                    // replacing the flag CopyPropertiesFromSettings took from the grid.
                    action.HasSecurity = SecurityTrnProperty.Instance.GetValue(relatedTransaction);
                    if (action.HasSecurity)
                    {
                        action.EntityName = EntitySecurityNameTrnProperty.Instance.GetValue(relatedTransaction);
                        action.TransactionName = relatedTransaction.Name;
                        action.StandardActivityType = StandardActivityType.Delete;
                    }
                    break;
                case "Insert":
                    action.EventBeginCode = InlineEditModeHelper.GetInsertActionCode(relatedTransaction, "Grid", igridElement.Attributes.Attributes, GetParameters(igridElement), GetInGridActionNames(igridElement),
                        "LanviRa_InlineSave", "LanviRa_InlineCancel");
                    action.HasSecurity = SecurityTrnProperty.Instance.GetValue(relatedTransaction);
                    if (action.HasSecurity)
                    {
                        action.EntityName = EntitySecurityNameTrnProperty.Instance.GetValue(relatedTransaction);
                        action.TransactionName = relatedTransaction.Name;
                        action.StandardActivityType = StandardActivityType.Insert;
                    }
                    break;
                case "Update":
                    action.EventBeginCode = InlineEditModeHelper.GetUpdateActionCode(relatedTransaction, igridElement.Attributes.Attributes, GetParameters(igridElement), GetInGridActionNames(igridElement),
                        "LanviRa_InlineSave", "LanviRa_InlineCancel");
                    action.HasSecurity = SecurityTrnProperty.Instance.GetValue(relatedTransaction);
                    if (action.HasSecurity)
                    {
                        action.EntityName = EntitySecurityNameTrnProperty.Instance.GetValue(relatedTransaction);
                        action.TransactionName = relatedTransaction.Name;
                        // Inline Update is given the Update activity type for security.
                        action.StandardActivityType = StandardActivityType.Update;
                    }
                    break;
            }
        }

        /// <summary>
        /// Lists the names of actions that are shown inside the grid row. It yields the enabled
        /// standard Update, Delete and Display actions whose settings layout is "InGrid", then
        /// every user action with that layout. The sequence is lazy, and a user action named like a
        /// standard one can appear twice.
        /// </summary>
        private IEnumerable<string> GetInGridActionNames(IGridElement igridElement)
        {
            if (igridElement.Modes.Update && igridElement.Instance.Settings.StandardActions.Update.Layout == "InGrid")
            {
                yield return "Update";
            }
            if (igridElement.Modes.Delete && igridElement.Instance.Settings.StandardActions.Delete.Layout == "InGrid")
            {
                yield return "Delete";
            }
            if (igridElement.Modes.Display && igridElement.Instance.Settings.StandardActions.Display.Layout == "InGrid")
            {
                yield return "Display";
            }
            // Actions must be non-null here; callers create it in AddStandardActions before
            // CreateStandardAction runs.
            foreach (ActionElement action in igridElement.Actions.Actions.Where(a => a.Layout == "InGrid"))
            {
                yield return action.Name;
            }
        }

        /// <summary>
        /// Builds a transaction call's arguments through TransactionArguments with a parameter
        /// dictionary. The dictionary holds the mode to open, the arguments that get a null value,
        /// the grid variables that can be passed and the placeholder for empty arguments. The
        /// resulting values are appended to the action's arguments.
        /// </summary>
        private void SetTransactionStandardParameters(IGridElement igridElement, ActionElement action, Transaction relatedTransaction)
        {
            IDictionary<string, Object> argParams = new Dictionary<string, Object>();
            IBaseCollection<String> nullValueArguments = new BaseCollection<String>();
            IBaseCollection<String> variableArguments = new BaseCollection<String>();

            // Reserved names map to the standard mode they stand for: DisplayDA opens "Display",
            // and the two-pane variants open "Update" and "Delete". Every other action name is
            // passed unchanged.
            if (action.Name == "LanviRa_Reserved_DisplayDA")
            {
                argParams.Add("StandardAction", "Display");
            }
            else if (action.Name == "LanviRa_TwoPaneUpdate")
            {
                argParams.Add("StandardAction", "Update");
            }
            else if (action.Name == "LanviRa_TwoPaneDelete")
            {
                argParams.Add("StandardAction", "Delete");
            }
            else
            {
                argParams.Add("StandardAction", action.Name);
            }
            if (action.Name == "Insert")
            {
                // Without the dictionary, GetArgumentsList returns the transaction's plain
                // parameter list, used here only to find which parameters get a null value on
                // Insert.
                foreach (IValue value in TransactionArguments.GetArgumentsList(relatedTransaction))
                {
                    if (Artech.Genexus.Common.Objects.Attribute.Get(Model, value.GetValue()) != null) //Filtramos los Parameter que fueron definidos como textos
                    {
                        // A transaction parameter that is a model attribute and not supplied by
                        // the grid's parameters is passed as null when inserting.
                        if (!igridElement.ParametersHelper.containParamenter(value.GetValue()))
                        {
                            nullValueArguments.Add(value.GetValue());
                        }
                    }
                }
                foreach (IValue nameArgValue in igridElement.ParametersHelper.getParametersList(false, string.Empty))
                {
                    string paramValue = nameArgValue.GetValue();
                    // Parameter values may arrive as "&Name"; the leading ampersand is removed so
                    // the collection holds bare variable names, e.g. "&CustomerId" becomes
                    // "CustomerId".
                    if (paramValue.StartsWith("&"))
                    {
                        paramValue = paramValue.Substring(1);
                    }
                    variableArguments.Add(paramValue);
                }
            }

            argParams.Add("NullValueArgument", nullValueArguments);
            argParams.Add("VariableArgument", variableArguments);
            // A one-element array holding a null string, whereas the entity manager path uses
            // "&Tab.Code" as the empty argument.
            argParams.Add("EmptyArgument", new string[1]);

            // New arguments are appended to any already present, so calling this twice on one
            // action would add the list twice.
            if (action.Arguments == null)
            {
                action.Arguments = new ArgumentsElement();
            }

            IBaseCollection<IValue> transactionParams = TransactionArguments.GetArgumentsList(relatedTransaction, argParams);

            if (action.Name == "LanviRa_TwoPaneUpdate" || action.Name == "LanviRa_TwoPaneDelete")
            {
                IBaseCollection<TransactionAttribute> trnAtts = igridElement.RelatedTransaction.Structure.Root.PrimaryKey;
                foreach (IValue value in transactionParams)
                {
                    ArgumentElement argumentElementPk = new ArgumentElement();
                    // In two-pane actions a primary key argument is read from the "&p" variable of
                    // the same name, e.g. CustomerId becomes "&pCustomerId", because the selected
                    // record is held in those variables instead of in grid columns.
                    if (trnAtts.Find(trnAtt => trnAtt.Name == value.GetValue()) != null)
                    {
                        argumentElementPk.Value = "&p" + value.GetValue();
                    }
                    else
                    {
                        argumentElementPk.Value = value.GetValue();
                    }
                    action.Arguments.Arguments.Add(argumentElementPk);
                }
            }
            else
            {
                foreach (IValue value in transactionParams)
                {
                    ArgumentElement argumentElement = new ArgumentElement();
                    argumentElement.Value = value.GetValue();
                    action.Arguments.Arguments.Add(argumentElement);
                }
            }
        }

        /// <summary>
        /// The entity manager counterpart of SetTransactionStandardParameters. Only DisplayDA is
        /// renamed to "Display"; every other name, including the two-pane ones, is passed as is.
        /// Empty arguments use "&amp;Tab.Code", and the argument list starts from the entity
        /// manager's parameters mapped against the related transaction.
        /// </summary>
        private void SetEntitymanagerStandardParameters(IGridElement igridElement, ActionElement action, IBaseCollection<String> entityManagerParameters, Transaction relatedTransaction)
        {
            IDictionary<string, Object> argParams = new Dictionary<string, Object>();
            if (action.Name == "LanviRa_Reserved_DisplayDA")
            {
                argParams.Add("StandardAction", "Display");
            }
            else
            {
                argParams.Add("StandardAction", action.Name);
            }
            argParams.Add("EmptyArgument", new string[] { "&Tab.Code" });

            IBaseCollection<String> nullValueArguments = new BaseCollection<String>();
            IBaseCollection<String> variableArguments = new BaseCollection<String>();
            if (action.Name == "Insert")
            {
                // Same filter as for transactions: only model attributes the grid does not already
                // provide as parameters become null-valued arguments for Insert.
                foreach (IValue value in EntityManagerArguments.GetArgumentsList(EntityManagerArguments.GetArgumentsList(entityManagerParameters, relatedTransaction), null, null))
                {
                    if (Artech.Genexus.Common.Objects.Attribute.Get(Model, value.GetValue()) != null) //Filtramos los Parameter que fueron definidos como textos
                    {
                        if (!igridElement.ParametersHelper.containParamenter(value.GetValue()))
                        {
                            nullValueArguments.Add(value.GetValue());
                        }
                    }
                }
                // Grid parameters are stored without their leading ampersand, in the same way as
                // for transaction calls.
                foreach (IValue nameArgValue in igridElement.ParametersHelper.getParametersList(false, string.Empty))
                {
                    string paramValue = nameArgValue.GetValue();
                    if (paramValue.StartsWith("&"))
                    {
                        paramValue = paramValue.Substring(1);
                    }
                    variableArguments.Add(paramValue);
                }
            }

            argParams.Add("NullValueArgument", nullValueArguments);
            argParams.Add("VariableArgument", variableArguments);
            if (action.Arguments == null)
            {
                action.Arguments = new ArgumentsElement();
            }

            // The inner call maps the entity manager's parameters against the transaction, and the
            // outer call applies the parameter dictionary to produce the final values.
            foreach (IValue value in EntityManagerArguments.GetArgumentsList(EntityManagerArguments.GetArgumentsList(entityManagerParameters, relatedTransaction), argParams, null))
            {
                ArgumentElement argumentElement = new ArgumentElement();
                argumentElement.Value = value.GetValue();
                action.Arguments.Arguments.Add(argumentElement);
            }
        }

        /// <summary>
        /// When the template disables all automatic links, no attribute gets one. Otherwise each
        /// attribute that is shown and not acting as the DisplayDA trigger gets a link, using its
        /// own instance's entity manager and prefix settings. Links are generated before pop-overs
        /// and share the same metadata collection with them.
        /// </summary>
        private void AutoLinkAttributes(BaseCollection<AttributeMetadataNode> attMetadataNode)
        {
            AutoLinkGenerator autoLinkGenerator = new AutoLinkGenerator();
            if (!Settings.Template.DisableAllAutolinks)
            {
                foreach (var attribute in AllAttributes())
                {
                    if (IsNotDisplayDAAction(attribute) && IsPresentInWebInterface(attribute))
                    {
                        autoLinkGenerator.GenerateLink(attribute, attribute.Instance.Settings.Objects.EntityManager, attribute.Instance.Settings.Objects.Use90TransactionPrefixCompatibility, attribute.Instance.Model, attMetadataNode);
                    }
                }
            }
        }

        /// <summary>
        /// Pop-overs depend only on whether the attribute is shown, not on DisableAllAutolinks or
        /// the DisplayDA check.
        /// </summary>
        private void AutoPopOverAttributes(BaseCollection<AttributeMetadataNode> attMetadataNode)
        {
            AutoPopOverGenerator autoPopOverGenerator = new AutoPopOverGenerator();
            foreach (var attribute in AllAttributes())
            {
                if (IsPresentInWebInterface(attribute))
                {
                    autoPopOverGenerator.GeneratePopOver(attribute, attribute.Instance.Model, attMetadataNode);
                }
            }
        }

        private bool IsPresentInWebInterface(AttributeElement attribute)
        {
            // Attributes outside an AttributesElement always count as shown; those inside one
            // count only when UseInWorkWith is set.
            return !(attribute.Parent is AttributesElement) || attribute.UseInWorkWith;
        }

        /// <summary>
        /// Attributes without a parent transaction always count as not being a DisplayDA trigger.
        /// With GetDisplayDA set, the description attribute or an attribute not used in the
        /// work-with returns false.
        /// </summary>
        private static bool IsNotDisplayDAAction(AttributeElement attribute)
        {
            Transaction attTransaction = attribute.GetParentTransaction();
            // A link is skipped for an attribute that shows the DisplayDA action. That applies
            // when the attribute is the transaction's description attribute, or when it is not
            // used in the WorkWith.
            bool DA = attTransaction != null && attribute.GetDisplayDA() && attTransaction.Structure.Root.DescriptionAttribute != null && (attTransaction.Structure.Root.DescriptionAttribute.Name == attribute.AttributeName || !attribute.UseInWorkWith);
            return attTransaction == null || !DA;
        }

        /// <summary>
        /// Returns generated code lines that copy the chosen row's key into the "&amp;p" variables,
        /// for use by master-detail display actions. Single and multiple selection both go through
        /// AsingPKValuesForMultilpeAction; no selection reads the key from the current row.
        /// </summary>
        private string AssignPKValue(ActionElement action, IGridElement gridElement)
        {
            if (action.RowSelection == "Single")
            {
                // SingleArguments is built from the grid's generation items, so it can match the
                // key attributes against the grid columns.
                SingleArguments singleArguments =
                    new SingleArguments("SelectedRows", action, gridElement.GetGridGenerationHelper().GetGridItems());
                // SingleArguments is passed where MultipleArguments is expected, so the same key
                // assignment code serves both selection modes.
                return AsingPKValuesForMultilpeAction(action, gridElement, singleArguments);
            }
            else if (action.RowSelection == "Multiple")
            {
                MultipleArguments multipleArguments = new MultipleArguments(action, "SelectedRows");
                return AsingPKValuesForMultilpeAction(action, gridElement, multipleArguments);
            }
            else
            {
                StringBuilder pkArgs = new StringBuilder();
                foreach (var transactionAttribute in gridElement.RelatedTransaction.Structure.Root.PrimaryKey)
                {
                    // With no row selection, each key becomes one line of the form "&pCustomerId =
                    // CustomerId", which reads the key from the current grid row.
                    pkArgs.AppendLine(string.Format("&p{0} = {0}", transactionAttribute.Name));
                }
                return pkArgs.ToString();
            }
        }

        /// <summary>
        /// Builds the end code for master-detail Update and Delete. It hides the "nothing selected"
        /// container and shows the title with a caption for the action. It hides the
        /// more-information area and the two-pane actions when they exist. The title property text
        /// is placed between quotes as it is, with the transaction description delimited as a
        /// second format argument.
        /// </summary>
        private string GenerateUpdateAndDeleteActionsCodeForMasterDetailEditMode(ActionElement action,
                                                                                 IGridElement igridElement)
        {

            StringBuilder eventEndCodeBuilder = new StringBuilder();

            eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneNoItemSelectedContainer"));
            eventEndCodeBuilder.AppendLine("TwoPaneTitle.Visible = True");
            Transaction relatedTransaction = igridElement.RelatedTransaction;

            if (action.Name == "Update")
            {
                eventEndCodeBuilder.AppendLine("TwoPaneTitle.Caption = format(\"" + relatedTransaction.GetPropertyValue<string>("LanviRa_UpdateTitle") +
                                      "\", " + Strings.DelimitText(relatedTransaction.Description) + ")");
            }
            else if (action.Name == "Delete")
            {
                eventEndCodeBuilder.AppendLine("TwoPaneTitle.Caption = format(\"" + relatedTransaction.GetPropertyValue<string>("LanviRa_DeleteTitle") +
                                      "\", " + Strings.DelimitText(relatedTransaction.Description) + ")");
            }

            //Se oculta la more information si existe una  session de acciones para el MD o hay acciones definidas por el usuario en TL
            if (igridElement.HasMasterDetailMoreInformationAction)
            {
                eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneMoreInformation"));
            }

            if (HasMasterDetailActions(igridElement))
            {
                eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneActionsContainer"));
            }

            return eventEndCodeBuilder.ToString();
        }

        /// <summary>
        /// True when either two-pane standard action is generated, meaning the two-pane actions
        /// container exists and must be hidden while a record is being edited.
        /// </summary>
        private bool HasMasterDetailActions(IGridElement igridElement)
        {
            if (igridElement.Modes.GenerateStandardAction("LanviRa_TwoPaneUpdate") ||
                 igridElement.Modes.GenerateStandardAction("LanviRa_TwoPaneDelete"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two-pane Update and Delete produce the same kind of panel changes as plain Update and
        /// Delete, but they set the caption before hiding the "nothing selected" container.
        /// </summary>
        private string GenerateMasterDetailUpdateAndMasterDetailDeleteActionsCodeForMasterDetailEditMode(ActionElement action,
                                                                          IGridElement igridElement)
        {
            StringBuilder eventEndCodeBuilder = new StringBuilder();

            eventEndCodeBuilder.AppendLine("TwoPaneTitle.Visible = True");

            Artech.Genexus.Common.Objects.Transaction relatedTransaction = igridElement.RelatedTransaction;

            if (action.Name == "LanviRa_TwoPaneUpdate")
            {
                eventEndCodeBuilder.AppendLine("TwoPaneTitle.Caption = format(\"" + relatedTransaction.GetPropertyValue<string>("LanviRa_UpdateTitle") +
                                      "\", " + Strings.DelimitText(relatedTransaction.Description) + ")");
            }
            else if (action.Name == "LanviRa_TwoPaneDelete")
            {
                eventEndCodeBuilder.AppendLine("TwoPaneTitle.Caption = format(\"" + relatedTransaction.GetPropertyValue<string>("LanviRa_DeleteTitle") +
                                      "\", " + Strings.DelimitText(relatedTransaction.Description) + ")");
            }

            eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneNoItemSelectedContainer"));

            //Se oculta la more information si existe una  session de acciones para el MD o hay acciones definidas por el usuario en TL
            if (igridElement.HasMasterDetailMoreInformationAction)
            {
                eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneMoreInformation"));
            }

            if (HasMasterDetailActions(igridElement))
            {
                eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneActionsContainer"));
            }

            // Unlike the plain Update and Delete code, two-pane actions also run
            // 'SaveSelectedRecord' after hiding the panels.
            eventEndCodeBuilder.AppendLine(string.Format("Do '{0}'", "SaveSelectedRecord"));

            return eventEndCodeBuilder.ToString();
        }

        /// <summary>
        /// Display shows the title, copies the selected row's key into the "&amp;p" variables and
        /// then runs 'SelectRecord'. AssignPKValue already ends in a line break, so AppendLine adds
        /// one blank line after the assignments.
        /// </summary>
        private string GenerateDisplayActionCodeForMasterDetailEditMode(ActionElement action,
                                                                         IGridElement igridElement)
        {
            StringBuilder eventEndCodeBuilder = new StringBuilder();
            eventEndCodeBuilder.AppendLine("TwoPaneTitle.Visible = True");
            eventEndCodeBuilder.AppendLine(AssignPKValue(action, igridElement));
            eventEndCodeBuilder.AppendLine("Do 'SelectRecord'");
            return eventEndCodeBuilder.ToString();
        }

        /// <summary>
        /// Insert always sets the insert title. It hides the two-pane actions when they exist but
        /// never touches the more-information area.
        /// </summary>
        private string GenerateInsertActionCodeForMasterDetailEditMode(IGridElement igridElement)
        {
            StringBuilder eventEndCodeBuilder = new StringBuilder();
            eventEndCodeBuilder.AppendLine("TwoPaneTitle.Visible = True");
            Artech.Genexus.Common.Objects.Transaction relatedTransaction = igridElement.RelatedTransaction;
            eventEndCodeBuilder.AppendLine("TwoPaneTitle.Caption = format(\"" + relatedTransaction.GetPropertyValue<string>("LanviRa_InsertTitle") +
                                      "\", " + Strings.DelimitText(relatedTransaction.Description) + ")");
            eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneNoItemSelectedContainer"));
            if (HasMasterDetailActions(igridElement))
            {
                eventEndCodeBuilder.AppendLine(string.Format("{0}.Visible = False", "TwoPaneActionsContainer"));
            }

            return eventEndCodeBuilder.ToString();
        }

        /// <summary>
        /// Picks the end code by action name. MultipleDelete and any other name get none and keep
        /// their event code unchanged.
        /// </summary>
        private void GenerateMasterDetailActionsCode(ActionElement action, IGridElement igridElement)
        {
            string eventEndCode = string.Empty;
            if (action.Name == "Update" || action.Name == "Delete")
            {
                eventEndCode = GenerateUpdateAndDeleteActionsCodeForMasterDetailEditMode(action, igridElement);
            }
            else if (action.Name == "LanviRa_TwoPaneUpdate" || action.Name == "LanviRa_TwoPaneDelete")
            {
                eventEndCode = GenerateMasterDetailUpdateAndMasterDetailDeleteActionsCodeForMasterDetailEditMode(action, igridElement);
            }
            else if (action.Name == "Display" || action.Name == "LanviRa_Reserved_DisplayDA")
            {
                eventEndCode = GenerateDisplayActionCodeForMasterDetailEditMode(action, igridElement);
            }
            else if (action.Name == "Insert")
            {
                eventEndCode = GenerateInsertActionCodeForMasterDetailEditMode(igridElement);
            }

            if (eventEndCode != string.Empty)
            {
                action.EventEndCode = eventEndCode;
                // When the transaction is invoked, the 'PrepareTransaction' subroutine runs first,
                // in the begin code.
                if (igridElement.Modes.InvokeTrn)
                {
                    // This replaces any earlier begin code on the action rather than adding to it.
                    action.EventBeginCode = "Do 'PrepareTransaction'";
                }
            }
        }

        /// <summary>
        /// For example, with key CustomerId not among the selection values, action arguments
        /// ["Mode", "CustomerId"] and selection values ["A", "SelCustomerId"], the match is at
        /// position 1. That produces "&amp;pCustomerId = &amp;SelCustomerId". A key attribute that
        /// matches neither list produces no line at all.
        /// </summary>
        private string AsingPKValuesForMultilpeAction(ActionElement action, IGridElement gridElement, MultipleArguments arguments)
        {
            StringBuilder pkArgBuilder = new StringBuilder();
            IBaseCollection<IValue> argumentsValues = arguments.getArgumentsList(null);
            foreach (var transactionAttribute in gridElement.RelatedTransaction.Structure.Root.PrimaryKey)
            {
                // A key attribute that appears by name among the selection arguments is assigned
                // directly as "&pX = X". Otherwise its value is taken from the argument in the
                // same position as the matching action argument, so both lists must keep the same
                // order.
                if (argumentsValues.Find(valueToSearch => valueToSearch.GetValue() == transactionAttribute.Name) != null)
                {
                    pkArgBuilder.AppendLine(string.Format("&p{0} = {0}", transactionAttribute.Name));
                }
                else
                {
                    // argCount tracks the action argument position; it is used as an index into
                    // argumentsValues, which must hold at least as many entries.
                    int argCount = 0;
                    foreach (var argument in action.Arguments.Arguments)
                    {
                        if (argument.Value == transactionAttribute.Attribute.Name)
                        {
                            pkArgBuilder.AppendLine(string.Format("&p{0} = &{1}", transactionAttribute.Name,
                                                                  argumentsValues[argCount].GetValue()));
                            break;
                        }
                        argCount++;
                    }
                }
            }
            return pkArgBuilder.ToString();
        }

        /// <summary>
        /// A lazy sequence of every attribute element that the links and pop-overs act on. It
        /// covers each work-with and sub-work-with, both their grid attributes and their layout
        /// attributes, and then the tabular elements whose edit or display content is "Attributes".
        /// Sections that are null are skipped.
        /// </summary>
        private IEnumerable<AttributeElement> AllAttributes()
        {
            foreach (WorkWithElement workWithElement in this.AllWorkWiths())
            {
                if (workWithElement.Attributes != null)
                {
                    foreach (AttributeElement att in workWithElement.Attributes.Attributes)
                    {
                        yield return att;
                    }
                }
                if (workWithElement?.LayoutContentElement?.LayoutAttributes != null)
                {
                    foreach (var layoutAttributes in workWithElement?.LayoutContentElement?.LayoutAttributes)
                    {
                        if (layoutAttributes.Attributes != null)
                        {
                            foreach (AttributeElement attribute in layoutAttributes.Attributes)
                            {
                                yield return attribute;
                            }
                        }
                    }
                }
            }

            foreach (SubWorkWithElement subWorkWith in this.AllSubWorkWiths())
            {
                if (subWorkWith.Attributes != null)
                {
                    foreach (AttributeElement att in subWorkWith.Attributes.Attributes)
                    {
                        yield return att;
                    }
                }
                if (subWorkWith?.LayoutContentElement?.LayoutAttributes != null)
                {
                    foreach (var layoutAttributes in subWorkWith?.LayoutContentElement?.LayoutAttributes)
                    {
                        if (layoutAttributes.Attributes != null)
                        {
                            foreach (AttributeElement attribute in layoutAttributes.Attributes)
                            {
                                yield return attribute;
                            }
                        }
                    }
                }
            }

            // AllTabularObjects throws for an entity manager without a General component, so
            // enumeration can fail at this point after earlier attributes were already yielded.
            foreach (var tabularElement in AllTabularObjects())
            {
                if (tabularElement.Attributes != null)
                {
                    if (tabularElement.ContentInEditModes == "Attributes" ||
                        tabularElement.ContentInDisplayMode == "Attributes")
                    {
                        // Tabular attribute lists can hold other item kinds; only AttributeElement
                        // items are yielded.
                        foreach (IBaseItem baseTabularElement in tabularElement.Attributes.GetIItems())
                        {
                            if (baseTabularElement is AttributeElement)
                            {
                                yield return (AttributeElement)baseTabularElement;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the business analysis view of each work-with, then of each sub-work-with,
        /// skipping those that have none; the sequence is lazy.
        /// </summary>
        internal IEnumerable<BusinessAnalysisViewElement> AllBusinessAnalysis()
        {
            foreach (WorkWithElement ww in this.AllWorkWiths())
            {
                if (ww.BusinessAnalysisViewElement != null)
                {
                    yield return ww.BusinessAnalysisViewElement;
                }

            }
            foreach (SubWorkWithElement sww in this.AllSubWorkWiths())
            {
                if (sww.BusinessAnalysisViewElement != null)
                {
                    yield return sww.BusinessAnalysisViewElement;
                }

            }
        }

        internal IEnumerable<CalendarElement> AllCalendarNodes()
        {
            IEnumerable<CalendarElement> calendarsFromWw = AllWorkWiths()
                .SelectMany(ww => ww.CalendarView?.Calendars ?? Enumerable.Empty<CalendarElement>());
            IEnumerable<CalendarElement> calendarsFromSww = AllSubWorkWiths()
                .SelectMany(ww => ww.CalendarView?.Calendars ?? Enumerable.Empty<CalendarElement>());
            // Union also removes calendar nodes reached from both a WorkWith and a SubWorkWith.
            return calendarsFromWw.Union(calendarsFromSww);
        }

        internal IEnumerable<SubWorkWithElement> AllSubWorkWiths()
        {
            // Elements added by Prepare are left out of every All* enumeration, so generated
            // elements are never processed again.
            foreach (TransactionElement transactionElement in this.Transactions)
            {
                if (!transactionElement.AddedByPrepare)
                {
                    foreach (EntityManagerElement entityManager in transactionElement.EntityManagers)
                    {
                        if (!entityManager.AddedByPrepare)
                        {
                            foreach (SubWorkWithElement subWorkWithElement in from c in entityManager.Components.GetComponents() where c is SubWorkWithElement select c)
                            {
                                yield return subWorkWithElement;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transactions marked AddedByPrepare are skipped; AllWorkWiths builds on this, so it sees
        /// only the work-withs of transactions that were not added.
        /// </summary>
        internal IEnumerable<TransactionElement> AllTransactions()
        {
            foreach (TransactionElement transactionElement in Transactions)
            {
                if (!transactionElement.AddedByPrepare)
                {
                    yield return transactionElement;
                }
            }
        }
        
        /// <summary>
        /// Work-withs are filtered only through their transaction; a work-with element itself is
        /// not checked for AddedByPrepare.
        /// </summary>
        internal IEnumerable<WorkWithElement> AllWorkWiths()
        {
            foreach (TransactionElement transactionElement in this.AllTransactions())
            {
                foreach (WorkWithElement workWithElement in transactionElement.WorkWiths)
                {
                    yield return workWithElement;
                }
            }
        }

        /// <summary>
        /// Unlike the other All* methods, this one builds a list immediately, so the
        /// missing-General check throws when the method is called, even before the result is
        /// enumerated. Each entity manager contributes its General component first and then its
        /// parallel transactions.
        /// </summary>
        internal IEnumerable<ITabularElement> AllTabularObjects()
        {
            BaseCollection<ITabularElement> tabularObjects = new BaseCollection<ITabularElement>();

            foreach (TransactionElement transactionElement in this.Transactions)
            {
                if (!transactionElement.AddedByPrepare)
                {
                    foreach (EntityManagerElement entityManager in transactionElement.EntityManagers)
                    {
                        if (!entityManager.AddedByPrepare)
                        {
                            // Every entity manager not added by Prepare must have a General
                            // component; otherwise the whole enumeration throws.
                            if (entityManager.Components.General == null)
                            {
                                throw new PatternApplicationException(Messages.EntityManagerComponentsMustContainGeneralExceptionMessage);
                            }

                            tabularObjects.Add(entityManager.Components.General);

                            foreach (ParalelTransactionElement paralelTransaction in from c in entityManager.Components.GetComponents() where c is ParalelTransactionElement select c)
                            {
                                tabularObjects.Add(paralelTransaction);
                            }
                        }
                    }
                }
            }

            return tabularObjects;
        }

        /// <summary>
        /// Lazy, and unlike AllTabularObjects it does not require a General component.
        /// </summary>
        internal IEnumerable<ParalelTransactionElement> AllParalelTransactions()
        {
            foreach (TransactionElement transactionElement in this.Transactions)
            {
                if (!transactionElement.AddedByPrepare)
                {
                    foreach (EntityManagerElement entityManager in transactionElement.EntityManagers)
                    {
                        if (!entityManager.AddedByPrepare)
                        {
                            foreach (ParalelTransactionElement paralelTransaction in from c in entityManager.Components.GetComponents() where c is ParalelTransactionElement select c)
                            {
                                yield return paralelTransaction;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a transaction element by the transaction's Key and returns the first match. A null
        /// argument or no match gives null; FindTransaction compares with == instead.
        /// </summary>
        public TransactionElement Transaction(Transaction transaction)
        {
            if (transaction == null)
            {
                return null;
            }
            foreach (TransactionElement transactionElement in this.Transactions)
            {
                if (transactionElement.Transaction.Key == transaction.Key)
                {
                    return transactionElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Settings are fetched from the model on every access rather than stored, so each call
        /// reflects the model's current settings.
        /// </summary>
        public GarroTixSettings Settings
        {
            get
            {
                return GarroTixSettings.Get(this.Model);
            }
        }

        /// <summary>
        /// Only transaction elements are children of the instance; any other element type throws.
        /// </summary>
        public int GetChildIndex(IGarroTixInstanceElement instanceElement)
        {
            if (instanceElement is TransactionElement)
            {
                // Child indexes start at 1; an element not in the list returns 0.
                return this.Transactions.IndexOf(instanceElement as TransactionElement) + 1;
            }

            throw new PatternApplicationException("Type Error");
        }

        /// <summary>
        /// The type checks run in this order, so an element matching more than one type gets the
        /// first theme. For example, a SubWorkWithElement gets the sub-work-with theme even if it
        /// also counts as a WorkWithElement. If the theme object is not a TData, the "as" cast
        /// returns null.
        /// </summary>
        public TData GetObjectTheme<TData>(IK2BInstanceElement k2bInstanceElement)
            where TData : class
        {
            if (k2bInstanceElement is SubWorkWithElement)
            {
                return this.Settings.Theme.SubWorkWith as TData;
            }

            if (k2bInstanceElement is GeneralElement || k2bInstanceElement is ParalelTransactionElement)
            {
                return this.Settings.Theme.General as TData;
            }

            if (k2bInstanceElement is WorkWithElement)
            {
                return this.Settings.Theme.WorkWith as TData;
            }

            if (k2bInstanceElement is EntityManagerElement)
            {
                return this.Settings.Theme.EntityManager as TData;
            }

            if (k2bInstanceElement is TransactionElement)
            {
                return this.Settings.Theme.Transaction as TData;
            }

            // Unmatched element types walk up through their parents until one of the typed nodes
            // is found; reaching the root without a match throws.
            if (k2bInstanceElement.Parent != null)
            {
                return this.GetObjectTheme<TData>(k2bInstanceElement.Parent);
            }

            throw new PatternApplicationException(Messages.ThemeSettingsNodeNotFoundExceptionMessage);
        }

        /// <summary>
        /// Any element that does not implement IGarroTixInstanceElement reaches the factory as
        /// null.
        /// </summary>
        public ITabularSectionThemeHelper GetItemHelper(IK2BInstanceElement instanceElement)
        {
            return TabularSectionThemeHelperFactory.GetItemHelper(instanceElement as IGarroTixInstanceElement);
        }

        /// <summary>
        /// Labels are the same for every element; the argument is not used.
        /// </summary>
        public TData GetLabels<TData>(IK2BInstanceElement k2bInstanceElement) where TData : class
        {
            return this.Settings.Labels as TData;
        }

        /// <summary>
        /// Only sub-work-with and work-with elements own grid settings; other elements walk up to
        /// their parent. The instance itself has a null Parent, so an element outside any grid ends
        /// in the exception. The double cast throws InvalidCastException when the settings object
        /// is not a TData.
        /// </summary>
        public TData GetGridSettings<TData>(IK2BInstanceElement intanceElement) where TData : IGridDisplaySettings
        {
            if (intanceElement is SubWorkWithElement)
            {
                return (TData)(object)this.Settings.Grid.SubWorkWithGrid;
            }

            if (intanceElement is WorkWithElement)
            {
                return (TData)(object)this.Settings.Grid.WorkWithGrid;
            }

            if (intanceElement.Parent != null)
            {
                return this.GetGridSettings<TData>(intanceElement.Parent);
            }

            throw new PatternApplicationException(Messages.TypeErrorExceptionMessage);
        }

        public int GetNextNumber
        {
            // Increments before returning, so the first value after ResetAutoNumber is 1.
            get { _autoNumber++; return _autoNumber; }
        }

        /// <summary>
        /// Restarts numbering so the next GetNextNumber returns 1.
        /// </summary>
        public void ResetAutoNumber()
        {
            _autoNumber = 0;
        }

        public bool IsGeneratingResponsive
        {
            get
            {
                return this.WebFormDefaults == WebFormDefaultsValue.ResponsiveWebDesign;
            }
        }

        /// <summary>
        /// The two known values of the webFormDefaults attribute; Initialize defaults to the
        /// responsive one.
        /// </summary>
        public static class WebFormDefaultsValue
        {
            public const string ResponsiveWebDesign = "Responsive Web Design";
            public const string PreviousVersionsCompatible = "Previous versions compatible";
        }

        /// <summary>
        /// The model is set once in the constructor and used for settings, lazy object lookups and
        /// cloning.
        /// </summary>
        private readonly KBModel m_Model;
        private Module m_Module;
        private int m_Id;
        private string m_Name;

        protected string m_ElementName;
        private string m_WebFormDefaults;
        /// <summary>
        /// The m_Is...Default flags record that a value was never set explicitly; SaveAttribute
        /// skips defaults, so such values are not written back.
        /// </summary>
        private bool m_IsWebFormDefaultsDefault;
        private Image m_EntityImage;
        /// <summary>
        /// The image and theme are each kept twice: the reference is what is loaded and saved, and
        /// the object is resolved from it on first access.
        /// </summary>
        private KBObjectReference m_EntityImageReference;
        private bool m_IsEntityImageDefault;
        private KBObject m_Theme;
        private KBObjectReference m_ThemeReference;
        private bool m_IsThemeDefault;
        private BaseCollection<TransactionElement> m_Transactions;
        private Transaction m_ParentObject;
        private string m_InternalPath;

        /// <summary>
        /// Builds an empty instance in the model's root module; LoadFrom later replaces the module
        /// with the instance's own.
        /// </summary>
        public GarroTixInstance(KBModel model)
        {
            m_Model = model;
            m_Module = model.RootModule;
            Initialize();
        }

        public GarroTixInstance(PatternInstance instance)
            : this(instance.Model)
        {
            // LoadFrom calls Initialize again, which clears what the model constructor set up and
            // hooks ItemAdded once more on a new collection.
            LoadFrom(instance);
        }

        /// <summary>
        /// Resets every field to its default and replaces the transaction collection, dropping any
        /// transactions held before. The ItemAdded handler is attached to the new collection, so
        /// later additions get their parent set.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_WebFormDefaults = WebFormDefaultsValue.ResponsiveWebDesign;
            m_IsWebFormDefaultsDefault = true;
            m_EntityImage = null;
            m_EntityImageReference = null;
            m_IsEntityImageDefault = true;
            m_Theme = null;
            m_ThemeReference = null;
            m_IsThemeDefault = true;
            m_Transactions = new BaseCollection<TransactionElement>();

            m_Transactions.ItemAdded += new EventHandler<CollectionItemEventArgs<TransactionElement>>(Transactions_ItemAdded);
        }

        public KBModel Model
        {
            get { return m_Model; }
        }

        public Module Module
        {
            get { return m_Module; }
        }

        public int Id
        {
            get { return m_Id; }
        }

        public string Name
        {
            get { return m_Name; }
            internal set { m_Name = value; }
        }

        public Transaction ParentObject
        {
            get { return m_ParentObject; }
            private set { m_ParentObject = value; }
        }

        #region Implementation of IGarroTixInstanceElement
        GarroTixInstance IGarroTixInstanceElement.Instance
        {
            get { return this; }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return this; }
        }

        /// <summary>
        /// The double cast throws InvalidCastException when TData is not a type this object can be
        /// cast to.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)this;
        }

        /// <summary>
        /// A null Parent marks the root; the parent walks in GetObjectTheme and GetGridSettings
        /// stop here.
        /// </summary>
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get { return null; }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return null; }
        }
        #endregion

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public string WebFormDefaults
        {
            get { return m_WebFormDefaults; }
            set
            {
                m_WebFormDefaults = value;
                m_IsWebFormDefaultsDefault = false;
            }
        }

        public Image EntityImage
        {
            get
            {

                // The object is looked up once and kept; if the lookup yields null, it is tried
                // again on every access.
                if (m_EntityImage == null && m_EntityImageReference != null)
                {
                    m_EntityImage = (Image)m_EntityImageReference.GetKBObject(this.Model);
                }

                return m_EntityImage;
            }
            // Setting a value also sets or clears the reference and marks the image as explicitly
            // set, even when the value is null.
            set
            {
                m_EntityImage = value;
                m_EntityImageReference = (value != null) ? new KBObjectReference(value) : null;
                m_IsEntityImageDefault = false;
            }
        }

        public string EntityImageName
        {
            get
            {
                return (this.EntityImage != null) ? this.EntityImage.Name : null;
            }
        }

        public KBObject Theme
        {
            get
            {
                if (m_Theme == null && m_ThemeReference != null)
                {
                    m_Theme = m_ThemeReference.GetKBObject(this.Model);
                }

                return m_Theme;
            }
            set
            {
                m_Theme = value;
                m_ThemeReference = value != null ? new KBObjectReference(value) : null;
                m_IsThemeDefault = false;
            }
        }

        public string ThemeName
        {
            get
            {
                return this.Theme != null ? this.Theme.Name : null;
            }
        }

        public IBaseCollection<TransactionElement> Transactions
        {
            get { return m_Transactions; }
        }

        /// <summary>
        /// Adding through the collection raises ItemAdded, so the new element's parent becomes this
        /// instance.
        /// </summary>
        public TransactionElement AddTransaction()
        {
            TransactionElement transactionElement = new TransactionElement();
            m_Transactions.Add(transactionElement);
            return transactionElement;
        }

        public TransactionElement AddTransaction(Transaction transaction)
        {
            TransactionElement transactionElement = new TransactionElement(transaction);
            m_Transactions.Add(transactionElement);
            return transactionElement;
        }

        /// <summary>
        /// Compares the stored transaction with == rather than by Key, and returns null when no
        /// element matches.
        /// </summary>
        public TransactionElement FindTransaction(Transaction transaction)
        {
            return Transactions.Find(transactionElement => transactionElement.Transaction == transaction);
        }

        private void Transactions_ItemAdded(object sender, CollectionItemEventArgs<TransactionElement> e)
        {
            // Every transaction added, including loaded and cloned ones, gets this instance as its
            // parent.
            e.Data.Parent = this;
        }

        /// <summary>
        /// Copies identity (id, name, module) from the pattern instance, parses its root element,
        /// and records the instance's KB object as the parent transaction. The cast requires that
        /// object to be a Transaction.
        /// </summary>
        private void LoadFrom(PatternInstance instance)
        {
            this.Initialize();

            m_Id = instance.Id;
            m_Name = instance.Name;
            m_Module = instance.Module;
            LoadFrom(instance.PatternPart.RootElement);
            ParentObject = (Transaction)instance.KBObject;
        }

        /// <summary>
        /// Writes this object into the pattern part's root element.
        /// </summary>
        public void SaveTo(PatternInstance instance)
        {
            SaveTo(instance.PatternPart.RootElement);
        }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            // element is dereferenced here before the null check below, so a null element throws
            // NullReferenceException rather than ArgumentNullException.
            this.InternalPath = element.InternalPath;

            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Instance"));
            }

            this.Initialize();

            this.m_ElementName = element.Name;
            // Image and theme are kept only as references here, and are loaded lazily by their
            // getters.
            this.m_WebFormDefaults = element.Attributes.GetPropertyValue<string>("webFormDefaults");
            this.m_IsWebFormDefaultsDefault = element.Attributes.IsPropertyDefault("webFormDefaults");
            this.m_EntityImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("entityImageReference");
            this.m_IsEntityImageDefault = element.Attributes.IsPropertyDefault("entityImage");
            this.m_ThemeReference = element.Attributes.GetPropertyValue<KBObjectReference>("ThemeReference");
            this.m_IsThemeDefault = element.Attributes.IsPropertyDefault("Theme");

            // Only children named "transaction" are read, in document order, so their positions
            // match the "[n]" indexes that GetElement resolves; other children are ignored.
            foreach (PatternInstanceElement child in element.Children)
            {
                if (child.Name == "transaction")
                {
                    TransactionElement transaction = new TransactionElement();
                    transaction.LoadFrom(child);
                    this.Transactions.Add(transaction);
                    continue;
                }
            }
        }

        /// <summary>
        /// Rewrites the element from scratch: attributes that are not defaults, then one
        /// "transaction" child per transaction element, in collection order.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element.Type != "Instance")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Instance"));
            }

            element.Initialize();

            // The serializing flag is set for the whole write and cleared at the end; an exception
            // in between leaves it set.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            this.SaveAttribute(element, "webFormDefaults", this.m_WebFormDefaults, this.m_IsWebFormDefaultsDefault);
            this.SaveAttribute(element, "entityImageReference", this.m_EntityImageReference, this.m_IsEntityImageDefault);
            this.SaveAttribute(element, "ThemeReference", this.m_ThemeReference, this.m_IsThemeDefault);

            // Transactions are written in collection order, which keeps them in line with the
            // indexes read back by LoadFrom and GetElement.
            if (this.m_Transactions != null)
            {
                foreach (TransactionElement transaction in this.Transactions)
                {
                    PatternInstanceElement child = element.Children.AddNewElement("transaction");
                    transaction.SaveTo(child);
                }
            }

            // The internal path is taken from the element that was just written, as LoadFrom does
            // when reading.
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Default values and nulls are not written, so loading reports them as default again.
            if ((isAttDefault == false) && (attValue != null))
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        /// <summary>
        /// Only the web form defaults, image, theme and cloned transactions are copied. Id, name,
        /// module, parent object and internal path keep their values from the model constructor.
        /// The cloned transactions get the new instance as parent through ItemAdded.
        /// </summary>
        public GarroTixInstance Clone()
        {
            GarroTixInstance instance = new GarroTixInstance(this.Model);

            instance.WebFormDefaults = this.WebFormDefaults;
            // Clone goes through the setters, so these values are marked non-default even if the
            // source had them as defaults.
            instance.EntityImage = this.EntityImage;
            instance.Theme = this.Theme;

            foreach (TransactionElement transaction in this.Transactions)
            {
                instance.Transactions.Add(transaction.Clone());
            }

            return instance;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Resolves an element of this instance from its internal path, for example
        /// "/instance/transaction[1]" gives the first transaction element. A null result means an
        /// index was out of range, and an existing element of another type throws.
        /// </summary>
        public TElement GetElement<TElement>(PatternInstanceElement element) where TElement : class
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            string internalPath = element.InternalPath;

            // The path must start with "instance", e.g. "/instance/transaction[2]/..." refers to
            // the second transaction.
            List<string> parts = new List<string>(internalPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

            if ((parts.Count < 1) || (parts[0] != "instance"))
            {
                throw new PatternInstanceException(string.Format("Element with path {0} not found in instance", element.Path));
            }

            parts.RemoveAt(0);

            object result = this.GetElement(parts);

            if (!(result is TElement) && (result != null))
            {
                throw new PatternInstanceException(string.Format("Element with path {0} is not of type {1}", internalPath, typeof(TElement).FullName));
            }

            return (TElement)result;
        }

        /// <summary>
        /// Matches a path segment as a word-character name followed by an optional bracketed index,
        /// for example "transaction[3]".
        /// </summary>
        private static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

        /// <summary>
        /// Splits a segment into a name and a zero-based index: "transaction[3]" gives
        /// "transaction" and 2, and "transaction" alone gives index 0. When no name is matched, the
        /// whole segment is kept as the name.
        /// </summary>
        internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
        {
            Match match = ms_Regex.Match(childPath);

            childName = childPath;
            if (match.Groups["name"].Length > 0)
            {
                childName = match.Groups["name"].Value;
            }

            childIndex = 0;
            // An index too large for int fails TryParse, which sets childIndex to 0, so such a
            // segment resolves to the first child.
            if ((match.Groups["index"].Length > 0) && int.TryParse(match.Groups["index"].Value, out childIndex))
            {
                childIndex--;
            }
        }

        /// <summary>
        /// Consumes the first segment of the list in place and passes the rest to the chosen
        /// transaction element; an empty list refers to the instance itself.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }

            string childName;
            int childIndex;
            ParseChildPath(path[0], out childName, out childIndex);
            path.RemoveAt(0);

            if (childName == "transaction")
            {
                // An out-of-range transaction index returns null, while an unknown child name
                // throws.
                if ((this.Transactions != null) && (childIndex >= 0) && (childIndex < this.Transactions.Count))
                {
                    return this.Transactions[childIndex].GetElement(path);
                }
                else
                {
                    return null;
                }
            }

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
        }

        /// <summary>
        /// Returns a fixed description rather than the instance name.
        /// </summary>
        public override string ToString()
        {
            return "Entity Services Pattern Instance";
        }
    }
}
