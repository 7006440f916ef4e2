/*
 * Lets the user switch a pattern instance element between a dynamic-layout rendering and a plain
 * attribute grid. Exec picks the form generator from the root element's "webFormDefaults" setting
 * and shows SelectGridRenderDialog. When the dialog returns OK, it rewrites the element tree. For
 * DynamicLayout it points a "layoutContent" element at the chosen layout object and refreshes it
 * through PatternDynamicLayoutHelper. For Grid it replaces a "LayoutContent" element with an
 * "attributes" element filled from the related transaction's root level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.ObjectVisualizers.ServiceChecker;
using Jalnora.Architecture.UI.Framework.Services.ObjectServices;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix.Resources;
using Packages.Patterns.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get 
            {
                return Messages.CmdChangeGridLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement baseElement = BaseElement as PatternInstanceElement;
            WebFormGenerators_Enum whichGenerator;
            // Only the exact string "Responsive Web Design" selects the dynamic-layout generator;
            // any other value falls back to Classic.
            if (baseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                whichGenerator = WebFormGenerators_Enum.DynamicLayout;
            else
                whichGenerator = WebFormGenerators_Enum.Classic;
            GridRenderEnum actualLayout;
            SelectGridRenderDialog dialog = new SelectGridRenderDialog(baseElement.Instance.Model, whichGenerator, false, true);

            // ShowDialog is modal, so DialogResult is read only after the dialog closes; any
            // result other than OK ends Exec with the instance untouched.
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                DynamicLayoutDefinition actualSelectedLayout = dialog.SelectedLayout;
                actualLayout = dialog.GridRenderEnum;
                if (actualLayout == GridRenderEnum.DynamicLayout)
                {
                    // grid is assigned only when the element type is "LayoutContent" or
                    // "Attributes".
                    PatternInstanceElement grid = null;
                    if (baseElement.Type == "LayoutContent")
                    {
                        grid = baseElement;
                        grid.Attributes.SetPropertyValue("dynamicLayoutReference", actualSelectedLayout.DynamicLayoutObject);
                        grid.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                        PatternDynamicLayoutHelper.UpdateLayoutContent(grid);
                    }
                    else if (baseElement.Type == "Attributes")
                    {
                        PatternInstanceElement parent = baseElement.Parent;
                        // An "Attributes" element is removed and a new "layoutContent" child is
                        // added to the same parent; its reference and version are written by the
                        // shared steps after this branch.
                        parent.Children.Remove(baseElement);
                        grid = parent.Children.AddNewElement("layoutContent");
                    }
                    // These steps run after both branches, so a "LayoutContent" element receives
                    // the same reference, version and UpdateLayoutContent call it was already
                    // given above.
                    grid.Attributes.SetPropertyValue("dynamicLayoutReference", actualSelectedLayout.DynamicLayoutObject);
                    grid.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
                    PatternDynamicLayoutHelper.UpdateLayoutContent(grid);
                }
                else if (actualLayout == GridRenderEnum.Grid)
                {
                    // Choosing Grid for an element whose type is not "LayoutContent" makes no
                    // change.
                    if (baseElement.Type == "LayoutContent")
                    {
                        PatternInstanceElement parent = baseElement.Parent;
                        parent.Children.Remove(baseElement);
                        PatternInstanceElement grid = parent.Children.AddNewElement("attributes");
                        // The transaction is resolved from the parent because baseElement has
                        // already been detached; the attributes of its root level become the
                        // grid's columns, in their stored order.
                        var transaction = ResolversHelper.FindRelatedTransaction(parent).Structure.Root as TransactionLevel;
                        bool hasDesc = transaction.Attributes.Any(att => att.IsDescriptionAttribute);
                        bool language = true;
                        foreach (TransactionAttribute att in transaction.Attributes)
                        {
                            PatternInstanceElement element = grid.Children.AddNewElement("attribute");
                            // With a description attribute present, only description attributes
                            // get these flags; otherwise only the first attribute does, since
                            // language starts true and is cleared after each pass. Example: Id,
                            // Name (description), Date gives true for Name only; Id, Date gives
                            // true for Id only.
                            bool showInExtraSmall = hasDesc ? att.IsDescriptionAttribute : language;
                            bool allowRuntimeSelection = hasDesc ? att.IsDescriptionAttribute : language;
                            element.Attributes.SetPropertyValue("attribute", att.Attribute);
                            element.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeSelection);
                            element.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
                            language = false;
                        }
                    }
                }
            }
        }
    }
}
