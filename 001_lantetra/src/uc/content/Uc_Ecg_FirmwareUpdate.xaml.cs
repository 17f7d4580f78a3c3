/*
 * Gives the firmware page three buttons that pass through to the shared EcgController: device
 * scan, device addressing, and a firmware update from a .bin file picked in a file dialog.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.controller;
using Microsoft.Win32;

namespace lantetra.uc.content
{
	public partial class Uc_Ecg_FirmwareUpdate : UserControl
	{
		private EcgController _controller = null;

		public Uc_Ecg_FirmwareUpdate(EcgController pController)
		{
			_controller = pController;
			InitializeComponent();
		}

		private void button_FirmwareUpdate_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Firmware binary file (*.bin) | *.bin";
			// ShowDialog returns a nullable bool, so comparing with true treats both cancel
			// (false) and null as no selection.
			if (dialog.ShowDialog() == true)
				{
				byte[] address = new byte[6] { 0x03, 0xAE, 0x13, 0xA8, 0x00, 0x00 };
				byte destinationAddress = 0x01;

				string filepath = dialog.FileName;
				// If the chosen path no longer exists, no update is started; otherwise the fixed
				// address bytes and destination 0x01 are passed unchanged with the path.
				if(File.Exists(filepath))	_controller.updateFirmware(address, destinationAddress, filepath);
			}
		}

		private void button_Address_Click(object sender, RoutedEventArgs e)
		{
			_controller.addressDevices();
		}

		private void button_Scan_Click(object sender, RoutedEventArgs e)
		{
			_controller.scanDevices();
		}
	}
}
