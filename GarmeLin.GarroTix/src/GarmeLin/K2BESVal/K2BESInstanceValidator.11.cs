/*
 * Checks a pattern instance for structural problems and appends what it finds to an OutputMessages
 * collection. One check reports each lineSeparator element that has no children when generating
 * responsive output, and returns false in that case. Another walks the workWith, subWorkWith,
 * entityManager and general elements and uses WarnLayout to confirm that each one's chosen layout
 * web panel is marked as a layout and has the expected layout type. A third confirms that the
 * primary key attributes of the relevant transaction appear, hidden, in grids or layout variables
 * when settings or row selection require it.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using SELDAZO.Packages;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool ValidateLineSeparator(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
        {
            // Starts true and only ever flips to false. When isGeneratingResponsive is false, no
            // element is examined and the method returns true.
            bool isValid = true;
            if (isGeneratingResponsive)
            {
                // The enumerator is walked by hand and disposed in the finally block, so it is
                // released even if building a message throws partway through.
                IEnumerator<PatternInstanceElement> entityManagerEnum = instance.PatternPart.SelectElements("//lineSeparator")
                                           .Cast<PatternInstanceElement>().GetEnumerator();
                try
                {
                    while (entityManagerEnum.MoveNext()) 
                    {
                        PatternInstanceElement lineSeparatorPI = entityManagerEnum.Current;
                        // A separator with zero children is reported and makes the result invalid.
                        // The message is added at MessageLevel.Warning, so callers must rely on
                        // the returned bool, not the message level, to learn that the check
                        // failed.
                        if (lineSeparatorPI.Children.Count == 0)
                        {
                            // The format arguments are the element's Id and label attributes read
                            // as strings. A null value is rendered by string.Format as an empty
                            // string.
                            output.AddError(new OutputError(
                                string.Format(ResponsiveMessages.K2BES_SemanticLineSeparatorMandatory.GetDescription(), lineSeparatorPI.Attributes.GetPropertyValue<string>("Id"),
                                lineSeparatorPI.Attributes.GetPropertyValue<string>("label")),
                                MessageLevel.Warning));
                            isValid = false;
                        }
                    }
                }
                finally
                {
                    if (entityManagerEnum != null)
                    {
                        entityManagerEnum.Dispose();
                    }
                }
            }

            return isValid;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void WarnIfLayoutIsIncorrect(KBModel model, PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
        {
            // Each of the four element kinds is queried and walked in turn. The order of these
            // blocks affects only the order of messages in output.
            IEnumerator<PatternInstanceElement> workWithElems = instance.PatternPart.SelectElements("//workWith")
                                       .Cast<PatternInstanceElement>().GetEnumerator();
            try
            {
                while (workWithElems.MoveNext()) 
                {
                    PatternInstanceElement workWithElem = workWithElems.Current;
                    // Elements with no EditMode attribute are skipped entirely, so no layout is
                    // checked for them.
                    if (workWithElem.Attributes.GetPropertyValue("EditMode") != null)
                    {
                        // This is a substring match: any EditMode text containing "TwoPane"
                        // anywhere selects the two-pane attribute and expected type, and every
                        // other value falls to the plain layout check.
                        if (workWithElem.Attributes.GetPropertyValue("EditMode").ToString().Contains("TwoPane"))
                        {
                            // The attribute name depends on isGeneratingResponsive:
                            // TwoPaneResponsiveLayoutObject when true and TwoPaneLayoutObject when
                            // false. The expected layout type is the same either way.
                            WarnLayout(workWithElem, isGeneratingResponsive ? "TwoPaneResponsiveLayoutObject" : "TwoPaneLayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.TwoPaneWorkWithLayout, output);
                        }
                        else
                        {
                            WarnLayout(workWithElem, isGeneratingResponsive ? "ResponsiveLayoutObject" : "LayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.WorkWithLayout, output);
                        }
                    }
                }
            }
            finally
            {
                if (workWithElems != null)
                {
                    workWithElems.Dispose();
                }
            }
            // subWorkWith elements follow the same EditMode rule but expect the SubWorkWith layout
            // types instead of the WorkWith ones.
            IEnumerator<PatternInstanceElement> subWorkWiths = instance.PatternPart.SelectElements("//subWorkWith")
                                       .Cast<PatternInstanceElement>().GetEnumerator();
            try
            {
                while (subWorkWiths.MoveNext()) 
                {
                    PatternInstanceElement subworkWithElem = subWorkWiths.Current;
                    if (subworkWithElem.Attributes.GetPropertyValue("EditMode") != null)
                    {
                        if (subworkWithElem.Attributes.GetPropertyValue("EditMode").ToString().Contains("TwoPane"))
                        {
                            WarnLayout(subworkWithElem, isGeneratingResponsive ? "TwoPaneResponsiveLayoutObject" : "TwoPaneLayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.TwoPaneSubWorkWithLayout, output);
                        }
                        else
                        {
                            WarnLayout(subworkWithElem, isGeneratingResponsive ? "ResponsiveLayoutObject" : "LayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.SubWorkWithLayout, output);
                        }
                    }
                }
            }
            finally
            {
                if (subWorkWiths != null)
                {
                    subWorkWiths.Dispose();
                }
            }
            // entityManager elements have no EditMode test. Each one is checked against
            // TwoPaneLayout while still reading the non-two-pane attribute names.
            IEnumerator<PatternInstanceElement> entityManagerEnum = instance.PatternPart.SelectElements("//entityManager")
                                       .Cast<PatternInstanceElement>().GetEnumerator();
            try
            {
                while (entityManagerEnum.MoveNext()) 
                {
                    PatternInstanceElement entityManagerElem = entityManagerEnum.Current;
                    WarnLayout(entityManagerElem, isGeneratingResponsive ? "ResponsiveLayoutObject" : "LayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.TwoPaneLayout, output);
                }
            }
            finally
            {
                if (entityManagerEnum != null)
                {
                    entityManagerEnum.Dispose();
                }
            }
            // general elements are likewise checked unconditionally and are expected to use
            // SingleLayout.
            IEnumerator<PatternInstanceElement> generalsElems = instance.PatternPart.SelectElements("//general")
                                       .Cast<PatternInstanceElement>().GetEnumerator();
            try
            {
                while (generalsElems.MoveNext()) 
                {
                    PatternInstanceElement generalElem = generalsElems.Current;
                    WarnLayout(generalElem, isGeneratingResponsive ? "ResponsiveLayoutObject" : "LayoutObject", LanviRa.Utils.Constants.LayoutType_Enum.SingleLayout, output);
                }
            }
            finally
            {
                if (generalsElems != null)
                {
                    generalsElems.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void WarnLayout(PatternInstanceElement element, string layoutAttribute, LanviRa.Utils.Constants.LayoutType_Enum layoutType, OutputMessages output)
        {
            // Reads the web panel stored under the given attribute name. When none is set, nothing
            // is reported, so an absent layout is not an error here.
            WebPanel layout = element.Attributes.GetPropertyValue<WebPanel>(layoutAttribute);
            if (layout != null)
            {
                // The two checks exclude each other. A panel without the IsLayout property set
                // gets only the not-a-layout error, and its layout type is never examined.
                if (!layout.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                {
                    output.AddError(new OutputError(
                        string.Format(KBMessages.EntityServiceInstanceValidator_NotALayout.GetDescription(), layout.Name),
                        MessageLevel.Error,
                        new PatternElementPosition(element),
                        new Jalnora.Common.Location.UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", "More information")));
                }
                else if (layout.GetPropertyValue<global::LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != layoutType)
                {
                    // This is reached only for a real layout whose LanviRa_LayoutType differs from
                    // the expected type. The message names the panel and the expected enum value
                    // via ToString, and the PatternElementPosition ties the error to the offending
                    // element.
                    output.AddError(new OutputError(
                        string.Format(KBMessages.EntityServiceInstanceValidator_LayoutIncorrect.GetDescription(), layout.Name, layoutType.ToString()),
                        MessageLevel.Error,
                        new PatternElementPosition(element),
                        new Jalnora.Common.Location.UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", "More information")));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool HasRowSelectionActions(IGridElement elem)
        {
            // Returns true only for the exact, case-sensitive strings Multiple and Single. Null or
            // any other value yields false, so no grid check is triggered by row selection.
            return elem.RowSelectionEvent != null && (elem.RowSelectionEvent.Equals("Multiple") || elem.RowSelectionEvent.Equals("Single"));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void WarnIfPKIsNotInGrid(GarroTixInstance instance, GarroTixSettings settings, OutputMessages output)
        {
            // Computed once for the whole instance. If either the WorkWith or the SubWorkWith grid
            // setting equals InGrid, every work-with and every subWorkWith is checked, whichever
            // setting asked for it.
            bool pkInGridNeeded = settings.GeneratedGrids.WorkWithGrid.PKInGrid.Equals("InGrid") || settings.GeneratedGrids.SubWorkWithGrid.PKInGrid.Equals("InGrid");
            // A direct cast of the instance's WorkWith, so an object that is not a Transaction
            // throws InvalidCastException. Its root-level primary key drives the first loop.
            Transaction trn = (Transaction)instance.WorkWith;

            // A work-with is examined when the global flag is set or when its own row selection is
            // Multiple or Single.
            foreach (WorkWithElement workWith in instance.AllWorkWiths())
            {
                if (pkInGridNeeded || HasRowSelectionActions(workWith))
                {
                    // pkMissing accumulates over all key attributes, so the enhanced-grid message
                    // below is added at most once per work-with, however many key attributes fail.
                    bool pkMissing = false;
                    foreach (Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt in trn.Structure.Root.PrimaryKey)
                    {
                        // With a grid, each key attribute must be present and hidden. Without a
                        // grid but with layout content, it must appear among the layout variables.
                        // With neither, the attribute is not checked at all.
                        if (workWith.Grid != null)
                        {
                            // Matching uses AttSubTypeEqualTo, and only the first grid attribute
                            // that satisfies it is examined for visibility.
                            AttributeElement gridAtt = workWith.Grid.Attributes.FirstOrDefault(p => p.AttSubTypeEqualTo(trnAtt));
                            if (gridAtt == null)
                            {
                                output.AddError(new OutputError(
                                    string.Format(ResponsiveMessages.K2BES_PkNotInGrid.GetDescription(), trnAtt.Name, workWith.Name, trn.Name),
                                    MessageLevel.Error));
                                pkMissing = true;
                            }
                            else if (!gridAtt.IsHidden)
                            {
                                // A key attribute that is present but visible gets its own message
                                // and still counts as missing for the enhanced-grid check.
                                output.AddError(new OutputError(
                                    string.Format(ResponsiveMessages.K2BES_PkNotHiddenInGrid.GetDescription(), trnAtt.Name, workWith.Name, trn.Name),
                                    MessageLevel.Error));
                                pkMissing = true;
                            }
                        }
                        else if (workWith.LayoutContent != null)
                        {
                            // The predicate ignores layout variables that have no underlying
                            // attribute, so Variable.Attribute is never dereferenced when it is
                            // null.
                            if (workWith.LayoutContent.LayoutVariables.FirstOrDefault(layoutVariable => layoutVariable.Variable.Attribute != null && layoutVariable.Variable.Attribute.AttSubTypeEqualTo(trnAtt)) == null)
                            {
                                output.AddError(new OutputError(
                                    string.Format(ResponsiveMessages.K2BES_PkNotInGrid.GetDescription(), trnAtt.Name, workWith.Name, trn.Name),
                                    MessageLevel.Error));
                                pkMissing = true;
                            }
                        }
                    }
                    // For example, take a two-attribute key where one attribute is absent and the
                    // other is visible. Two per-attribute errors are added, followed by one extra
                    // error only if GridSettings.IsEnhanced is true.
                    if (pkMissing && workWith.GridSettings.IsEnhanced)
                    {
                        output.AddError(new OutputError(
                            string.Format(ResponsiveMessages.K2BES_PkNotInGridEnhancedOption.GetDescription(), trn.Name),
                            MessageLevel.Error));
                    }
                }
            }
            // subWorkWiths repeat the same grid and layout checks, but each one uses the primary
            // key of its own Transaction.
            foreach (var subWorkWith in instance.AllSubWorkWiths())
            {
                if (pkInGridNeeded || HasRowSelectionActions(subWorkWith))
                {
                    // Casting null yields null, so a subWorkWith with no Transaction is skipped
                    // entirely and produces no messages.
                    var subWorkWithTransaction = (Transaction)subWorkWith.Transaction;
                    if (subWorkWithTransaction != null)
                    {
                        bool pkMissing = false;
                        foreach (var trnAtt in subWorkWithTransaction.Structure.Root.PrimaryKey)
                        {
                            if (subWorkWith.Grid != null)
                            {
                                AttributeElement gridAtt = subWorkWith.Grid.Attributes.FirstOrDefault(p => p.AttSubTypeEqualTo(trnAtt));
                                if (gridAtt == null)
                                {
                                    output.AddError(new OutputError(
                                        string.Format(ResponsiveMessages.K2BES_PkNotInGrid.GetDescription(), trnAtt.Name, subWorkWith.Name, trn.Name),
                                        MessageLevel.Error));
                                    pkMissing = true;
                                }
                                else if (!gridAtt.IsHidden)
                                {
                                    output.AddError(new OutputError(
                                        string.Format(ResponsiveMessages.K2BES_PkNotHiddenInGrid.GetDescription(), trnAtt.Name, subWorkWith.Name, trn.Name),
                                        MessageLevel.Error));
                                    pkMissing = true;
                                }
                            }
                            else if (subWorkWith.LayoutContent != null)
                            {
                                if (subWorkWith.LayoutContent.LayoutVariables.FirstOrDefault(layoutVariable => layoutVariable.Variable.Attribute != null && layoutVariable.Variable.Attribute.AttSubTypeEqualTo(trnAtt)) == null)
                                {
                                    output.AddError(new OutputError(
                                        string.Format(ResponsiveMessages.K2BES_PkNotInGrid.GetDescription(), trnAtt.Name, subWorkWith.Name, trn.Name),
                                        MessageLevel.Error));
                                    pkMissing = true;
                                }
                            }
                        }
                        // This is the same once-per-element enhanced-grid message as for
                        // work-withs, added only after all key attributes have been checked.
                        if (pkMissing && subWorkWith.GridSettings.IsEnhanced)
                        {
                            output.AddError(new OutputError(
                                string.Format(ResponsiveMessages.K2BES_PkNotInGridEnhancedOption.GetDescription(), trn.Name),
                                MessageLevel.Error));
                        }
                    }
                }
            }
        }
    }
}
