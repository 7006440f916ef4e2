/*
 * Gives fixed answers to the form-layout members of the web form generator interfaces. With these
 * answers the node is always visible and not required, and it has no description, side texts,
 * themes, help or label controls. Getters that name controls or themes return null, while getters
 * for texts return empty strings. The three-argument GetAbstractWebForm drops the label position
 * and width and forwards to the single-argument overload.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Models;
using Artech.Architecture.UI.Framework.UndoRedoActions;
using Artech.Architecture.UI.Framework;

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
            // Descriptions are placed on the left, but Description itself is always empty, so this
            // setting has no visible text to place.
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
		#pragma warning disable CS0108, CS0114
        public virtual string GetTableContainerControlName()
        {
            return null;
        }
		#pragma warning restore CS0108, CS0114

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
        /// The body is empty, so the width is discarded. This matches GetLabelControlName returning
        /// null, since there is no label to size.
        /// </summary>
        public void SetLabelWidth(string width)
        {
        }

        /// <summary>
        /// The result depends only on webFormPart. The same call with any labelPosition or
        /// labelWidth yields the same markup.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
	}
}
