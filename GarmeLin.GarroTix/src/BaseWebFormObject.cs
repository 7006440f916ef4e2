/*
 * Base for web-form generator objects whose output is code appended to StringBuilders. Subclasses
 * supply the theme settings and the line separators. The two Append methods go through those
 * separators and let each one write its start-event initialization code or its toggle-event code,
 * but only when the current instance is generating responsive output. The hidden-bottom-items
 * method and the first-level variable definitions are empty here, so subclasses add content by
 * overriding them.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    public abstract class BaseWebFormObject : BaseAllObject
    {
        public const string ContextHelpControlsListPartKey = "ControlsList";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected BaseWebFormObject(KBModel model, IGetParmArgHelper iGetParmArgHelper, VariablesDefinitionElement variablesDefinition, EventsElement events, RulesElement rules)
            : base(model, iGetParmArgHelper, variablesDefinition, events, rules)
        {
        }

        /// <summary>
        /// Operation to fill the sb with the hidden items to be added in the bottom of the main Work Panel 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void FormHiddenBottomItems(StringBuilder sb)
        {
        }

        /// <summary>
        /// This override adds no variables, so this level contributes nothing to the variable
        /// definitions unless a subclass overrides it again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DefineSpecificVariableFirstChilds(IDictionary<string, string> varDefinitions)
        {
        }

        public abstract ISettingsThemeElement SettingsThemeElement { get; }
        /// <summary>
        /// Both Append methods call this afresh, so it is enumerated once per call; it needs to
        /// yield the same separators each time so that the initialization code and the toggle
        /// events match.
        /// </summary>
        public abstract IEnumerable<CommonLineSeparator> GetLineSeparators();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendLineSeparatorInitializationCode(StringBuilder sb)
        {
            // When the instance is not generating responsive output, nothing is appended and sb
            // stays unchanged.
            if (IGarroTixInstanceElement.Instance.IsGeneratingResponsive)
            {
                foreach (CommonLineSeparator lineSeparator in GetLineSeparators())
                {
                    lineSeparator.AppendStartEventInitializationCode(sb);
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendLineSeparatorEvents(StringBuilder sb)
        {
            // This uses the same responsive guard as the initialization method, so toggle events
            // are only emitted when initialization code is.
            if (IGarroTixInstanceElement.Instance.IsGeneratingResponsive)
            {
                foreach (CommonLineSeparator lineSeparator in GetLineSeparators())
                {
                    lineSeparator.AppendLineSeparatorToggleEvent(sb);
                }
            }
        }
    }
}
