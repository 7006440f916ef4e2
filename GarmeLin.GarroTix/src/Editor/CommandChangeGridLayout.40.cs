/*
 * Lets the user switch a pop-over's grid content between a dynamic layout and a plain attribute
 * list. Exec reads the instance's web form default to pick RWD or Classic, shows a grid-render
 * selection dialog, and stops unless the dialog closes with OK. For a dynamic-layout choice, it
 * points a LayoutContent element at the chosen layout object, resets its stored structure version
 * to -1, and has PatternDynamicLayoutHelper refresh it. An Attributes element is first replaced by
 * a new layoutContent child of the same parent. For an attributes choice on a LayoutContent
 * element, it swaps that element for an attributes list with one entry per root-level attribute of
 * the related transaction.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Patterns.GarroTix.Resources.Messages.CmdChangeGridLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement layoutContentRef = null;
            DynamicLayoutDefinition selectedLayout = null;

            // Only the exact string "Responsive Web Design" selects RWD; any other value, null
            // included, falls back to Classic.
            WebFormGenerators_Enum webFormGenerator = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.RWD : WebFormGenerators_Enum.Classic;

            SelectGridRenderDialog transaction = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, true, true);

            transaction.ShowDialog();

            // A cancelled or closed dialog returns before anything is read from it, leaving the
            // element untouched.
            if (transaction.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            selectedLayout = transaction.SelectedLayout;
            GridRenderEnum gridRenderEnum = transaction.GridRenderEnum;

            if (gridRenderEnum == GridRenderEnum.DynamicLayout)
            {
                if (BaseElement.Type == "LayoutContent")
                {
                    layoutContentRef = BaseElement;
                    layoutContentRef.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);

                    //clear last synch on layout
                    layoutContentRef.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);

                    PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentRef);
                }
                else if (BaseElement.Type == "Attributes")
                {
                    PatternInstanceElement popOverPanel = BaseElement.Parent;
                    // The current element is removed before the new one is added, so the
                    // layoutContent replaces it under the same pop-over parent.
                    popOverPanel.Children.Remove(BaseElement);
                    layoutContentRef = popOverPanel.Children.AddNewElement("layoutContent");
                }

                // Both branches meet here; for a converted Attributes element, this is the first
                // time the new layoutContent gets its reference and reset version.
                layoutContentRef.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
                layoutContentRef.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);

                PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentRef);
                // Returning keeps a dynamic-layout choice from reaching the attributes conversion
                // below.
                return;
            }

            // Only a LayoutContent element converts to attributes; choosing Attributes on an
            // Attributes element changes nothing.
            if (gridRenderEnum == GridRenderEnum.Attributes && BaseElement.Type == "LayoutContent")
            {
                //adds the transaction attributes to the list on the respective popOver
                PatternInstanceElement popOverPanel = BaseElement.Parent;
                popOverPanel.Children.Remove(BaseElement);
                PatternInstanceElement layoutColumns = popOverPanel.Children.AddNewElement("attributes");

                // Only attributes of the transaction's root level are listed; nested levels are
                // not walked.
                TransactionLevel rootLevel = (TransactionLevel)ESResolversHelper.FindRelatedTransaction(popOverPanel).Structure.Root;
                bool hasDescription = rootLevel.Attributes.Any(att => att.IsDescriptionAttribute);
                bool showInExtraSmall = true;
                foreach(TransactionAttribute att in rootLevel.Attributes)
                {
                    PatternInstanceElement layoutColumnAttribute = layoutColumns.Children.AddNewElement("attribute");
                    layoutColumnAttribute.Attributes.SetPropertyValue("attribute", att.Attribute);
                    //if has any Description, shows only the Description attributes, otherwise shows the first Attribute
                    layoutColumnAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", hasDescription? att.IsDescriptionAttribute : showInExtraSmall);
                    layoutColumnAttribute.Attributes.SetPropertyValue("showInExtraSmall", hasDescription? att.IsDescriptionAttribute : showInExtraSmall);
                    // After the first attribute the flag is false, so with attributes A, B, C and
                    // no description, only A gets true for both settings.
                    showInExtraSmall = false;
                }
            }
        }
    }
}
