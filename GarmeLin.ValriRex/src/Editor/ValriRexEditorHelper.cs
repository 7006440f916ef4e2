/*
 * Customizes how the pattern editor presents ValriRex instance nodes: the commands offered on a
 * node, the caption and icon drawn for it, and the setup of new nodes. Attribute and variable
 * icons are chosen from node properties through IconHelper, using the pattern definition file's
 * folder and whether the node sits inside a grid. Attributes pass "required" only when
 * RequiredResolver says that property applies. ControlInfo nodes get a caption that names their
 * control type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GarmeLin.SELDAZO.Common;
using PD = GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils.UI.Icons;

namespace GarmeLin.ValriRex.Editor
{
	public class ValriRexEditorHelper : PatternEditorHelper
	{
		/// <summary>
		/// Help and preview are offered on every node; the grid-layout change is offered only on
		/// LevelFreeStyle and LevelGrid nodes.
		/// </summary>
		public override IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement)
		{
			yield return new CommandGetNodeHelp(onElement);
			yield return new CommandShowPreview(onElement);

			if (onElement.Type == "LevelFreeStyle" || onElement.Type == "LevelGrid")
			{
				yield return new CommandChangeGridLayout(onElement);
			}
		}

		public override bool CustomShowElement(PatternInstanceElement element, ref string caption, ref System.Drawing.Icon icon)
		{
			// Whenever no icon name is found, the base result is returned and the base caption and
			// icon stay in effect; a resolved icon makes the method return true.
			var result = base.CustomShowElement(element, ref caption, ref icon);
			
			switch (element.Type)
			{
				case "Attribute":
					{
						// Null tells the icon helper there is no required property to reflect,
						// e.g. for an autonumbered numeric key.
						string reqAppliesInGrid = RequiredResolver.RequiredPropertyAppliesToAttributeInTransaction(element.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute"), element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction) ? "required" : null;
						string iconName;
						if (TrnFormResolverHelper.IsInsideGrid(element.Attributes))
						{
							iconName = IconHelper.GetIconFromProperties(Path.GetDirectoryName(ValriRexPattern.Definition.DefinitionFile), element, true, false, "visible", reqAppliesInGrid);
						}
						else
						{
							iconName = IconHelper.GetIconFromProperties(Path.GetDirectoryName(ValriRexPattern.Definition.DefinitionFile), element, true, true, "visible", reqAppliesInGrid);
						}
						if (iconName == null)
						{
							return result;
						}
						icon = IconResolver.GetIcon(iconName);
					}
					return true;
				case "Variable":
				case "VariableInFormSection":
					if (TrnFormResolverHelper.IsInsideGrid(element.Attributes))
					{
						string iconName = IconHelper.GetIconFromProperties(Path.GetDirectoryName(ValriRexPattern.Definition.DefinitionFile), element, false, false, "visible", "required");
						if (iconName == null)
						{
							return result;
						}
						icon = IconResolver.GetIcon(iconName);
					}
					else
					{
						string iconName = IconHelper.GetIconFromProperties(Path.GetDirectoryName(ValriRexPattern.Definition.DefinitionFile), element, false, true, "visible", "required");
						if (iconName == null)
						{
							return result;
						}
						icon = icon = IconResolver.GetIcon(iconName);
					}
					return true;
				case "ControlInfo":
					// Only the caption is replaced here; the method then returns the base result.
					caption = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(PD.ControlTypeProperty.Instance.GetValue(element.Attributes));	
					break;
			}
			return result;
		}

		public override void InitializeElement(PatternInstanceElement element, KBObject sourceObject)
		{
			PatternInstanceInitializationHelper.AssignControlNameIfEmpty(element);
		}
	}
}
