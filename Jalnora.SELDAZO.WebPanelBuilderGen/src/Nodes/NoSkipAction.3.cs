/*
 * Gives an abstract partial node fixed answers for a label and description layout contract: it is
 * always visible, not required, always included in the form, not a variable control, and has empty
 * description, left and right texts with a "Left" description layout. Its theme and control-name
 * getters return null, while its text getters return String.Empty. The three-argument
 * GetAbstractWebForm forwards to the single-argument overload, so label position and width never
 * change the output.
 */
using Artech.Genexus.Common.Objects.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.OO;
using Jalnora.SELDAZO.ObjectDesigner.UDM.OO.Splitting;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public abstract partial class NoSkipAction : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
    {
        public bool Visible 
		{
            get { return true; }
        }


        public string Description
        {
            get { return String.Empty; }
        }

        public string LeftText
        {
            get { return String.Empty; }
        }

        public string RightText
        {
            get { return String.Empty; }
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
            get { return String.Empty; }
        }

        public bool ForceGenerateSeparateDescription
        {
            get { return false; }
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        public bool IsVariableControl
        {
            get { return false; }
        }

        #region Description Theme
        /// <summary>
        /// Returns null rather than an empty string, so callers of this getter and of the
        /// control-name and theme getters below must handle null.
        /// </summary>
        public string GetDescriptionTheme()
        {
            return null;
        }

        /// <summary>
        /// The only virtual member here, so a derived node can supply a container table name while
        /// every other answer stays fixed.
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
            return String.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }
        #endregion //Description Theme

        /// <summary>
        /// The width is not stored anywhere, so calling this has no effect on the output of
        /// GetAbstractWebForm.
        /// </summary>
        public void SetLabelWidth(string width)
        {
        }

        /// <summary>
        /// Drops labelPosition and labelWidth and returns the result of the single-argument
        /// overload unchanged.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
    }
}
