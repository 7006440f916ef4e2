/*
 * Gives a form node a fixed set of answers for the web-form generator interfaces, so that it takes
 * part in generation without producing any description, side text, label or help of its own. Every
 * member returns a constant or does nothing, except the three-argument GetAbstractWebForm. That
 * overload passes the work to the single-argument overload. The results therefore do not depend on
 * any state of the node.
 */
using System;
using System.Drawing.Design;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.Nodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Artech.Genexus.Common.Intfc;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Abstract, so only subclasses are instantiated. Those subclasses can still override
    /// GetTableContainerControlName.
    /// </summary>
    public abstract class NoSkipAction : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
    {
        public bool Visible
        {
            get
            {
                return true;
            }
        }

        public string Description
        {
            get { return String.Empty; }
        }

        public string LeftText
        {
            get
            {
                return String.Empty;
            }
        }

        public string RightText
        {
            get
            {
                return String.Empty;
            }
        }

        public bool Required
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// "Left" is the only non-empty layout value here. Callers therefore get a concrete
        /// position even though there is no description text to place.
        /// </summary>
        public string DescriptionLayout
        {
            get
            {
                return "Left";
            }
        }

        public string GenerateWebDescription
        {
            get
            {
                return String.Empty;
            }
        }

        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return false;
            }
        }

        public bool IsVariableControl
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reports that the node is always part of the form, whatever its other settings are.
        /// </summary>
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        public string GetDescriptionTheme()
        {
            return null;
        }

        /// <summary>
        /// GetTableContainerControlName is the only virtual member in this class. A subclass can
        /// supply a container name in place of null, while every other answer stays fixed.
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

        /// <summary>
        /// The width is discarded, so later label queries still return null.
        /// </summary>
        public void SetLabelWidth(string width)
        {
        }

        /// <summary>
        /// labelPosition and labelWidth are ignored. Any label setting gives exactly the output of
        /// GetAbstractWebForm(webFormPart).
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
    }
}
