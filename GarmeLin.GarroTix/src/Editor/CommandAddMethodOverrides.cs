/*
 * Adds a fixed set of ten methodOverride elements to the first "overrides" element found under the
 * selected pattern element. Each name is a base name wrapped in the instance's prefix and suffix
 * properties. Query shows the command only when such an element exists and HasElements returns
 * false for it. Exec then tells the diagram host that the model changed, so the editor picks up
 * the new children.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System.Windows.Forms;

	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns;
	using Artech.Udm.Framework;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework;
	using Artech.Genexus.Common.Parts;
	using Artech.Packages.Patterns.Objects;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Events;

	class CommandAddMethodOverrides : PatternEditorCommand
	{
		/// <summary>
		/// Prefix and suffix are read from the instance that owns the selected element.
		/// </summary>
		protected override PatternInstance InstanceForEditor
		{
			get { return this.BaseElement.Instance; }
		}

		public override string Text {
			get { return Resources.Messages.CmdAddMethodOverrides; }
		}
		/// <summary>
		/// Visibility is settled in Query instead.
		/// </summary>
		public override bool IsVisible(CommandData cmdData)
		{
			return true;
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement overridesElement = this.BaseElement.FindFirstElement("overrides");
			// Query sets only visibility and leaves the enabled state as it was.
			status.Visible(overridesElement != null && !this.HasElements(overridesElement));
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement overridesElement = this.BaseElement.FindFirstElement("overrides");
			if (overridesElement != null)
			{
				// With prefix "Acc" and suffix "Ws", the first override is named "AccLoadWs"; a
				// null prefix or suffix concatenates as empty text.
				string prefix = InstanceForEditor.Properties.GetPropertyValue<string>("prefix");
				string suffix = InstanceForEditor.Properties.GetPropertyValue<string>("suffix");

				// Every override here starts with blockServices false.
				PatternInstanceElement methodOverrideLoad = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideLoad.Attributes["name"] = prefix + "Load" + suffix;
				methodOverrideLoad.Attributes["blockServices"] = false;

				// LoadAudit is the only override marked for auditing, and it is tied to the Load
				// event.
				PatternInstanceElement methodOverrideLoadAudit = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideLoadAudit.Attributes["name"] = prefix + "LoadAudit" + suffix;
				methodOverrideLoadAudit.Attributes["blockServices"] = false;
				methodOverrideLoadAudit.Attributes["auditing"] = true;
				methodOverrideLoadAudit.Attributes["methodEvent"] = MethodEvent.Load;

				// Save, Update, Delete and Check carry primaryKey true and no methodEvent.
				PatternInstanceElement methodOverrideSave = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideSave.Attributes["name"] = prefix + "Save" + suffix;
				methodOverrideSave.Attributes["blockServices"] = false;
				methodOverrideSave.Attributes["primaryKey"] = true;

				PatternInstanceElement methodOverrideUpdate = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideUpdate.Attributes["name"] = prefix + "Update" + suffix;
				methodOverrideUpdate.Attributes["blockServices"] = false;
				methodOverrideUpdate.Attributes["primaryKey"] = true;

				PatternInstanceElement methodOverrideDelete = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideDelete.Attributes["name"] = prefix + "Delete" + suffix;
				methodOverrideDelete.Attributes["blockServices"] = false;
				methodOverrideDelete.Attributes["primaryKey"] = true;

				PatternInstanceElement methodOverrideCheck = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideCheck.Attributes["name"] = prefix + "Check" + suffix;
				methodOverrideCheck.Attributes["blockServices"] = false;
				methodOverrideCheck.Attributes["primaryKey"] = true;

				// BeforeCompleteFields is bound to the BeforeValidate event, not BeforeComplete.
				PatternInstanceElement methodOverrideBefore = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideBefore.Attributes["name"] = prefix + "BeforeCompleteFields" + suffix;
				methodOverrideBefore.Attributes["blockServices"] = false;
				methodOverrideBefore.Attributes["primaryKey"] = true;
				methodOverrideBefore.Attributes["methodEvent"] = MethodEvent.BeforeValidate;

				PatternInstanceElement methodOverrideBeforeComplete = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideBeforeComplete.Attributes["name"] = prefix + "BeforeComplete" + suffix;
				methodOverrideBeforeComplete.Attributes["blockServices"] = false;
				methodOverrideBeforeComplete.Attributes["primaryKey"] = true;
				methodOverrideBeforeComplete.Attributes["methodEvent"] = MethodEvent.BeforeComplete;

				PatternInstanceElement methodOverrideAfter = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideAfter.Attributes["name"] = prefix + "AfterOnCheck" + suffix;
				methodOverrideAfter.Attributes["blockServices"] = false;
				methodOverrideAfter.Attributes["primaryKey"] = true;
				methodOverrideAfter.Attributes["methodEvent"] = MethodEvent.AfterCheck;

				// IsValid, like Load, has no primaryKey flag.
				PatternInstanceElement methodOverrideValid = overridesElement.Children.AddNewElement("methodOverride");
				methodOverrideValid.Attributes["name"] = prefix + "IsValid" + suffix;
				methodOverrideValid.Attributes["blockServices"] = false;
				methodOverrideValid.Attributes["methodEvent"] = MethodEvent.Valid;
			}
			// NotifyChange runs even when no overrides element was found and nothing was added.
			cmdData.DiagramHost.NotifyChange();
		}
	}
}
