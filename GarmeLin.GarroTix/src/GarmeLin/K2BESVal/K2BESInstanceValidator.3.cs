/*
 * Runs a set of checks over a pattern instance. Each check selects elements with XPath-like
 * queries, reports problems through the output delegate as OutputError entries that point at the
 * offending element or a help page, and returns whether the instance passed. Most checks stop at
 * the first error they find. ValidateColumnFilters keeps going after some errors so that several
 * can be reported. ValidateEntitySummaryPK relies on CheckSummaryPanelHasSamePK to compare a
 * summary panel's parameters with the primary key of its transaction.
 */
namespace GarmeLin.K2BESVal
{
	using DSL = Artech.Architecture.Language.DSL;
	using NGExpr = Artech.Architecture.Language.DSL.NGExpr;

	using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Services;
using Artech.Packages.Patterns.Validations;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common.Layout.Responsive;
using Jalnora.SELDAZO.Common;

internal partial class K2BESInstanceValidator : PatternInstanceValidator
{
    /// <summary>
    /// Gathers every filterAttribute under each workWith or subWorkWith and keeps only those for
    /// which ValidateMVCImplementation returns true. The parent check and the missing-column check
    /// only clear flag and continue, so one call can report several filters. A column name that is
    /// not among the allowed names returns false at once and skips the remaining filters.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateColumnFilters(PatternInstance instance, OutputMessages output)
    {
        bool flag = true;
        IEnumerator<PatternInstanceElement> enumerator = (from g in instance.SelectElements("//workWith | //subWorkWith").SelectMany<PatternInstanceElement, PatternInstanceElement>((PatternInstanceElement g) => g.SelectElements(".//filterAttribute"))
                                                          where this.ValidateMVCImplementation(g, output)
                                                          select g).GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                PatternInstanceElement el = enumerator.Current;
                // The parent element's ToString() text is compared with "Filter", so a
                // filterAttribute placed anywhere else is reported.
                if (el.Parent.ToString() != "Filter")
                {
                    output(new OutputError(string.Format(Errors.FilterAttributeInvalidParent, el.GetPropertyValue<string>("name")), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(el)
                    }));
                    flag = false;
                }
                string columnName = el.GetPropertyValue<string>("associatedColumn");
                if (string.IsNullOrEmpty(columnName))
                {
                    output(new OutputError(string.Format(Errors.FilterColumnNotLinked, el.GetPropertyValue<string>("name")), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(el)
                    }));
                    flag = false;
                }
                // The allowed names come from the associatedColumn property's resolver, evaluated
                // for this particular filter element.
                if (!PropertiesDefinition.FilterAttributeAssociatedColumnProperty.LocalDefaultAndValuesResolver.GetColumnNames(el).Contains(columnName))
                {
                    output(new OutputError(string.Format(Errors.FilterColumnWrongValue, columnName), MessageLevel.Error, new IPosition[]
                    {
                        new PatternElementPosition(el)
                    }));
                    return false;
                }
            }
        }
        finally {
			// Disposing in finally releases the enumerator even when the early return false leaves
			// the loop, which is the same cleanup a foreach would do.
			if (enumerator != null)
			    enumerator.Dispose();
		}
        return flag;
    }

    /// <summary>
    /// Emits only warnings and returns true on every path, so it never makes validation fail. It
    /// does anything only when a transaction element exists and at least one of
    /// allowEventSubscription or allowUserComments is true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateSocialActionsLayoutSupport(PatternInstance instance, OutputMessages output)
    {
        if (instance.SelectSingleElement("//transaction") != null)
        {
            bool flag = instance.SelectSingleElement("//transaction").GetPropertyValue<bool>("allowEventSubscription");
            bool flag2 = instance.SelectSingleElement("//transaction").GetPropertyValue<bool>("allowUserComments");
            if (flag | flag2)
            {
				// The responsive-layout warning is given once, no matter how many entityManager
				// elements follow.
				if (!ResponsiveHelper.IsResponsiveEnabled(instance.Model))
				{
					output(new OutputError(Errors.NotAResponsiveLayout, MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.example/servlet/wiki?21610", Errors.WikiLinkMessageText) }));
				}
				foreach (PatternInstanceElement item in instance.SelectElements("//entityManager"))
				{
					// Each entity manager's referenced responsive layout is resolved in the model,
					// and a null object is skipped.
					LayoutObject obj = (LayoutObject)item.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference").GetKBObject(instance.Model);
					if (obj != null)
					{
						// The two features are checked separately, so a layout that lacks both,
						// with both flags on, produces two warnings.
						if (flag && !obj.SupportsEventSubscription)
						{
							output(new OutputError(string.Format(Errors.LayoutForEvents, obj.Name), MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.example/servlet/wiki?21610", Errors.WikiLinkMessageText) }));
						}
						if (flag2 && !obj.SupportsUserComments)
						{
							output(new OutputError(string.Format(Errors.LayoutForComments, obj.Name), MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.example/servlet/wiki?21610", Errors.WikiLinkMessageText) }));
						}
					}
				}
			}
        }
        return true;
	}

    /// <summary>
    /// For each entitySummary, the summary panel and the transaction of its parent element are
    /// read. Summaries missing either one are skipped. The first panel whose parameters do not line
    /// up with the primary key gives an error and returns false.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateEntitySummaryPK(PatternInstance instance, OutputMessages output)
    {
		foreach (PatternInstanceElement el in instance.SelectElements("//entitySummary"))
		{
			Jalnora.Genexus.Common.Objects.WebPanel summaryPanel = el.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("summaryPanel");
			Jalnora.Genexus.Common.Objects.Transaction propertyValue = el.Parent.GetPropertyValue<Jalnora.Genexus.Common.Objects.Transaction>("transaction");
			if ((summaryPanel != null) && (propertyValue != null))
			{
				if (!this.CheckSummaryPanelHasSamePK(summaryPanel, propertyValue))
				{
					output(new OutputError(string.Format(Errors.SummaryPanelInvalidOrder, summaryPanel.QualifiedName.ToString(), propertyValue.QualifiedName.ToString(), propertyValue.Name), MessageLevel.Error, new IPosition[] { new PatternElementPosition(el) }));
					return false;
				}
			}
		}
        return true;
    }

    /// <summary>
    /// Returns true only when the panel has exactly one signature, that signature has as many
    /// parameters as the root level's primary key, and parameter i matches key attribute i in
    /// position. For example, with the key (CustomerId, OrderId), the parameters (in:CustomerId,
    /// in:OrderId) pass, while (in:OrderId, in:CustomerId) fail because order matters. A panel with
    /// two signatures also fails.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool CheckSummaryPanelHasSamePK(Jalnora.Genexus.Common.Objects.WebPanel summaryPanel, Jalnora.Genexus.Common.Objects.Transaction trn)
    {
        if (summaryPanel.GetSignatures().Count<Jalnora.Genexus.Common.Objects.Signature>() == 1)
        {
			Jalnora.Genexus.Common.Objects.Signature signature = summaryPanel.GetSignatures().First<Jalnora.Genexus.Common.Objects.Signature>();
			if (signature.Count == ((Jalnora.Genexus.Common.Parts.TransactionLevel)trn.Structure.Root).PrimaryKey.Count)
			{
				for (int i = 0; i < signature.Count; i++)
				{
					Jalnora.Genexus.Common.Objects.Parameter par = signature.Parameters.ElementAt(i);
					// Any parameter that is not input-only fails the match, even when its name
					// equals the key attribute's name.
					if (par.Accessor != Jalnora.Genexus.Common.CustomTypes.RuleDefinition.ParameterAccess.PARM_IN)
					{
						return false;
					}
					Jalnora.Genexus.Common.Parts.TransactionAttribute keyAttribute = ((IEnumerable<Jalnora.Genexus.Common.Parts.TransactionAttribute>)((Jalnora.Genexus.Common.Parts.TransactionLevel)trn.Structure.Root).PrimaryKey).ElementAt(i);
					if (par.Name != keyAttribute.Name)
					{
						// When the names differ, an attribute parameter fails outright. A
						// non-attribute parameter passes only if its Object is the same Attribute
						// as the key attribute.
						if (par.IsAttribute)
						{
							return false;
						}
						if (!(par.Object is Jalnora.Genexus.Common.Objects.Attribute))
						{
							return false;
						}
						if ((par.Object as Jalnora.Genexus.Common.Objects.Attribute) != keyAttribute.Attribute)
						{
							return false;
						}
					}
				}
				return true;
			}
		}
        return false;
    }

    /// <summary>
    /// Every popOver found under a variable requires that variable to be readOnly. The first
    /// variable that is not readOnly gives an error placed on the variable element, and the check
    /// stops.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidatePopOverReadonly(PatternInstance instance, OutputMessages output)
    {
        IEnumerator<PatternInstanceElement> enumerator = instance.SelectElements("//variable/popOver").GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                PatternInstanceElement popOverElement = enumerator.Current;
                if (!popOverElement.Parent.GetPropertyValue<bool>("readOnly"))
                {
                    // The name gets an "&" prefix so the message shows it in variable notation.
                    output(new OutputError(string.Format(Errors.NonreadonlyVariableOnPopover, "&" + popOverElement.Parent.GetPropertyValue<string>("name")), MessageLevel.Error, new IPosition[] { new PatternElementPosition((PatternInstanceElement)popOverElement.Parent) }));
                    return false;
                }
            }
        }
        finally
        {
            if (enumerator != null)
                enumerator.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Looks only at workWith and subWorkWith elements whose EditMode is TwoPane. Having both an
    /// attributes descendant and a layoutContent descendant counts as a contradiction, and the
    /// first such element ends the check.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateSecondaryView(PatternInstance instance, OutputMessages output)
    {
        IEnumerator<PatternInstanceElement> enumerator = instance.SelectElements("//workWith[@EditMode='TwoPane'] | //subWorkWith[@EditMode='TwoPane']").GetEnumerator();
        // These are reassigned on each pass. SelectSingleElement returns just the first matching
        // descendant of each kind.
        PatternInstanceElement attrsPart;
        PatternInstanceElement layoutContent;
        try
        {
            while (enumerator.MoveNext())
            {
                PatternInstanceElement element = enumerator.Current;
                attrsPart = (PatternInstanceElement)element.SelectSingleElement(".//attributes");
                layoutContent = (PatternInstanceElement)element.SelectSingleElement(".//layoutContent");
                if (attrsPart != null)
                {
                    if (layoutContent != null)
                    {
                        output(new OutputError(string.Format(Errors.TwoPaneContradictionPrompt, element.ToString(), element.GetPropertyValue<string>("name")), MessageLevel.Error, new IPosition[] { new PatternElementPosition(element) }));
                        return false;
                    }
                }
            }
        }
        finally
        {
            if (enumerator != null)
                enumerator.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Compares the code property of the first attributes descendant with that of the first
    /// layoutContent descendant. Elements missing either descendant are skipped, and the first
    /// duplicate returns false.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ValidateGridContentUniqueNames(PatternInstance instance, OutputMessages output)
    {
        PatternInstanceElement attrsPart;
        PatternInstanceElement layoutContent;
        IEnumerator<PatternInstanceElement> enumerator = instance.SelectElements("//workWith | // subWorkWith").GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                PatternInstanceElement element = enumerator.Current;
				attrsPart = (PatternInstanceElement)element.SelectSingleElement(".//attributes");
				layoutContent = (PatternInstanceElement)element.SelectSingleElement(".//layoutContent");
				if (attrsPart != null)
				{
					if (layoutContent != null)
					{
						// Because static string.Equals treats two nulls as equal, a missing code
						// on both elements is also reported as a duplicate.
						if (string.Equals(attrsPart.GetPropertyValue<string>("code"), layoutContent.GetPropertyValue<string>("code")))
						{
							output(new OutputError(string.Format(Errors.DuplicatedUniqueName, attrsPart.GetPropertyValue<string>("code"), element.ToString(), element.GetPropertyValue<string>("name")), MessageLevel.Error, new IPosition[] { new PatternElementPosition(element) }));
							return false;
						}
					}
				}
			}
        }
        finally
        {
            if (enumerator != null)
                enumerator.Dispose();
        }
        return true;
    }
}
}
