/*
 * Edits a new ECG project. The control subscribes to the controller as an observer of EcgProject,
 * and each notification is posted to the UI thread to refill the form. In the other direction,
 * key-up and selection handlers push each edit back through the controller's update methods.
 * initialize fills the ECG name, order number and firmware combo boxes. Choosing an ECG by name or
 * by order number updates the project and then rebuilds the firmware list. destruct disposes the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lantetra.uc.content.ecg_newproject
{
	using lantetra.lib.controller;
	using lantetra.lib.fw_version;
	using lantetra.lib.interfaces;
	using lantetra.lib.project;
	using lantetra.lib.structs;
	using System.Runtime.CompilerServices;

	public partial class Uc_Ecg_New : UserControl, IDestructable, IInitializable, IObserver<EcgProject>
	{
		private EcgController _controller = null;
		private IDisposable _unsubscriber = null;
		/// <summary>
		/// Set true only at the end of the constructor. fillForm and initialize return early while
		/// it is false.
		/// </summary>
		private Boolean _isInitialized = false;

		public Uc_Ecg_New(EcgController pController)
		{
			_controller = pController;
			InitializeComponent();
			_unsubscriber = _controller.Subscribe(this);
			_isInitialized = true;

			label_Comment.Content = Properties.Resources.text_comment;
			label_EcgName.Content = Properties.Resources.text_ecg_name;
			label_FwVersion.Content = Properties.Resources.text_fw_version;
			label_MatNr.Content = Properties.Resources.text_material_number;
			label_OrderNumber.Content = Properties.Resources.text_order_number;
			label_ProjectCode.Content = Properties.Resources.text_project_code;
			label_ProjectName.Content = Properties.Resources.text_project_name;
		}

		/// <summary>
		/// Rebuilds the firmware combo with each version's ID as Tag. A version whose string equals
		/// the project's current firmware is sent back to the controller. The latest one is then
		/// auto-selected only if no firmware ID is set.
		/// </summary>
		private void initFwVersions()
		{
			// Clear combobox
			ComboBox_FwVersion.Items.Clear();

			// Fill combobox
			List<FwVersion> fwVersions = this._controller.getFwVersions();
			FwVersion projectFwVersion = this._controller.getProjectFwVersion();

			foreach(FwVersion version in fwVersions)
			{
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Tag = version.ID;
                comboBoxItem.Content = version.Version;
                this.ComboBox_FwVersion.Items.Add(comboBoxItem);

				// Check if fw version is linked with project before select
				if (projectFwVersion != null && projectFwVersion.Version == version.Version)
				{
					this._controller.updateEcgFirmwareVersion(version, false);
				}
			}

			this.autoSelectLatestFirmwareVersion();
		}

		/// <summary>
		/// Picks the highest minor number among "1.X" entries; entries with another major or format
		/// are skipped. Because of &lt;=, a tie goes to the later item. Example: "1.2", "2.0",
		/// "1.10" selects index 2. If no entry matches, index 0 is selected. A non-numeric part
		/// after the dot makes Convert.ToInt32 throw.
		/// </summary>
		private void autoSelectLatestFirmwareVersion()
		{
			// Only select latest version if no other firmware version is selected.
			// Selection may arrive from new project or project import.
			if (this._controller.getFwVersionId() == 0)
			{
				Int32 selectedFwVersionIndex = 0;
				Int32 latestFwVersion = 0;
				int i = 0;
				foreach (ComboBoxItem item in ComboBox_FwVersion.Items)
				{
					string version = item.Content.ToString();
					string[] versionSplitted = version.Split('.');

					if (versionSplitted != null && 2 == versionSplitted.Length)
					{
						if (versionSplitted[0].CompareTo("1") == 0)
						{
							// 1.X
							if (latestFwVersion <= Convert.ToInt32(versionSplitted[1]))
							{
								selectedFwVersionIndex = i;
								latestFwVersion = Convert.ToInt32(versionSplitted[1]);
							}
						}
					}

					i++;
				}

				// A change of index raises SelectionChanged, so
				// ComboBox_FwVersion_SelectionChanged pushes the chosen version to the controller.
				this.ComboBox_FwVersion.SelectedIndex = selectedFwVersionIndex;
			}
		}

		/// <summary>
		/// The handlers read the Tags back with (uint) unboxing casts, so ID and OrderNumber must
		/// be stored as uint values. Items are added without clearing the combos first.
		/// </summary>
		private void initDevices()
		{
			// Set ComboBox to fill for all Ecg devices
			List<Ecg_t> ecgs = _controller.getDevices();

			foreach (Ecg_t ecg in ecgs)
			{
				ComboBoxItem ecgTemplateComboBoxItem = new ComboBoxItem();
				ecgTemplateComboBoxItem.Tag = ecg.ID;
				ecgTemplateComboBoxItem.Content = ecg.Name;
				this.ComboBox_EcgName.Items.Add(ecgTemplateComboBoxItem);

				ComboBoxItem ecgOrderNumberComboBoxItem = new ComboBoxItem();
				ecgOrderNumberComboBoxItem.Tag = ecg.OrderNumber;
				ecgOrderNumberComboBoxItem.Content = ecg.OrderNumber.ToString();
				this.ComboBox_OrderNumber.Items.Add(ecgOrderNumberComboBoxItem);
			}
		}

		private delegate void dispatcherCallback(EcgProject pProject);

		/// <summary>
		/// Text boxes that have keyboard focus are left alone, so a notification arriving while the
		/// user types there does not replace their text.
		/// </summary>
		private void fillForm(EcgProject pProject)
		{
			if (!this._isInitialized)
			{
				return;
			}

			ComboBox_EcgName.Text = pProject.EcgName;
			// Order number 0 means none, which clears the selection instead of showing "0".
			if (pProject.OrderNumber != 0)
				ComboBox_OrderNumber.Text = pProject.OrderNumber.ToString();
			else
				ComboBox_OrderNumber.SelectedIndex = -1;
			if (pProject.Firmware != null)
				ComboBox_FwVersion.Text = pProject.Firmware.Version;
			if (!textBox_ProjectName.IsFocused)
				textBox_ProjectName.Text = pProject.Name;
			if (!textBox_MatNr.IsFocused)
				textBox_MatNr.Text = pProject.MaterialNumber;
			if (!textBox_Comment.IsFocused)
				textBox_Comment.Text = pProject.Comment;

			textBlock_ProjectCode.Text = pProject.ProjectCode.ToUpper();
		}

		public void destruct()
		{
			if (_unsubscriber != null)
			{
				_unsubscriber.Dispose();
			}
		}

		public void initialize()
		{
			if (!this._isInitialized)
			{
				return;
			}

			initDevices();
			initFwVersions();
		}

		/// <summary>
		/// BeginInvoke queues fillForm on this control's dispatcher without waiting, so the
		/// controls are only touched on the UI thread.
		/// </summary>
		public void OnNext(EcgProject value)
        {
			Dispatcher.BeginInvoke(new dispatcherCallback(fillForm), value);
        }

		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}

		/// <summary>
		/// Marks input as handled, which blocks it, when the typed text consists only of slashes or
		/// backslashes. For example, "/" is rejected and "a/" is accepted.
		/// </summary>
		private void ProjectNameValidationCallback(object sender, TextCompositionEventArgs e)
		{
			var validationRegex = new Regex(@"^[\\/]+$");
			e.Handled = validationRegex.IsMatch(e.Text);
		}

		private void ProjectName_OnKeyUp(object sender, KeyEventArgs e)
		{
			_controller.updateProjectName(textBox_ProjectName.Text);
		}

		private void MaterialNumber_OnKeyUp(object sender, KeyEventArgs e)
		{
			_controller.updateMaterialNumber(textBox_MatNr.Text);
		}

		private void Comment_OnKeyUp(object sender, KeyEventArgs e)
		{
			_controller.updateProjectComment(textBox_Comment.Text);
		}

		private void ComboBox_EcgName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem selectedItem = (ComboBoxItem)this.ComboBox_EcgName.SelectedItem;
			if (selectedItem != null)
			{
				// The final false is passed through unchanged, the same as in the other update
				// calls from this form.
				this._controller.updateEcg((uint)selectedItem.Tag, selectedItem.Content.ToString(), false);
				initFwVersions();
			}
		}

		private void resetFirmwareVersion()
		{
			this._controller.updateEcgFirmwareVersion(string.Empty);
		}

		private void ComboBox_FwVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem selectedItem = (ComboBoxItem)this.ComboBox_FwVersion.SelectedItem;
			if (selectedItem != null)
			{
				// The Tag is parsed through ToString, so this works whatever numeric type the
				// version ID was stored as.
				FwVersion fwVersion = new FwVersion(uint.Parse(selectedItem.Tag.ToString()), selectedItem.Content.ToString());
				this._controller.updateEcgFirmwareVersion(fwVersion, false);
			}
		}

		private void ComboBox_OrderNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem selectedItem = (ComboBoxItem)this.ComboBox_OrderNumber.SelectedItem;
			if (selectedItem != null)
			{
				uint orderNumber = (uint)selectedItem.Tag;

				// Maps the chosen order number back to its ECG, so selecting by order number
				// updates the project the same way as selecting by name.
				Ecg_t ecg = _controller.getEcgByOrderNumber(orderNumber);

				this._controller.updateEcg(ecg.ID, ecg.Name, false);
				initFwVersions();
			}
		}
	}
}
