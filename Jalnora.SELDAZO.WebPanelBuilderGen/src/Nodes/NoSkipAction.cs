/*
 * Abstract base for action nodes in a web form. It answers the form-generator interfaces with
 * fixed values, so an action has no label, description, side texts, contextual help or theme of
 * its own, is always visible and included in the form, and is never required. Subclasses must
 * supply the two renderers, GetWebForm and GetAbstractWebForm. The overload that takes a label
 * position and width drops both values and calls the one-argument abstract renderer. The only
 * per-node state is the relative position and the NoSkip flag, both kept in the node's attributes.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public abstract class NoSkipAction : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        IAbstractWebFormGenerator
    {
        protected NoSkipAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }

        /// <summary>
        /// Stored in the node's attributes, as the action nodes that override it do.
        /// </summary>
        public virtual ElementRelativePositionEnum ElementRelativePosition
        {
            // Both accessors go through the shared ElementRelativePositionProperty instance
            // instead of a literal key, so the stored key is whatever that definition uses.
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Stored in the node's attributes; ComboNode overrides it to mark it as a designer property.
        /// </summary>
        public virtual bool NoSkip
        {
            // Unlike ElementRelativePosition, this is read and written under the literal key
            // "NoSkip", so an override must keep that key for stored values to stay readable.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        public abstract string GetWebForm(WebFormPart webFormPart);

        public abstract string GetAbstractWebForm(WebFormPart webFormPart);

        public bool Visible
        {
            get { return true; }
        }
        public string Description
        {
            get { return string.Empty; }
        }
        public string LeftText
        {
            get { return string.Empty; }
        }
        public string RightText
        {
            get { return string.Empty; }
        }
        public bool Required
        {
            get { return false; }
        }
        public string DescriptionLayout
        {
            get { return "Left"; }
        }
        public string GenerateWebDescription
        {
            get { return string.Empty; }
        }
        public bool ForceGenerateSeparateDescription
        {
            get { return false; }
        }
        public bool IsVariableControl
        {
            get { return false; }
        }
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }
        public string GetDescriptionTheme()
        {
            return null;
        }
        /// <summary>
        /// This is the only virtual member of the fixed answers, so a subclass can report a
        /// container name; here null means there is none.
        /// </summary>
        public virtual string GetTableContainerControlName()
        {
            return null;
        }
        public string GetLabelControlName()
        {
            return null;
        }
        public string GetLeftTextControlName()
        {
            return null;
        }
        public string GetRightTextControlName()
        {
            return null;
        }
        public string GetLeftTextTheme()
        {
            return null;
        }
        public string GetRightTextTheme()
        {
            return null;
        }
        public string GetContextualHelpValue()
        {
            return string.Empty;
        }
        public string GetContextualHelpImageControlName()
        {
            return null;
        }
        /// <summary>
        /// Actions draw no label, so the width is ignored.
        /// </summary>
        public void SetLabelWidth(string width)
        {
        }
        /// <summary>
        /// labelPosition and labelWidth are discarded, and the result is exactly the one-argument
        /// abstract rendering.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
    }
}
