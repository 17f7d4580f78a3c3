/*
 * Controls DALI Device Type 8 (colour temperature) lighting gear from a WPF panel by building
 * 7-byte telegrams and passing them to the DaliController, which sends them and also takes the log
 * lines. Three radio handlers record in a shared status byte whether the target is broadcast, a
 * single address or a group. Every send path reads that byte to compute the address byte at index
 * 3. dapSend uses the even, direct-arc-power form of that address with the slider level as data.
 * The Send button and the Return key in the colour box use the odd, command form and put an
 * enable-device-type frame before each extended command. The shared SendeTelegramm, AdressByteText
 * and ZeitStempel fields are rewritten at the start of each send, so an old address carries over
 * only when no radio or broadcast option is selected.
 */
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using lantetra.uc.button;
using lantetra.uc.uielement;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lantetra.uc.content.dali
{
	/// <summary>
	/// Interaktionslogik für Uc_Dali_DT8.xaml
	/// </summary>
	public partial class Uc_Dali_DT8 : UserControl, IDestructable, IInitializable, IDapSend, ISprachUmschaltungDeutsch, ISprachUmschaltungEnglish
	{
		/// <summary>
		/// Every telegram and log line goes through this controller; it is also handed to the DAP
		/// slider in the constructor, and the query cases read their reply from the value sendBytes
		/// returns.
		/// </summary>
		private DaliController _controller = null;
		/// <summary>
		/// Its click handler runs the selected DT8 command and unlocks the button again at the end.
		/// </summary>
		private ButtonExeliqo _buttonSend = new ButtonLiveTest()
		{
			HorizontalAlignment = HorizontalAlignment.Left
		};
		private Jalmedex_Slider _dapSlider = new Jalmedex_Slider(null, "DAP", 0, 0, 254);
		/// <summary>
		/// Addressing mode written by the radio handlers: 1 broadcast/unaddressed, 2 single
		/// address, 3 group. It stays 0 until a radio is checked, and while it is 0 no send path
		/// touches the address byte or its label.
		/// </summary>
		private byte AdressStatus;
		/// <summary>
		/// Set to DateTime.Now at the start of each send and logged as the first line of each
		/// sequence.
		/// </summary>
		private DateTime ZeitStempel = new DateTime();
		/// <summary>
		/// Shared frame: byte 0 is set to 42 on every send and byte 3 holds the computed address
		/// byte. dapSend sends this array itself, while the command paths only copy byte 3 out of
		/// it into fresh arrays. Byte 6 is never written, so it stays 0.
		/// </summary>
		private byte[] SendeTelegramm = new byte[7];
		/// <summary>
		/// Holds the last reply from a query command; it is replaced by whatever sendBytes returns,
		/// which may be null.
		/// </summary>
		private byte[] answer = new byte[7];
		/// <summary>
		/// Readable target label such as "Bcast", "Unaddressed", "A5" or "G3" that prefixes log
		/// lines; it starts empty.
		/// </summary>
		private string AdressByteText = "";
		private string SendeText = string.Empty;
		
		public Uc_Dali_DT8(DaliController pController)
		{
			this._controller = pController;
			this.InitializeComponent();
			// The button is created in code, so it gets its text, margin, grid cell (row 12,
			// column 4) and click handler here before it is added to the DT8 grid.
			this._buttonSend.setText(string.Empty);
			this._buttonSend.setMargin(new Thickness(175, 0, 0, 0));
			Grid.SetRow( this._buttonSend, 12);
			Grid.SetColumn( this._buttonSend, 4);
			this._buttonSend.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(this.Dt8CommandSend_Click));
			this.Grid_DT8.Children.Add(this._buttonSend);
			// Only this instance, which is bound to the controller, is placed in the grid (row 10,
			// column 4) and read by dapSend.
			this._dapSlider = new Jalmedex_Slider(this._controller, "  Direct ARC Power", 0, 0, 254);
			Grid.SetRow(this._dapSlider, 10);
			Grid.SetColumn(this._dapSlider, 4);
			this.Grid_DT8.Children.Add(this._dapSlider);
			// English is applied at construction, so it is the text shown until
			// SprachUmschaltungDeutsch is called.
			this.SprachUmschaltungEnglish();
		}

		/// <summary>
		/// The body is empty, so teardown does nothing for this control.
		/// </summary>
		public void destruct()
		{
		}

		public void initialize()
		{
		}

		/// <summary>
		/// Sets the German captions and tooltips. SprachUmschaltungEnglish sets exactly the same
		/// controls, so a control added to one method needs adding to the other.
		/// </summary>
		public void SprachUmschaltungDeutsch()
		{
			this.DT8BroadcastLabel.Content = "Zentral";
			this.DT8AddressLabel.Content = "Adresse";
			this.DT8GroupLabel.Content = "Gruppe";
			this.DT8ColourLabel.Content = "Farb-Temperatur [K]";
			this.DT_CommandLabel.Content = "Kommando/Abfrage";
			this.DT8BroadcastRadio.ToolTip = "Sendet Kommando/Abfrage an ALLE Teilnehmer";
			this.DT8BroadcastComboBox.ToolTip = "Sendet Kommando/Abfrage an ALLE Teilnehmer";
			this.DT8BroadcastLabel.ToolTip = "Sendet Kommando/Abfrage an ALLE Teilnehmer";
			this.DT8AddressRadio.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";
			this.DT8AddressComboBox.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";
			this.DT8AddressLabel.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";
			this.DT8GroupRadio.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";
			this.DT8GroupComboBox.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";
			this.DT8GroupLabel.ToolTip = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";
			this.DT8ColourTextBox.ToolTip = "Eingabe der Farb-Temperatur in Klevin";
			this.DT8ColourLabel.ToolTip = "Eingabe der Farb-Temperatur in Klevin";
			this.DT8CommandComboBox.ToolTip = "Auswahl des DT8-Sonder-Befehls bzw. -Abfrage";
			this.DT_CommandLabel.ToolTip = "Auswahl des DT8-Sonder-Befehls bzw. -Abfrage";
			this._dapSlider.ToolTip = "Aktiviert den eingestellten Helligkeitswert";
			this._buttonSend.ToolTip = "Sendet den ausgewählten Dali-Befehl";
		}

		public void SprachUmschaltungEnglish()
		{
			this.DT8BroadcastLabel.Content = "Broadcast";
			this.DT8AddressLabel.Content = "Address";
			this.DT8GroupLabel.Content = "Group";
			this.DT8ColourLabel.Content = "Colour Temperature [K]";
			this.DT_CommandLabel.Content = "Command/Query";
			this.DT8BroadcastRadio.ToolTip = "Send Command/Query to all devices";
			this.DT8BroadcastComboBox.ToolTip = "Send Command/Query to all devices";
			this.DT8BroadcastLabel.ToolTip = "Send Command/Query to all devices";
			this.DT8AddressRadio.ToolTip = "Send Command/Query to selected address 0...63";
			this.DT8AddressComboBox.ToolTip = "Send Command/Query to selected address 0...63";
			this.DT8AddressLabel.ToolTip = "Send Command/Query to selected address 0...63";
			this.DT8GroupRadio.ToolTip = "Send Command/Query to selected group 0...15";
			this.DT8GroupComboBox.ToolTip = "Send Command/Query to selected group 0...15";
			this.DT8GroupLabel.ToolTip = "Send Command/Query to selected group 0...15";
			this.DT8ColourTextBox.ToolTip = "Input of the Colour Temperature [K]";
			this.DT8ColourLabel.ToolTip = "Input of the Colour Temperature [K]";
			this.DT8CommandComboBox.ToolTip = "Selection of the special DT8-Dali-Command/-Query";
			this.DT_CommandLabel.ToolTip = "Selection of the special DT8-Dali-Command/-Quer";
			this._dapSlider.ToolTip = "Activate adjusted brightness value";
			this._buttonSend.ToolTip = "Send the selected Dali-command";
		}

		/// <summary>
		/// Each radio handler only records the mode; the matching combo box is read later, when a
		/// frame is sent.
		/// </summary>
		private void DT8BroadcastRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.AdressStatus = 1;
		}

		private void DT8AddressRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.AdressStatus = 2;
		}

		private void DT8GroupRadio_Checked(object sender, RoutedEventArgs e)
		{
			this.AdressStatus = 3;
		}

		/// <summary>
		/// Sends a direct arc power frame. The address byte has its lowest bit clear and byte 4
		/// carries the slider level. Broadcast gives 254 and unaddressed gives 252. Address 5 gives
		/// 5*2 = 10, and group 3 gives (3+64)*2 = 134.
		/// </summary>
		public void dapSend()
		{
			this.ZeitStempel = DateTime.Now;
			this.SendeTelegramm[0] = 42;
			this.SendeTelegramm[1] = 0;
			this.SendeTelegramm[2] = 0;
			if ((int)this.AdressStatus == 1)
			{
				// A broadcast combo box index other than 0 or 1 leaves byte 3 and the label from
				// the previous send.
				if (this.DT8BroadcastComboBox.SelectedIndex == 0)
				{
					this.SendeTelegramm[3] = byte.MaxValue - 1;
					this.AdressByteText = Convert.ToString("Bcast");
				}
				else if (this.DT8BroadcastComboBox.SelectedIndex == 1)
				{
					this.SendeTelegramm[3] = 252;
					this.AdressByteText = Convert.ToString("Unaddressed");
				}
			}
			else if ((int)this.AdressStatus == 2)
			{
				this.SendeTelegramm[3] = (byte)this.DT8AddressComboBox.SelectedIndex;
				// Address n from 0..63 becomes 2n, at most 126, so it fits a byte without
				// wrapping.
				this.SendeTelegramm[3] = (byte)((int)this.SendeTelegramm[3] * 2);
				this.AdressByteText = Convert.ToString("A" + this.DT8AddressComboBox.SelectedIndex);
			}
			else if ((int)this.AdressStatus == 3)
			{
				this.SendeTelegramm[3] = (byte)this.DT8GroupComboBox.SelectedIndex;
				// Groups 0..15 map to 128..158: adding 64 before doubling sets the top bit, which
				// keeps group bytes apart from single-address bytes.
				this.SendeTelegramm[3] = (byte)(((int)this.SendeTelegramm[3] + 64) * 2);
				this.AdressByteText = Convert.ToString("G" + this.DT8GroupComboBox.SelectedIndex);
			}
			this.SendeTelegramm[4] = Convert.ToByte(this._dapSlider.getValue());
			this.SendeTelegramm[5] = 0;
			// Produces log text such as "A5 DAP 200"; the timestamp goes out as a separate line
			// just before it.
			this.SendeText = Convert.ToString(this.AdressByteText.Trim() + " DAP " + this._dapSlider.getValue());
			this._controller.log(Convert.ToString(this.ZeitStempel));
			this._controller.log(this.SendeText);
			// The whole shared array is sent, including byte 5 cleared above and byte 6, which
			// stays 0.
			this._controller.sendBytes(this.SendeTelegramm);
		}

		/// <summary>
		/// Runs the DT8 command picked in DT8CommandComboBox. It first writes the command form of
		/// the address byte, with the lowest bit set, into SendeTelegramm[3]. Each case then builds
		/// its own frame, sends the enable-device-type frame (193 with data 8) and sends the
		/// addressed command with that byte.
		/// </summary>
		private void Dt8CommandSend_Click(object sender, EventArgs e)
		{
			this.ZeitStempel = DateTime.Now;
			this.SendeTelegramm[0] = 42;
			this.SendeTelegramm[1] = 0;
			// Same mapping as dapSend plus one: broadcast 255, unaddressed 253, address 5 gives 11
			// and group 3 gives 135.
			if ((int)this.AdressStatus == 1)
			{
				if (this.DT8BroadcastComboBox.SelectedIndex == 0)
				{
					this.SendeTelegramm[3] = byte.MaxValue;
					this.AdressByteText = Convert.ToString("Bcast");
				}
				else if (this.DT8BroadcastComboBox.SelectedIndex == 1)
				{
					this.SendeTelegramm[3] = 253;
					this.AdressByteText = Convert.ToString("Unaddressed");
				}
			}
			else if ((int)this.AdressStatus == 2)
			{
				this.SendeTelegramm[3] = (byte)this.DT8AddressComboBox.SelectedIndex;
				this.SendeTelegramm[3] = (byte)((int)this.SendeTelegramm[3] * 2 + 1);
				this.AdressByteText = Convert.ToString("A" + this.DT8AddressComboBox.SelectedIndex);
			}
			else if ((int)this.AdressStatus == 3)
			{
				this.SendeTelegramm[3] = (byte)(((int)(byte)this.DT8GroupComboBox.SelectedIndex + 64) * 2 + 1);
				this.AdressByteText = Convert.ToString("G" + this.DT8GroupComboBox.SelectedIndex);
			}
			// An index outside 0..10, such as -1 when nothing is selected, matches no case; the
			// handler then only unlocks the button.
			switch (this.DT8CommandComboBox.SelectedIndex)
			{
			case 0:
				byte[] send1 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send1[3] = 193;
				send1[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				// The enable frame is sent immediately before the addressed command because, in
				// DALI, enabling device type 8 applies only to the next command. Putting another
				// frame between the two would lose it.
				this._controller.sendBytes(send1);
				send1[3] = this.SendeTelegramm[3];
				send1[4] = 226;
				this._controller.log(this.AdressByteText + " Activate");
				this._controller.sendBytes(send1);
				break;
			case 1:
				double kelvin;
				// Unparsable text or a value below 16 K leaves the switch with nothing sent or
				// logged. The limit keeps the high byte in range: 16 K gives 62500 mirek, which
				// has a high byte of 244.
				if (!double.TryParse(this.DT8ColourTextBox.Text, out kelvin) || kelvin < 16.0)
					break;
				// Converts kelvin to mirek (1,000,000 / K, rounded) and splits it into two bytes.
				// Example: 2700 K gives 370.37, rounded to 370, so the high byte is 1 and the low
				// byte is 114.
				double mirek = Math.Round(1000000.0 / kelvin);
				byte mirekHigh = Convert.ToByte(Math.Floor(mirek / 256.0));
				byte mirekLow = Convert.ToByte(mirek % 256.0);
				byte[] send2 = { 42, 0, 0, 195, mirekHigh, 0, (byte) 0};
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("DTR1 " + Convert.ToString(mirekHigh));
				// The high byte goes to DTR1 (195) and the low byte to DTR0 (163) before the set
				// command (231), which takes its value from those registers.
				this._controller.sendBytes(send2);
				send2[3] = 163;
				send2[4] = mirekLow;
				this._controller.log("DTR0 " + Convert.ToString(mirekLow));
				this._controller.sendBytes(send2);
				send2[3] = 193;
				send2[4] = 8;
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send2);
				send2[3] = this.SendeTelegramm[3];
				send2[4] = 231;
				// This case does not follow with Activate (226). Case 0 or the Return key path
				// sends that command.
				this._controller.log(this.AdressByteText + " Set temp. Colour Tc");
				this._controller.sendBytes(send2);
				break;
			case 2:
				byte[] send3 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send3[3] = 193;
				send3[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send3);
				send3[3] = this.SendeTelegramm[3];
				send3[4] = 232;
				this._controller.log(this.AdressByteText + " Tc Step Cooler");
				this._controller.sendBytes(send3);
				break;
			case 3:
				byte[] send4 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send4[3] = 193;
				send4[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send4);
				send4[3] = this.SendeTelegramm[3];
				send4[4] = 233;
				this._controller.log(this.AdressByteText + " Tc Step Warmer");
				this._controller.sendBytes(send4);
				break;
			case 4:
				byte[] send5 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send5[3] = 193;
				send5[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send5);
				send5[3] = this.SendeTelegramm[3];
				send5[4] = 238;
				this._controller.log(this.AdressByteText + " Copy Report to Temp.");
				this._controller.sendBytes(send5);
				break;
			case 5:
				byte[] send6 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send6[3] = 193;
				send6[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send6);
				// Byte 2 is set to 1 only for the two store commands, cases 5 and 6; every other
				// frame leaves it 0.
				send6[2] = 1;
				send6[3] = this.SendeTelegramm[3];
				send6[4] = 242;
				this._controller.log(this.AdressByteText + " Store Colour Temp. Limit");
				this._controller.sendBytes(send6);
				break;
			case 6:
				byte[] send7 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send7[3] = 193;
				send7[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send7);
				send7[2] = 1;
				send7[3] = this.SendeTelegramm[3];
				send7[4] = 243;
				this._controller.log(this.AdressByteText + " Store Gear Feat./Status");
				this._controller.sendBytes(send7);
				break;
			case 7:
				byte[] send8 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send8[3] = 193;
				send8[4] = 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send8);
				send8[3] = this.SendeTelegramm[3];
				send8[4] = 247;
				this._controller.log(this.AdressByteText + " Query Gear Feat./Status");
				// The reply is logged only when sendBytes returns an array whose bytes 1 and 2 are
				// 2 and 1; byte 3 is then written as "answer: n". A null or any other reply logs
				// nothing further.
				this.answer = this._controller.sendBytes(send8);
				if (this.answer != null && (int)this.answer[1] == 2 && (int)this.answer[2] == 1)
				{
					this._controller.log(Convert.ToString("answer: " + this.answer[3]));
					break;
				}
				break;
			case 8:
				byte[] send9 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send9[3] = (byte) 193;
				send9[4] = (byte) 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send9);
				send9[3] = this.SendeTelegramm[3];
				send9[4] = 248;
				this._controller.log(this.AdressByteText + " Query Colour Status");
				// Same reply check and logging as case 7.
				this.answer = this._controller.sendBytes(send9);
				if (this.answer != null && (int)this.answer[1] == 2 && (int)this.answer[2] == 1)
				{
					this._controller.log(Convert.ToString("answer: " + this.answer[3]));
					break;
				}
				break;
			case 9:
				byte[] send10 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send10[3] = (byte) 193;
				send10[4] = (byte) 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send10);
				send10[3] = this.SendeTelegramm[3];
				send10[4] = 249;
				this._controller.log(this.AdressByteText + " Query Colour Type Feat.");
				this.answer = this._controller.sendBytes(send10);
				if (this.answer != null && (int)this.answer[1] == 2 && (int)this.answer[2] == 1)
				{
					this._controller.log(Convert.ToString("answer: " + this.answer[3]));
					break;
				}
				break;
			case 10:
				byte[] send11 = new byte[7] { 42, 0, 0, 0, 0, 0, 0 };
				send11[3] = (byte) 193;
				send11[4] = (byte) 8;
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send11);
				send11[3] = this.SendeTelegramm[3];
				send11[4] = 250;
				this._controller.log(this.AdressByteText + " Query Colour Value");
				this.answer = this._controller.sendBytes(send11);
				if (this.answer != null && (int)this.answer[1] == 2 && (int)this.answer[2] == 1)
				{
					this._controller.log(Convert.ToString("answer: " + this.answer[3]));
					break;
				}
				break;
			}
			// Reached after every case, including the early break in case 1, so the button is
			// released even when nothing was sent.
			this._buttonSend.unlockButtonState();
		}

		/// <summary>
		/// Rejects a text input only when every character in it is a non-digit. For example, "a" is
		/// rejected, while "5" and "5a" are accepted.
		/// </summary>
		private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
		{
			e.Handled = new System.Text.RegularExpressions.Regex("^[^0-9]+$").IsMatch(e.Text);
		}

		/// <summary>
		/// Pressing Return in the colour box sends the full sequence in one step: DTR1, DTR0,
		/// enable, set temperature, then enable again and Activate (226). Other keys do nothing.
		/// </summary>
		private void DT8ColourTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				this.ZeitStempel = DateTime.Now;
				this.SendeTelegramm[0] = 42;
				this.SendeTelegramm[1] = 0;
				if ((int)this.AdressStatus == 1)
				{
					if (this.DT8BroadcastComboBox.SelectedIndex == 0)
					{
						this.SendeTelegramm[3] = byte.MaxValue;
						this.AdressByteText = Convert.ToString("Bcast");
					}
					else if (this.DT8BroadcastComboBox.SelectedIndex == 1)
					{
						this.SendeTelegramm[3] = 253;
						this.AdressByteText = Convert.ToString("Unaddressed");
					}
				}
				else if ((int)this.AdressStatus == 2)
				{
					this.SendeTelegramm[3] = (byte)this.DT8AddressComboBox.SelectedIndex;
					this.SendeTelegramm[3] = (byte)((int)this.SendeTelegramm[3] * 2 + 1);
					this.AdressByteText = Convert.ToString("A" + this.DT8AddressComboBox.SelectedIndex);
				}
				else if ((int)this.AdressStatus == 3)
				{
					this.SendeTelegramm[3] = (byte)(((int)(byte)this.DT8GroupComboBox.SelectedIndex + 64) * 2 + 1);
					this.AdressByteText = Convert.ToString("G" + this.DT8GroupComboBox.SelectedIndex);
				}
				double kelvin;
				// The address byte, label and timestamp are already updated before this check. An
				// invalid entry therefore returns with those fields changed but with nothing sent
				// or logged.
				if (!double.TryParse(this.DT8ColourTextBox.Text, out kelvin) || kelvin < 16.0)
					return;
				double mirek = Math.Round(1000000.0 / kelvin);
				byte mirekHigh = Convert.ToByte(Math.Floor(mirek / 256.0));
				byte mirekLow = Convert.ToByte(mirek % 256.0);
				byte[] send = new byte[7] { 42, 0, 0, 195, mirekHigh, 0, 0 };
				this._controller.log(Convert.ToString(this.ZeitStempel));
				this._controller.log("DTR1 " + Convert.ToString(mirekHigh));
				this._controller.sendBytes(send);
				send[3] = 163;
				send[4] = mirekLow;
				this._controller.log("DTR0 " + Convert.ToString(mirekLow));
				this._controller.sendBytes(send);
				send[3] = 193;
				send[4] = 8;
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send);
				send[3] = this.SendeTelegramm[3];
				send[4] = 231;
				this._controller.log(this.AdressByteText + " Set temp. Colour Tc");
				this._controller.sendBytes(send);
				// A second enable frame is needed because each enable covers only the next
				// command, which here is Activate.
				send[3] = 193;
				send[4] = 8;
				this._controller.log("Enable Device Type 8");
				this._controller.sendBytes(send);
				send[3] = this.SendeTelegramm[3];
				send[4] = 226;
				this._controller.log(this.AdressByteText + " Activate");
				this._controller.sendBytes(send);
			}
		}

		private delegate void dispatcherCallback(EcgProject pProject);
	}
}
