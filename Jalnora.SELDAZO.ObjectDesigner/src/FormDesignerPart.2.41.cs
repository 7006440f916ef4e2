using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Language.Interfaces;
using System.Reflection;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Language.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM.K2BUI;
using GarmeLin.WorkWithDevices.DataModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	#region Description
	/// <summary>
	/// This part allows to edit the form design. The user modifies the form design and when he edits the related source
	/// the code is updated; in the same way, if the user modify the source (Event, Control, Variable) the form design
	/// is updated.
	/// The source of the KBObject that contains this part (Event code) should be in the <see cref="SourcePart">SourcePart</see>.
	/// </summary>
	#endregion
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region methods

        /// <summary>
        /// Creates the new object.
        /// </summary>
        /// <param name="part">The part.</param>
        /// <param name="node">The node.</param>
        /// <param name="objectGenerator">The object generator.</param>
        /// <param name="setGuidToProperty">if set to <c>true</c> [set unique identifier to property].</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool newObject;
            KBObject resObject;
            ILogger logger = K2BUI.ObjectDesigner;

            // newObject tells whether the generator created the object or reused an existing one,
            // and it picks which log message is written below.
            resObject = Generator.Generator.CreateNewObject((FormDesignerPart)part, objectGenerator, out newObject);

            string mark = K2BOFHelper.GetMark(objectGenerator);

            // The node stores the object's Guid as text, so later saves can find and reuse the
            // same object instead of creating another.
            if (setGuidToProperty)
                SetValue(node, GetItemForSetValue(objectGenerator), resObject.Guid.ToString());

            // A created object is logged by its name; an existing object that was only linked is
            // logged by its fully qualified name.
            if (newObject)
                logger.Add(Resources.ObjectIdentification, StaticMethods.Def(StaticMethods.GetName(resObject), Resources.Type, mark));
            else
                logger.Add(Resources.ObjectAssociation, StaticMethods.Def(resObject.FQN.ToString(), Resources.Type, mark));
            return resObject;
        }

        /// <summary>
        /// Removes each generated object according to the list generated in the GeneratedObjects collection.
        /// </summary>
        /// <param name="part">Part which contains the objects to be removed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObjects(object part)
        {
            // A null list means nothing was queued for removal, so an empty removal pass is
            // skipped.
            if (((FormDesignerPart)part).ObjectsToRemove == null)
                return;

            foreach (KBObject objToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                RemoveGeneratedObject(part, objToRemove);
        }

        /// <summary>
        /// Updates the new Parent Module in each generated object belonging to a different module. 
        /// This method is call after the transaction has been saved, because the new Parent Module
        /// must be active.
        /// </summary>
        /// <param name="part">Part which contains the objects to be updated.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave == null)
                return;

            // Each queued object takes the part's current ParentModule and is saved at once, one
            // object at a time.
            foreach (KBObject objToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
            {
                // This runs only after the owning object has been saved, because the new parent
                // module has to be active before objects can be moved into it.
                objToUpdate.ParentModule = ((FormDesignerPart)part).ParentModule;
                objToUpdate.Save();
            }
        }

        /// <summary>
        /// Removes the object.
        /// </summary>
        /// <param name="part">The part from which comes the object.</param>
        /// <param name="objectToRemove">The object to remove.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            // Deletion can fail when other objects still depend on the generated one; the failure
            // is logged and does not stop the caller's loop.
            try
            {
                Services.Actions.Delete((KBObject)objectToRemove);
                K2BUI.ObjectDesigner.Add(Resources.ObjectRemoved, StaticMethods.Def(GetName((KBObject)objectToRemove), Resources.Type,
                    GetMark((KBObject)objectToRemove).ToString()));
            }
            catch (GxException)
            {
                //problem with non-resolvable dependencies.
                K2BUI.ObjectDesigner.Add(Resources.ObjectCoundntBeRemoved, GetMark((KBObject)objectToRemove).ToString());
                // An object that could not be deleted is moved out of the designer's module
                // instead, so it is not left under a module it no longer belongs to.
                UpdateParentOfGeneratedObject(part, objectToRemove); //try to move obj to standard module
            }
        }


        /// <summary>
        /// Updates the source changes in the Panel or WebPanel.
        /// </summary>
        /// <param name="part">FormDesignerPart from which we are saving changes.</param>
        /// <param name="newVariables">Returns new variables to be updated in the source code.</param>
        /// <param name="sameVariables">Returns existing variables to be updated in the source code.</param>
        /// <param name="deleteVariables">Returns deleted variables to be updated in the source code.</param>
        /// <param name="newMethods">Returns new methods.</param>
        /// <param name="deleteMethods">Returns deleted methods.</param>
        /// <param name="sameMethods">Returns existing methods.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables,
        out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
        out BaseCollection<ReplaceMethod> sameMethods)
        {
            // The names generated on the previous save are the baseline; the generators compare
            // the current design against them to sort variables into new, same and deleted.
            List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).DesignerNode).LastGeneratedVariables();
            List<string> lastEvents;

            // Only SDPanel and WebPanel get generated source; any other object type sets every out
            // collection to null, so callers must handle null results.
            if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                // lastVariables is passed by ref and comes back as the list generated now; it and
                // lastEvents are stored so the next save compares against this one.
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
                ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
                ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
            }
            else
            {
                // With lastEvents null, the stored record of generated items is updated from the
                // variable list alone.
                lastEvents = null;
                newMethods = null;
                deleteVariables = null;
                sameVariables = null;
                newVariables = null;
                deleteMethods = null;
                sameMethods = null;
                ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
            }
        }

        /// <summary>
        /// Update the source changes in the WebPanel.
        /// This method is called within the UpdateObject method.
        /// </summary>
        /// <param name="part">FormDesignerPart from which we are saving changes.</param>
        /// <param name="lastVariables"> The last variables generated in the Grid(Design).</param>
        /// <param name="newVariables">Returns new variables to be updated in the source code.</param>
        /// <param name="sameVariables">Returns existing variables to be updated in the source code.</param>
        /// <param name="deleteVariables">Returns deleted variables to be updated in the source code.</param>
        /// <param name="newMethods">Returns new methods.</param>
        /// <param name="deleteMethods">Returns deleted methods.</param>
        /// <param name="sameMethods">Returns existing methods.</param>
        /// <param name="lastEvents"> The last events generated in the Grid(Design).</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            OutputMessages outputErrors = new OutputMessages();

            // Broken rules stop generation with a ValidationException, because the rules are
            // parsed again later in the save. While the module is still initializing the check is
            // skipped, so loading does not fail.
            if (((WebPanel)((FormDesignerPart)part).KBObject).Rules.HasErrors && !((FormDesignerPart)part).ApplicationModule.IsInitializing)
                throw new ValidationException(String.Format(ResourcePatterns.ErrorGeneratingDesign, ((FormDesignerPart)part).KBObject.Name), outputErrors);
            // Variables are generated first because the event generator needs the deleted and
            // unchanged variables to adjust or drop code that refers to them.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
        }

        /// <summary>
        /// Generates the Event from FormDesigner source and sets the Events source in the Events part.
        /// </summary>
        /// <param name="part">The FormDesignerPart in which will be save the Event source (has the reference to the EventsPart).</param>
        /// <param name="deleteVariables">The variables that were deleted.</param>
        /// <param name="sameVariables">The variables that remain unchanged.</param>
        /// <param name="newMethods">Returns methods to be updated in the Events source.</param>
        /// <param name="deleteMethods">Returns methods that should be deleted from the Events source.</param>
        /// <param name="sameMethods">Returns methods that should remain unchanged in the Events source.</param>
        /// <param name="lastEvents">The list of events previously represented in the grid.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // lastEvents is passed by ref to the generator, which replaces it with the events
            // generated now.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> scResult;

            // The current Events source goes in so hand-written code outside the generated methods
            // is kept. Changed controls are passed too, so handlers for removed controls can be
            // dropped.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods,
                out deleteMethods, out sameMethods, ref lastEvents, out scResult);

            // The customization hook sees only methods marked Visible; the callback may rewrite
            // Str_Source, and that text replaces the generated body.
            if (((FormDesignerPart)part).CustomSourceGenerator != null)
            {
                foreach (CodeFragment scrData in scResult)
                {
                    if (scrData is MethodCode)
                    {
                        MethodCode scCode = (MethodCode)scrData;
                        if ((scCode.MethodDefAttribute != null) && (scCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Visible))
                        {
                            UserMethodCustomizationArgs scArgs = new UserMethodCustomizationArgs(scCode.Name, scCode.Source, scCode.Node, scCode.MethodDefAttribute);
                            ((FormDesignerPart)part).CustomSourceGenerator(part, scArgs);
                            scCode.Source = scArgs.Str_Source;
                        }
                    }
                }
            }
            // The Events source is rebuilt from scResult fragment by fragment, one per line, so
            // any fragment left out of scResult disappears from the source.
            StringBuilder result = new StringBuilder();
            foreach (CodeFragment scResponse in scResult)
                result.AppendLine(scResponse.ToString());

            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = result.ToString();
            // OnInvalidate tells the Events part that its source was replaced, so views of the
            // part can refresh.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Generates the Rules from FormDesigner source and sets the Rules source in the Rules part.
        /// </summary>
        /// <param name="formDesignerPart">The current FormDesignerPart.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            // The Rules part is updated only as needed, not regenerated: only the
            // obligatory-attribute rules tied to the table are touched.
            string lastTableName;
            RulesPart rulesPart;

            lastTableName = formDesignerPart.LastGeneratedTable;
            rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();

            // The table chosen now in the design is compared both with the obligatory attributes
            // already in the rules and with the table used on the last generation.
            string atributoNuevoTableName = (string)GetPropertyValue(formDesignerPart, TABLE_NAME);
            string oldAttRules = (string)rulesPart.InvokeMethod("GetObligatoryAttributes");

            //Initializes the parse of the Rules with the current dataview.
            rulesPart.ClearRulesParse();
            // With no table recorded from a previous generation, rules are removed only when the
            // table in the rules differs from the one chosen now.
            if (lastTableName == null)
            {
                if (CheckIfTableNameHasChanged(atributoNuevoTableName, oldAttRules))
                    RemoveObligatory(rulesPart, RemoveAttributesPattern(atributoNuevoTableName, oldAttRules));
            }
            else if (!CheckIfTableNameHasChanged(atributoNuevoTableName, oldAttRules) || CheckIfTableNameHasChanged(atributoNuevoTableName, lastTableName))
            {
                RemoveObligatory(rulesPart, ObligatoryAttributesPattern(atributoNuevoTableName, oldAttRules, lastTableName));
            }
        }

        /// <summary>
        /// Generates the Variables from DesignerPattern source.
        /// In this moment, the lastVariables should be read from Grid part.
        /// </summary>
        /// <param name="part">The DesignerPart in which will be save the Variables (has the reference to Variables part).</param>
        /// <param name="lastVariables">The list of the last variables generated.</param>
        /// <param name="newVariables">Returns new variables to be updated in the Variables part source.</param>
        /// <param name="deleteVariables">The list of variables that must be deleted of the Variables part source.</param>
        /// <param name="sameVariables">Returns variables that should remain unchanged in the Variables source.</param>
        /// <returns>The list of the current variables generated.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables)
        {
            // GenerateVariablesForWebPanel is also used on the save path for both panel types;
            // lastVariables comes back replaced by the names generated now.
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// The form is rebuilt from a reset state, and the rules are generated last so they follow
        /// the table set on the rebuilt form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateWebForm(FormDesignerPart part)
        {
            Reset(part);
            WebForm(part);
            GenerateRules(part);
        }

        #endregion
    }
}
