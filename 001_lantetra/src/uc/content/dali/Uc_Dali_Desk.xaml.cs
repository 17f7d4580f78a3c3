/*
 * Builds and sends DALI frames by hand through a DaliController. Radio buttons pick broadcast, a
 * single short address or a group, combo boxes pick the target, a DTR value and a command, and a
 * slider supplies a direct arc power level. dapSend and DeskCommandSend_Click both fill the shared
 * seven-byte SendeTelegramm buffer, log a timestamp and readable text through the controller, and
 * hand the buffer to SendeDaten, which stores the controller's reply in answer. Commands that need
 * a data value call SendeDtr first, which sends its own DTR frame before the main frame goes out.
 * After a query, selected replies are split into bits by AntwortBerechnung and logged, and two
 * language methods swap every label and tooltip between German and English.
 */
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using lantetra.uc.button;
using lantetra.uc.uielement;
using System;
using System.Windows;
using System.Windows.Controls;

namespace lantetra.uc.content.dali
{
  public partial class Uc_Dali_Desk : UserControl, IDestructable, IInitializable, IDapSend, ISprachUmschaltungDeutsch, 
                                                                                             ISprachUmschaltungEnglish
  {
    /// <summary>
    /// Sends every frame and writes every log line of this control. Every send and log path depends
    /// on it, so the constructor assigns it before anything else.
    /// </summary>
    private DaliController                       _controller = null;


    /// <summary>
    /// Placeholder built without a controller. The constructor replaces it with a slider built from
    /// _controller, and only that second instance is placed in the grid and read by dapSend. The
    /// range 0 to 254 keeps the level inside one byte for SendeTelegramm[4].
    /// </summary>
    private Jalmedex_Slider                       _dapSlider  = new Jalmedex_Slider(null, "  Direct ARC Power", 0, 0, 254);
    /// <summary>
    /// Created by the field initializer before the constructor body runs, so the constructor can
    /// configure it and place it in the grid after InitializeComponent.
    /// </summary>
    private ButtonExeliqo                        _buttonSend = new ButtonLiveTest() { HorizontalAlignment = HorizontalAlignment.Left };

    /// <summary>
    /// Time of the current send, set at the start of dapSend and of the click handler. SendeDtr
    /// logs the same value, so a DTR frame's log entry carries the time of the click that caused
    /// it.
    /// </summary>
    private System.DateTime ZeitStempel = new System.DateTime();
    /// <summary>
    /// Frame buffer shared by dapSend, DeskCommandSend_Click and SendeDaten. Byte 0 is always 0x2A
    /// and byte 1 always 0x00. Byte 2 is 0x00 or 0x01, byte 3 is the address byte, byte 4 is the
    /// level or opcode, and byte 5 is cleared. Byte 6 is never written here and stays zero. Because
    /// the buffer is reused across sends, any byte a path does not write keeps its value from the
    /// previous send.
    /// </summary>
    private Byte[] SendeTelegramm = new Byte[7];
    /// <summary>
    /// Reply of the last SendeDaten call, replaced by whatever sendBytes returns. The decoding in
    /// the click handler reads indexes 1 to 3, so a decoded reply has at least four bytes.
    /// </summary>
    private Byte[] answer = new Byte[7];
    /// <summary>
    /// Bits of answer[3] as filled by AntwortBerechnung, most significant first: index 0 holds bit
    /// 7 and index 7 holds bit 0. Each slot holds only 0 or 1.
    /// </summary>
    private Byte[] DualDarstellung = new Byte[8];
    /// <summary>
    /// Target mode set by the radio handlers: 1 is broadcast, 2 is a single address, 3 is a group.
    /// It stays 0 until a radio is checked. While it is 0, no address branch runs and byte 3 keeps
    /// its previous value.
    /// </summary>
    private Byte AdressStatus;

    /// <summary>
    /// Readable target and command parts of the log text. Like the buffer, each keeps its previous
    /// value when a branch does not set it.
    /// </summary>
    private string AdressByteText = "";
    private string OptoByteText = "";
    /// <summary>
    /// Text of the current log entry. SendeDtr sets it for its own entry, and the calling method
    /// then overwrites it with the command's text.
    /// </summary>
    private string SendeText = string.Empty;

    private delegate void dispatcherCallback(EcgProject pProject);

    /// <summary>
    /// Takes the controller first because the replacement slider is built from it.
    /// InitializeComponent must run before Grid_Desk and the named labels are touched.
    /// </summary>
    public Uc_Dali_Desk(DaliController pController)
    {
      _controller = pController;

      // Creates the controls named in XAML (Grid_Desk, the labels, radios and combo boxes), which
      // every statement below and every handler uses.
      InitializeComponent();

      //---------------- Direct Arc Power----------------
      _dapSlider = new Jalmedex_Slider(_controller, "  Direct ARC Power", 0, 0, 254);
      // Row 10, column 4 of the desk grid; the send button goes two rows lower in the same column.
      Grid.SetRow   (_dapSlider, 10);
      Grid.SetColumn(_dapSlider, 4);

      // Only this instance becomes visible, and it supplies the level read by dapSend.
      Grid_Desk.Children.Add(_dapSlider);

      //---------------- Send-Button---------------------
      _buttonSend.setText(String.Empty);
      // The 175 left margin moves the left-aligned button inside column 4, away from the column's
      // left edge.
      _buttonSend.setMargin(new Thickness(175, 0, 0, 0));

      // Row 12, same column 4 as the slider.
      Grid.SetRow   (_buttonSend, 12);
      Grid.SetColumn(_buttonSend,  4);

      // A click runs DeskCommandSend_Click, which builds, sends and decodes the selected command,
      // then unlocks this button.
      _buttonSend.assignButtonClickEventHandler(DeskCommandSend_Click);

      Grid_Desk.Children.Add(_buttonSend);

      // English texts are applied last because SprachUmschaltungEnglish also sets the tooltips of
      // _dapSlider and _buttonSend, which must already be created and placed.
      SprachUmschaltungEnglish();
    }

    /// <summary>
    /// Nothing is released or stopped here.
    /// </summary>
    public void destruct()
    {
    }

    /// <summary>
    /// No setup is done here; all setup happens in the constructor.
    /// </summary>
    public void initialize()
    {
    }

    /// <summary>
    /// Sets the German texts. It writes exactly the same labels and tooltips as
    /// SprachUmschaltungEnglish, so switching in either direction replaces every text the other
    /// method set.
    /// </summary>
    public void SprachUmschaltungDeutsch()
    {
      DeskBroadcastLabel.Content   = "Broadcast";
      DeskAddressLabel.Content     = "Adresse";
      DeskGroupLabel.Content       = "Gruppe";
      DeskDtrLabel.Content         = "Parameter-Wert DTR";
      DeskCommandLabel.Content     = "Kommando/Abfrage";

      // The radio, combo box and label of each target row all share one tooltip, so hovering
      // anywhere on the row shows the same hint.
      DeskBroadcastRadio.ToolTip   = "Sendet Kommando/Abfrage an ALLE Teilnehmer";
      DeskBroadcastComboBox.ToolTip= "Sendet Kommando/Abfrage an ALLE Teilnehmer";
      DeskBroadcastLabel.ToolTip   = "Sendet Kommando/Abfrage an ALLE Teilnehmer";

      // The stated range 0...63 matches the highest single address encoded in the send methods.
      DeskAddressRadio.ToolTip     = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";
      DeskAddressComboBox.ToolTip  = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";
      DeskAddressLabel.ToolTip     = "Sendet Kommando/Abfrage an die ausgewählte Adresse 0...63";

      DeskGroupRadio.ToolTip       = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";
      DeskGroupComboBox.ToolTip    = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";
      DeskGroupLabel.ToolTip       = "Sendet Kommando/Abfrage an die ausgewählte Gruppe 0...15";

      DeskDTRComboBox.ToolTip      = "Auswahl des Wertes bzw. Dali-Parameters 0...255";
      DeskDtrLabel.ToolTip         = "Auswahl des Wertes bzw. Dali-Parameters 0...255";
      DeskCommandComboBox.ToolTip  = "Auswahl des Dali-Befehls bzw. -Abfrage";
      DeskCommandLabel.ToolTip     = "Auswahl des Dali-Befehls bzw. -Abfrage";

      // The slider and button are not in XAML, so their tooltips are set on the fields directly.
      _dapSlider.ToolTip            = "Aktiviert den eingestellten Helligkeitswert";
      _buttonSend.ToolTip           = "Sendet den ausgewählten Dali-Befehl";
    }

    /// <summary>
    /// English counterpart of SprachUmschaltungDeutsch; the constructor calls it so the panel
    /// starts in English.
    /// </summary>
    public void SprachUmschaltungEnglish()
    {
      // The broadcast label reads the same in both languages.
      DeskBroadcastLabel.Content   = "Broadcast";
      DeskAddressLabel.Content     = "Address";
      DeskGroupLabel.Content       = "Group";
      DeskDtrLabel.Content         = "Parameter-Value DTR";
      DeskCommandLabel.Content     = "Command/Query";

      DeskBroadcastRadio.ToolTip   = "Send Command/Query to all devices";
      DeskBroadcastComboBox.ToolTip= "Send Command/Query to all devices";
      DeskBroadcastLabel.ToolTip   = "Send Command/Query to all devices";

      DeskAddressRadio.ToolTip     = "Send Command/Query to selected address 0...63";
      DeskAddressComboBox.ToolTip  = "Send Command/Query to selected address 0...63";
      DeskAddressLabel.ToolTip     = "Send Command/Query to selected address 0...63";

      DeskGroupRadio.ToolTip       = "Send Command/Query to selected group 0...15";
      DeskGroupComboBox.ToolTip    = "Send Command/Query to selected group 0...15";
      DeskGroupLabel.ToolTip       = "Send Command/Query to selected group 0...15";

      // Unlike the German tooltip, this text gives no 0...255 range.
      DeskDTRComboBox.ToolTip      = "Selection of the value/Dali-parameter";
      DeskDtrLabel.ToolTip         = "Selection of the value/Dali-parameter";
      DeskCommandComboBox.ToolTip  = "Selection of the Dali-Command/-Query";
      DeskCommandLabel.ToolTip     = "Selection of the Dali-Command/-Query";

      _dapSlider.ToolTip            = "Activate adjusted brightness value";
      _buttonSend.ToolTip           = "Send the selected Dali-command";
    }

    //------------------------------------ Code ------------------------------------------------
    private void DeskBroadcastRadio_Checked(object sender, RoutedEventArgs e) { AdressStatus = 1; }
    /// <summary>
    /// These three Checked handlers are the only writers of AdressStatus: 1 from the broadcast
    /// radio, 2 from this one, 3 from the group radio. Unchecking does not reset it, so the value
    /// always reflects the last radio checked.
    /// </summary>
    private void DeskAddressRadio_Checked(object sender, RoutedEventArgs e) { AdressStatus = 2; }
    private void DeskGroupRadio_Checked(object sender, RoutedEventArgs e) { AdressStatus = 3; }

    private void ButtonLiveTest_Loaded(object sender, RoutedEventArgs e)
    {
      // The cast throws InvalidCastException if this handler is attached to anything other than a
      // ButtonLiveTest.
      ButtonLiveTest DaliButton = (ButtonLiveTest)sender;

    }

    /// <summary>
    /// Builds and sends a direct arc power frame. Every address byte here ends in a 0 bit, which in
    /// DALI addressing marks byte 4 as a level rather than an opcode. The level comes from the
    /// slider. Unlike the click handler, this path neither unlocks the send button nor decodes a
    /// reply.
    /// </summary>
    public void dapSend()
    {

      // Stamped before any logging, so both log lines of this send share one time.
      ZeitStempel = System.DateTime.Now;

      // Byte 2 is always 0x00 on this path, and byte 3 is set below from AdressStatus.
      SendeTelegramm[0] = 0x2A;
      SendeTelegramm[1] = 0x00;
      SendeTelegramm[2] = 0x00;

      // Every address value on this path is even; the click handler uses the same values plus one.
      if (AdressStatus == 1)
      {
        // Combo index 0 gives 0xFE and index 1 gives 0xFC. Any other index leaves byte 3 and
        // AdressByteText from the previous send.
        if (DeskBroadcastComboBox.SelectedIndex == 0)
        {
          SendeTelegramm[3] = 0xFE;
          AdressByteText = Convert.ToString("Bcast");
        }
        else if (DeskBroadcastComboBox.SelectedIndex == 1)
        {
          SendeTelegramm[3] = 0xFC;
          AdressByteText = Convert.ToString("Unaddressed");
        }
      }
      else if (AdressStatus == 2)
      {
        // The address index is shifted left by one with the low bit 0. Address 10 gives 20 (0x14),
        // and the highest address, 63, gives 126 (0x7E).
        SendeTelegramm[3] = (Byte)DeskAddressComboBox.SelectedIndex;
        SendeTelegramm[3] = (Byte)(SendeTelegramm[3] * 2);
        AdressByteText = Convert.ToString("A" + DeskAddressComboBox.SelectedIndex);
      }
      else if (AdressStatus == 3)
      {
        // The group index is offset by 0x40 and then shifted. Group 3 gives (3 + 64) * 2 = 134
        // (0x86) and group 15 gives 158 (0x9E), so group bytes start at 0x80 and never overlap
        // single-address bytes.
        SendeTelegramm[3] = (Byte)DeskGroupComboBox.SelectedIndex;
        SendeTelegramm[3] = (Byte)((SendeTelegramm[3] + 0x40) * 2);
        AdressByteText = Convert.ToString("G" + DeskGroupComboBox.SelectedIndex);
      }
      // Convert.ToByte throws OverflowException outside 0 to 255. The slider was created with a
      // range of 0 to 254, which keeps its value inside that.
      SendeTelegramm[4] = Convert.ToByte(_dapSlider.getValue());
      SendeTelegramm[5] = 0x00;

      // Produces log text such as "A10 DAP 128"; Trim drops any spaces around the target part.
      SendeText = Convert.ToString(AdressByteText.Trim() + " DAP " + _dapSlider.getValue());
      // The timestamp is logged on its own line before the text.
      _controller.log(Convert.ToString(ZeitStempel));
      _controller.log(SendeText);

      // The reply lands in answer but is not inspected on this path.
      SendeDaten();
    }


    /// <summary>
    /// Builds the frame for the command chosen in DeskCommandComboBox, sends a DTR frame first
    /// where the command needs one, and then sends the frame. It decodes the reply for a few
    /// queries and logs the result. The combo index maps straight to the case labels, so reordering
    /// or inserting combo items changes which opcode every later item sends.
    /// </summary>
    private void DeskCommandSend_Click(object sender, System.EventArgs e)
    {

      // Stamped first, so SendeDtr, called from inside the switch, logs the same time as the
      // command.
      ZeitStempel = System.DateTime.Now;

      // Byte 2 is set per command inside the switch rather than here.
      SendeTelegramm[0] = 0x2A;
      SendeTelegramm[1] = 0x00;

      // Same target selection as dapSend, but each address byte ends in a 1 bit, marking byte 4 as
      // a command opcode. Broadcast becomes 0xFF and unaddressed becomes 0xFD.
      if (AdressStatus == 1)
      {
        if (DeskBroadcastComboBox.SelectedIndex == 0)
        {
          SendeTelegramm[3] = 0xFF;
          AdressByteText = Convert.ToString("Bcast");
        }
        else if (DeskBroadcastComboBox.SelectedIndex == 1)
        {
          SendeTelegramm[3] = 0xFD;
          AdressByteText = Convert.ToString("Unaddressed");
        }
      }
      else if (AdressStatus == 2)
      {
        // Address 10 gives 10 * 2 + 1 = 21 (0x15), and address 63 gives 127 (0x7F).
        SendeTelegramm[3] = (Byte)DeskAddressComboBox.SelectedIndex;
        SendeTelegramm[3] = (Byte)((SendeTelegramm[3] * 2) + 1);
        AdressByteText = Convert.ToString("A" + DeskAddressComboBox.SelectedIndex);
      }
      else if (AdressStatus == 3)
      {
        // Group 3 gives (3 + 64) * 2 + 1 = 135 (0x87). The arithmetic runs on int and is cast once
        // at the end; the result matches the two-step form in dapSend.
        SendeTelegramm[3] = (Byte)((DeskGroupComboBox.SelectedIndex + 0x40) * 2 + 1);
        AdressByteText = Convert.ToString("G" + DeskGroupComboBox.SelectedIndex);
      }

      // Clearing byte 4 before the switch matters for the DTR cases. SendeDtr runs while byte 4
      // holds 0x00, so an opcode 0x80 left by a previous Set Short Address cannot select the
      // doubled DTR encoding. The clear also leaves byte 4 at 0x00 when no case matches.
      SendeTelegramm[4] = 0x00;

      // Each case sets byte 2, writes the opcode into byte 4 and sets OptoByteText. Cases 0 to 26
      // and 106 to 157 set byte 2 to 0x00; cases 27 to 105 set it to 0x01. An index with no case,
      // such as -1 when nothing is selected, leaves byte 2 and OptoByteText from the previous
      // send.
      switch (DeskCommandComboBox.SelectedIndex)
      {
        case 0: //Standard Befehle
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x00; OptoByteText = " Off";                                  break;
        case 1:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x01; OptoByteText = " Up";                                   break;
        case 2:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x02; OptoByteText = " Down";                                 break;
        case 3:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x03; OptoByteText = " Step Up";                             break;
        case 4:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x04; OptoByteText = " Step Down";                            break;
        case 5:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x05; OptoByteText = " Recall Max Level";                     break;
        case 6:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x06; OptoByteText = " Recall Min Level";                     break;
        case 7:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x07; OptoByteText = " Step Down & Off";                      break;
        case 8:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x08; OptoByteText = " On & Step Up";                         break;
        case 9:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x09; OptoByteText = " Enable DAPC Sequence";                 break;
        case 10:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x0A; OptoByteText = " Go to last active Level";              break;
        case 11:
          // Scene recalls in cases 11 to 26 use opcode 0x10 plus the scene number, so scene 10
          // gives 0x1A. Opcodes 0x0B to 0x0F are not offered.
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x10; OptoByteText = " Go to Scene 0";                        break;
        case 12:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x11; OptoByteText = " Go to Scene 1";                        break;
        case 13:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x12; OptoByteText = " Go to Scene 2";                        break;
        case 14:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x13; OptoByteText = " Go to Scene 3";                        break;
        case 15:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x14; OptoByteText = " Go to Scene 4";                        break;
        case 16:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x15; OptoByteText = " Go to Scene 5";                        break;
        case 17:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x16; OptoByteText = " Go to Scene 6";                        break;
        case 18:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x17; OptoByteText = " Go to Scene 7";                        break;
        case 19:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x18; OptoByteText = " Go to Scene 8";                        break;
        case 20:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x19; OptoByteText = " Go to Scene 9";                        break;
        case 21:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1A; OptoByteText = " Go to Scene 10";                       break;
        case 22:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1B; OptoByteText = " Go to Scene 11";                       break;
        case 23:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1C; OptoByteText = " Go to Scene 12";                       break;
        case 24:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1D; OptoByteText = " Go to Scene 13";                       break;
        case 25:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1E; OptoByteText = " Go to Scene 14";                       break;
        case 26:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x1F; OptoByteText = " Go to Scene 15";                       break;
        case 27:
          // From here through case 105, byte 2 is 0x01, which also makes the log repeat SendeText
          // after the switch.
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x20; OptoByteText = " Reset";                                break;
        case 28:
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x21; OptoByteText = " Store actual Level in DTR";            break;
        case 29:
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x22; OptoByteText = " Save persistant Variables";            break;
        case 30:
          // Cases that call SendeDtr send the DTR frame at once, carrying the DTR combo index
          // unchanged, because byte 4 is still 0x00 at that point. The command frame follows after
          // the switch, so on every such click the DTR frame goes out first.
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x23; OptoByteText = " Set Operating Mode";                                             break;          
        case 31:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x24; OptoByteText = " Reset Memory Bank";                                              break;
        case 32:
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x25; OptoByteText = " Identify Device";                      break;
        case 33:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2A; OptoByteText = " Set Max Level";                                                  break;
        case 34:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2B; OptoByteText = " Set Min Level";                                                  break;
        case 35:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2C; OptoByteText = " Set System Failure Level";                                       break;
        case 36:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2D; OptoByteText = " Set Power On Level";                                             break;
        case 37:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2E; OptoByteText = " Set Fade Time";                                                  break;
        case 38:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x2F; OptoByteText = " Set Fade Rate";                                                  break;
        case 39:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x30; OptoByteText = " Set Extended Fade Time";                                         break;
        case 40:
          SendeTelegramm[2] = 0x01; SendeDtr();
          // Set Scene n uses opcode 0x40 plus n, with the level taken from the DTR frame sent just
          // before. Set Scene 12 gives 0x4C.
          SendeTelegramm[4] = 0x40; OptoByteText = " Set Scene 0";                                                    break;
        case 41:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x41; OptoByteText = " Set Scene 1";                                                    break;
        case 42:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x42; OptoByteText = " Set Scene 2";                                                    break;
        case 43:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x43; OptoByteText = " Set Scene 3";                                                    break;
        case 44:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x44; OptoByteText = " Set Scene 4";                                                    break;
        case 45:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x45; OptoByteText = " Set Scene 5";                                                    break;
        case 46:
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x46; OptoByteText = " Set Scene 6";                                                    break;
       case 47:                                                                                                    
          SendeTelegramm[2] = 0x01; SendeDtr();
          SendeTelegramm[4] = 0x47; OptoByteText = " Set Scene 7";                                                    break;
       case 48:                                                                                                       
          SendeTelegramm[2] = 0x01; SendeDtr();                                                                      
          SendeTelegramm[4] = 0x48; OptoByteText = " Set Scene 8";                                                    break;
       case 49:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                       
         SendeTelegramm[4] = 0x49; OptoByteText = " Set Scene 9";                                                     break;
       case 50:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4A; OptoByteText = " Set Scene 10";                                                    break;
       case 51:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4B; OptoByteText = " Set Scene 11";                                                    break;
       case 52:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4C; OptoByteText = " Set Scene 12";                                                    break;
       case 53:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4D; OptoByteText = " Set Scene 13";                                                    break;
       case 54:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4E; OptoByteText = " Set Scene 14";                                                    break;
       case 55:                                                                                                       
         SendeTelegramm[2] = 0x01; SendeDtr();                                                                        
         SendeTelegramm[4] = 0x4F; OptoByteText = " Set Scene 15";                                                    break;
       case 56:
         // Remove from Scene n uses 0x50 plus n and sends no DTR frame.
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x50; OptoByteText = " Remove from Scene 0";                  break;
       case 57:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x51; OptoByteText = " Remove from Scene 1";                  break;
       case 58:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x52; OptoByteText = " Remove from Scene 2";                  break;
       case 59:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x53; OptoByteText = " Remove from Scene 3";                  break;
       case 60:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x54; OptoByteText = " Remove from Scene 4";                  break;
       case 61:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x55; OptoByteText = " Remove from Scene 5";                  break;
       case 62:
         SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x56; OptoByteText = " Remove from Scene 6";                  break;
       case 63:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x57; OptoByteText = " Remove from Scene 7";                 break;
       case 64:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x58; OptoByteText = " Remove from Scene 8";                 break;
       case 65:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x59; OptoByteText = " Remove from Scene 9";                 break;
       case 66:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5A; OptoByteText = " Remove from Scene 10";                break;
       case 67:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5B; OptoByteText = " Remove from Scene 11";                break;
       case 68:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5C; OptoByteText = " Remove from Scene 12";                break;
       case 69:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5D; OptoByteText = " Remove from Scene 13";                break;
       case 70:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5E; OptoByteText = " Remove from Scene 14";                break;
       case 71:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x5F; OptoByteText = " Remove from Scene 15";                break;
       case 72:
          // Add to Group n uses 0x60 plus n, and Remove From Group n below uses 0x70 plus n. Group
          // 10 gives 0x6A and 0x7A.
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x60; OptoByteText = " Add to Group 0";                      break;
       case 73:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x61; OptoByteText = " Add to Group 1";                      break;
       case 74:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x62; OptoByteText = " Add to Group 2";                      break;
       case 75:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x63; OptoByteText = " Add to Group 3";                      break;
       case 76:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x64; OptoByteText = " Add to Group 4";                      break;
       case 77:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x65; OptoByteText = " Add to Group 5";                      break;
       case 78:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x66; OptoByteText = " Add to Group 6";                      break;
       case 79:                                                                                                   
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x67; OptoByteText = " Add to Group 7";                      break;
       case 80:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x68; OptoByteText = " Add to Group 8";                      break;
       case 81:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x69; OptoByteText = " Add to Group 9";                      break;
       case 82:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6A; OptoByteText = " Add to Group 10";                     break;
       case 83:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6B; OptoByteText = " Add to Group 11";                     break;
       case 84:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6C; OptoByteText = " Add to Group 12";                     break;
       case 85:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6D; OptoByteText = " Add to Group 13";                     break;
       case 86:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6E; OptoByteText = " Add to Group 14";                     break;
       case 87:                                                                                                      
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x6F; OptoByteText = " Add to Group 15";                     break;
       case 88:
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x70; OptoByteText = " Remove From Group 0";                 break;
       case 89:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x71; OptoByteText = " Remove From Group 1";                 break;
       case 90:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x72; OptoByteText = " Remove From Group 2";                 break;
       case 91:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x73; OptoByteText = " Remove From Group 3";                 break;
       case 92:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x74; OptoByteText = " Remove From Group 4";                 break;
       case 93:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x75; OptoByteText = " Remove From Group 5";                 break;
       case 94:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x76; OptoByteText = " Remove From Group 6";                 break;
       case 95:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x77; OptoByteText = " Remove From Group 7";                 break;
       case 96:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x78; OptoByteText = " Remove From Group 8";                 break;
       case 97:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x79; OptoByteText = " Remove From Group 9";                 break;
       case 98:                                                                                                  
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7A; OptoByteText = " Remove From Group 10";                break;
       case 99:                                                                                                 
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7B; OptoByteText = " Remove From Group 11";                break;
       case 100:                                                                                                 
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7C; OptoByteText = " Remove From Group 12";                break;
       case 101:                                                                                                 
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7D; OptoByteText = " Remove From Group 13";                break;
       case 102:                                                                                                 
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7E; OptoByteText = " Remove From Group 14";                break;
       case 103:                                                                                                 
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x7F; OptoByteText = " Remove From Group 15";                break;                                                  
        case 104:
          // Opcode 0x80 is written before SendeDtr is called because SendeDtr reads
          // SendeTelegramm[4] to choose the DTR encoding. In the other DTR cases SendeDtr runs
          // before byte 4 is set, so it sees a value other than 0x80 and sends the plain index.
          // DTR0 = index*2+1 must fit in one byte, so indexes above 127 are refused.
          if (DeskDTRComboBox.SelectedIndex > 127)
          {
            // Logs the rejected index and unlocks the button before returning, so nothing is sent
            // on this click and the send button does not stay locked.
            _controller.log("Set Short Address: DTR " + DeskDTRComboBox.SelectedIndex + " out of range");
            _buttonSend.unlockButtonState();
            return;
          }
          // For DTR index 5, SendeDtr sends 5 * 2 + 1 = 11 (0x0B), and the command frame with 0x80
          // follows after the switch.
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x80; SendeDtr();
          OptoByteText = " Set Short Address";                                                                        break;
        case 105:
          // Enable Write Memory is the last command in the list that sets byte 2 to 0x01.
          SendeTelegramm[2] = 0x01; SendeTelegramm[4] = 0x81; OptoByteText = " Enable Write Memory";                  break;
        case 106:
          // Queries start here at 0x90. Only 0x90, 0x99, 0xA5, 0xC0 and 0xC1 get a decoded reply
          // below; the other queries fall through to the generic "answer:" log line.
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x90; OptoByteText = " Query Status";                         break;
        case 107:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x91; OptoByteText = " Query Control Gear present";          break;
        case 108:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x92; OptoByteText = " Query Lamp Failure";                   break;
        case 109:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x93; OptoByteText = " Query Lamp Power On";                  break;
        case 110:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x94; OptoByteText = " Query Limit error";                    break;
        case 111:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x95; OptoByteText = " Query Reset State";                    break;
        case 112:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x96; OptoByteText = " Query Missing Short Address";          break;
        case 113:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x97; OptoByteText = " Query Version Number";                 break;
        case 114:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x98; OptoByteText = " Query Content DTR0";                   break;
        case 115:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x99; OptoByteText = " Query Device Type";                    break;
        case 116:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9A; OptoByteText = " Query Physical Minimum";               break;
        case 117:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9B; OptoByteText = " Query Power Failure";                  break;
        case 118:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9C; OptoByteText = " Query Content DTR1";                   break;
        case 119:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9D; OptoByteText = " Query Content DTR2";                   break;
        case 120:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9E; OptoByteText = " Query Operating Mode";                 break;
        case 121:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0x9F; OptoByteText = " Query Light Source Type";              break; 
        case 122:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA0; OptoByteText = " Query Actual Level";                   break;
        case 123:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA1; OptoByteText = " Query Max Level";                      break;
        case 124:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA2; OptoByteText = " Query Min Level";                      break;
        case 125:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA3; OptoByteText = " Query Power On Level";                 break;
        case 126:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA4; OptoByteText = " Query System Failure Level";           break;
        case 127:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA5; OptoByteText = " Query Fade Time/Fade Rate";             break;
        case 128:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA6; OptoByteText = " Query Manufacturer Specific Mode";     break;
        case 129:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA7; OptoByteText = " Query next Device Type";               break;
        case 130:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xA8; OptoByteText = " Query extended Fade Time";              break;
        case 131:
          // The list skips opcode 0xA9, jumping from 0xA8 to 0xAA, and then jumps again to 0xB0.
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xAA; OptoByteText = " Query Control Gear Failure";           break;
        case 132:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB0; OptoByteText = " Query Scene 0 Level";                  break;
        case 133:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB1; OptoByteText = " Query Scene 1 Level";                  break;
        case 134:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB2; OptoByteText = " Query Scene 2 Level";                  break;
        case 135:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB3; OptoByteText = " Query Scene 3 Level";                  break;
        case 136:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB4; OptoByteText = " Query Scene 4 Level";                  break;
        case 137:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB5; OptoByteText = " Query Scene 5 Level";                  break;
        case 138:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB6; OptoByteText = " Query Scene 6 Level";                  break;
        case 139:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB7; OptoByteText = " Query Scene 7 Level";                  break;
        case 140:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB8; OptoByteText = " Query Scene 8 Level";                  break;
        case 141:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xB9; OptoByteText = " Query Scene 9 Level";                  break;
        case 142:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBA; OptoByteText = " Query Scene 10 Level";                 break;
        case 143:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBB; OptoByteText = " Query Scene 11 Level";                 break;
        case 144:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBC; OptoByteText = " Query Scene 12 Level";                 break;
        case 145:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBD; OptoByteText = " Query Scene 13 Level";                 break;
        case 146:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBE; OptoByteText = " Query Scene 14 Level";                 break;
        case 147:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xBF; OptoByteText = " Query Scene 15 Level";                 break;
        case 148:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC0; OptoByteText = " Query Groups 0-7";                     break;
        case 149:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC1; OptoByteText = " Query Groups 8-15";                    break;
        case 150:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC2; OptoByteText = " Query Random Address (H)";             break;
        case 151:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC3; OptoByteText = " Query Random Address (M)";             break;
        case 152:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC4; OptoByteText = " Query Random Address (L)";             break;
        case 153:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xC5; OptoByteText = " Read Memory Location";                 break;
        case 154:
          SendeTelegramm[2] = 0x00; SendeTelegramm[4] = 0xFF; OptoByteText = " Query Extended Version Number";        break;
        case 155:
          // The last three cases overwrite the address byte with 0xA3, 0xC3 or 0xC5 and put the
          // DTR combo index in byte 4, so the chosen target is ignored. 0xA3 is the same byte
          // SendeDtr uses. AdressByteText is replaced, so the log reads, for example, "DTR0 42".
          // Convert.ToByte needs an index from 0 to 255.
          SendeTelegramm[2] = 0x00; SendeTelegramm[3] = 0xA3; SendeTelegramm[4] = Convert.ToByte(DeskDTRComboBox.SelectedIndex);
          AdressByteText = "DTR0";
          OptoByteText = Convert.ToString(" " + DeskDTRComboBox.SelectedIndex);                                       break;
        case 156:
          SendeTelegramm[2] = 0x00; SendeTelegramm[3] = 0xC3; SendeTelegramm[4] = Convert.ToByte(DeskDTRComboBox.SelectedIndex);
          AdressByteText = "DTR1";
          OptoByteText = Convert.ToString(" " + DeskDTRComboBox.SelectedIndex);                                       break;
        case 157:
          SendeTelegramm[2] = 0x00; SendeTelegramm[3] = 0xC5; SendeTelegramm[4] = Convert.ToByte(DeskDTRComboBox.SelectedIndex);
          AdressByteText = "DTR2";
          OptoByteText = Convert.ToString(" " + DeskDTRComboBox.SelectedIndex);                                       break;
      }

      // Byte 5 is cleared for every command after the switch.
      SendeTelegramm[5] = 0x00;

      // Joins target and command, for example "G3 Go to Scene 5"; each OptoByteText starts with a
      // space to separate the two parts.
      SendeText = Convert.ToString(AdressByteText.Trim() + OptoByteText);
      _controller.log(Convert.ToString(ZeitStempel));
      _controller.log(SendeText);

      // For commands with byte 2 = 0x01, the same text is written a second time.
      if (SendeTelegramm[2] == 0x01)
        _controller.log(SendeText);

      // Sends the main frame and stores the controller's return in answer; every reply check below
      // reads that stored value.
      SendeDaten();

      // Each decoding branch needs the opcode in byte 4 together with reply bytes 1 and 2 equal to
      // 0x02 and 0x01. Otherwise the reply is not decoded by that branch.
      if (SendeTelegramm[4] == 0x90 && answer[1] == 0x02 && answer[2] == 0x01)
      {
        // Fills DualDarstellung from answer[3] before the eight status flags are logged.
        AntwortBerechnung();

        // Each line prints 0 or 1, and index 0 is bit 7 of the reply. A reply of 0x04 sets only
        // bit 2, so only "Lamp On" shows 1.
        _controller.log(Convert.ToString("Power Cycle Seen:    " + DualDarstellung[0]));
        _controller.log(Convert.ToString("Missing Short Addr.: " + DualDarstellung[1]));
        _controller.log(Convert.ToString("Reset State:         " + DualDarstellung[2]));
        _controller.log(Convert.ToString("Fade Running:        " + DualDarstellung[3]));
        _controller.log(Convert.ToString("Limit Error:         " + DualDarstellung[4]));
        _controller.log(Convert.ToString("Lamp On:             " + DualDarstellung[5]));
        _controller.log(Convert.ToString("Lamp Failure:        " + DualDarstellung[6]));
        _controller.log(Convert.ToString("Control Gear Failure:" + DualDarstellung[7]));
      }
      else if (SendeTelegramm[4] == 0x99 && answer[1] == 0x02 && answer[2] == 0x01)
      {
        // Device type comes from answer[3]. Values without a case, 9 to 254, produce no log line.
        switch (answer[3])
        {
          case 0:   _controller.log(Convert.ToString("Fluorescent lamps"));    break;
          case 1:   _controller.log(Convert.ToString("Emergency lighting"));   break;
          case 2:   _controller.log(Convert.ToString("Discharge lamps"));      break;
          case 3:   _controller.log(Convert.ToString("Low voltage halogen"));  break;
          case 4:   _controller.log(Convert.ToString("Incandescent lamps"));   break;
          case 5:   _controller.log(Convert.ToString("Conversion into DC"));   break;
          case 6:   _controller.log(Convert.ToString("LED modules"));          break;
          case 7:   _controller.log(Convert.ToString("Switching function"));   break;
          case 8:   _controller.log(Convert.ToString("Colour control"));       break;
          case 255: _controller.log(Convert.ToString("More than one"));        break;
        }
      }
      else if (SendeTelegramm[4] == 0xA5 && answer[1] == 0x02 && answer[2] == 0x01)
      {
        // The reply byte is split into two nibbles through its bits.
        AntwortBerechnung();

        // High nibble from bits 7 to 4, weighted 8, 4, 2 and 1. For reply 0x47, StepCode_Fw is 4
        // and StepCode_Fx is 7.
        byte StepCode_Fw = Convert.ToByte((DualDarstellung[0] * 8) + (DualDarstellung[1] * 4) + (DualDarstellung[2] * 2) + DualDarstellung[3]);
        // Low nibble from bits 3 to 0, using the same weights.
        byte StepCode_Fx = Convert.ToByte((DualDarstellung[4] * 8) + (DualDarstellung[5] * 4) + (DualDarstellung[6] * 2) + DualDarstellung[7]);
        // A nibble is 0 to 15, so every value has a case; reply 0x47 logs "Fade-Time:  2,0 Sec.".
        switch (StepCode_Fw)
        {
          case 0:  _controller.log(Convert.ToString("Fade-Time:  <0,7 Sec."));  break;
          case 1:  _controller.log(Convert.ToString("Fade-Time:  0,7 Sec."));   break;
          case 2:  _controller.log(Convert.ToString("Fade-Time:  1,0 Sec."));   break;
          case 3:  _controller.log(Convert.ToString("Fade-Time:  1,4 Sec."));   break;
          case 4:  _controller.log(Convert.ToString("Fade-Time:  2,0 Sec."));   break;
          case 5:  _controller.log(Convert.ToString("Fade-Time:  2,8 Sec."));   break;
          case 6:  _controller.log(Convert.ToString("Fade-Time:  4,0 Sec."));   break;
          case 7:  _controller.log(Convert.ToString("Fade-Time:  5,7 Sec."));   break;
          case 8:  _controller.log(Convert.ToString("Fade-Time:  8,0 Sec."));   break;
          case 9:  _controller.log(Convert.ToString("Fade-Time:  11,3 Sec."));  break;
          case 10: _controller.log(Convert.ToString("Fade-Time:  16,0 Sec."));  break;
          case 11: _controller.log(Convert.ToString("Fade-Time:  22,6 Sec."));  break;
          case 12: _controller.log(Convert.ToString("Fade-Time:  32,0 Sec."));  break;
          case 13: _controller.log(Convert.ToString("Fade-Time:  45,3 Sec."));  break;
          case 14: _controller.log(Convert.ToString("Fade-Time:  64,0 Sec."));  break;
          case 15: _controller.log(Convert.ToString("Fade-Time:  90,5 Sec."));  break;
        }
        // Reply 0x47 logs "Fade-Rate:  44,7 steps"; all texts use a decimal comma.
        switch (StepCode_Fx)
        {
          case 0:  _controller.log(Convert.ToString("Fade-Rate:  No"));          break;
          case 1:  _controller.log(Convert.ToString("Fade-Rate:  358 steps"));   break;
          case 2:  _controller.log(Convert.ToString("Fade-Rate:  253 steps"));   break;
          case 3:  _controller.log(Convert.ToString("Fade-Rate:  179 steps"));   break;
          case 4:  _controller.log(Convert.ToString("Fade-Rate:  127 steps"));   break;
          case 5:  _controller.log(Convert.ToString("Fade-Rate:  89,4 steps"));  break;
          case 6:  _controller.log(Convert.ToString("Fade-Rate:  63,3 steps"));  break;
          case 7:  _controller.log(Convert.ToString("Fade-Rate:  44,7 steps"));  break;
          case 8:  _controller.log(Convert.ToString("Fade-Rate:  31,6 steps"));  break;
          case 9:  _controller.log(Convert.ToString("Fade-Rate:  22,4 steps"));  break;
          case 10: _controller.log(Convert.ToString("Fade-Rate:  15,8 steps"));  break;
          case 11: _controller.log(Convert.ToString("Fade-Rate:  11,2 steps"));  break;
          case 12: _controller.log(Convert.ToString("Fade-Rate:  7,9 steps"));   break;
          case 13: _controller.log(Convert.ToString("Fade-Rate:  5,6 steps"));   break;
          case 14: _controller.log(Convert.ToString("Fade-Rate:  4,0 steps"));   break;
          case 15: _controller.log(Convert.ToString("Fade-Rate:  2,8 steps"));   break;
        }
      }
      else if (SendeTelegramm[4] == 0xC0 && answer[1] == 0x02 && answer[2] == 0x01)
      {
        // Bit 7 maps to group 7 and bit 0 to group 0. Reply 0x05 shows groups 0 and 2 as 1 and all
        // the others as 0.
        AntwortBerechnung();

        _controller.log(Convert.ToString("Group 7:  " + DualDarstellung[0]));
        _controller.log(Convert.ToString("Group 6:  " + DualDarstellung[1]));
        _controller.log(Convert.ToString("Group 5:  " + DualDarstellung[2]));
        _controller.log(Convert.ToString("Group 4:  " + DualDarstellung[3]));
        _controller.log(Convert.ToString("Group 3:  " + DualDarstellung[4]));
        _controller.log(Convert.ToString("Group 2:  " + DualDarstellung[5]));
        _controller.log(Convert.ToString("Group 1:  " + DualDarstellung[6]));
        _controller.log(Convert.ToString("Group 0:  " + DualDarstellung[7]));
      }
      else if (SendeTelegramm[4] == 0xC1 && answer[1] == 0x02 && answer[2] == 0x01)
      {
        // Same layout for groups 8 to 15: bit 7 is group 15 and bit 0 is group 8. Reply 0x81 shows
        // groups 15 and 8 as 1.
        AntwortBerechnung();

        _controller.log(Convert.ToString("Group 15:  " + DualDarstellung[0]));
        _controller.log(Convert.ToString("Group 14:  " + DualDarstellung[1]));
        _controller.log(Convert.ToString("Group 13:  " + DualDarstellung[2]));
        _controller.log(Convert.ToString("Group 12:  " + DualDarstellung[3]));
        _controller.log(Convert.ToString("Group 11:  " + DualDarstellung[4]));
        _controller.log(Convert.ToString("Group 10:  " + DualDarstellung[5]));
        _controller.log(Convert.ToString("Group 09:  " + DualDarstellung[6]));
        _controller.log(Convert.ToString("Group 08:  " + DualDarstellung[7]));
      }
      else if (answer != null && answer[1] == 0x02 && answer[2] == 0x01)
        _controller.log(Convert.ToString("answer: " + answer[3]));

      // Reached after every send that completes. The early return in case 104 unlocks on its own,
      // so each click that returns ends with the button unlocked.
      _buttonSend.unlockButtonState();
    }


    /// <summary>
    /// Sends a separate frame that loads a DTR value ahead of the command frame. It builds the
    /// frame in its own local buffer, so SendeTelegramm is left unchanged. It only reads
    /// SendeTelegramm[4] to pick between the plain and the doubled encoding, so callers must set
    /// byte 4 in the right order.
    /// </summary>
    public void SendeDtr()
    {
      // Address byte 0xA3 is the same value case 155 uses for "DTR0". Bytes 1, 2, 5 and 6 stay
      // 0x00, and byte 4 is filled below.
      Byte[] SendeTelegrammDtr = new Byte[7] { 0x2A, 0x00, 0x00, 0xA3, 0x00, 0x00, 0x00 };
      
      // Logged with the shared ZeitStempel, so this entry appears just before the command's own
      // entry, which carries the same time.
      SendeText = Convert.ToString("DTR " + DeskDTRComboBox.SelectedIndex);

      _controller.log(Convert.ToString(ZeitStempel));
      _controller.log(SendeText);

      // 0x80 is the Set Short Address opcode that case 104 writes just before calling here. In
      // every other DTR case byte 4 is still 0x00, so the plain index is sent.
      if (SendeTelegramm[4] == 0x80)
        SendeTelegrammDtr[4] = Convert.ToByte(DeskDTRComboBox.SelectedIndex * 2 + 1);
      else
        SendeTelegrammDtr[4] = Convert.ToByte(DeskDTRComboBox.SelectedIndex);
      // The return value of sendBytes is not kept, so answer still holds the previous reply until
      // SendeDaten runs.
      _controller.sendBytes(SendeTelegrammDtr);

    }

    /// <summary>
    /// Sends the shared buffer and replaces answer with the controller's return value. dapSend and
    /// the click handler both call it as their last sending step.
    /// </summary>
    public void SendeDaten()
    {
      answer = _controller.sendBytes(SendeTelegramm);
    }

    /// <summary>
    /// Splits answer[3] into bits by repeated comparison and subtraction, highest weight first.
    /// Each of the eight DualDarstellung slots gets 1 or 0, so none keeps a value from an earlier
    /// reply. Example: 0xA5 = 165. Taking 128 leaves 37, 64 is not taken, 32 leaves 5, 16 and 8 are
    /// not taken, 4 leaves 1, 2 is not taken, and 1 is taken, giving 1,0,1,0,0,1,0,1.
    /// </summary>
    private void AntwortBerechnung()
    {
      // Works on a copy in B1, so answer itself is not changed.
      Byte B1 = answer[3];

      // Each test asks whether the remainder reaches the next power of two. After the subtraction
      // the remainder is below that power, so each later test only sees the lower bits.
      if (B1 > 127)
      {
        DualDarstellung[0] = 1;
        B1 = (Byte)(B1 - 128);
      }
      else
        DualDarstellung[0] = 0;
      if (B1 > 63)
      {
        DualDarstellung[1] = 1;
        B1 = (Byte)(B1 - 64);
      }
      else
        DualDarstellung[1] = 0;
      if (B1 > 31)
      {
        DualDarstellung[2] = 1;
        B1 = (Byte)(B1 - 32);
      }
      else
        DualDarstellung[2] = 0;
      if (B1 > 15)
      {
        DualDarstellung[3] = 1;
        B1 = (Byte)(B1 - 16);
      }
      else
        DualDarstellung[3] = 0;
      if (B1 > 7)
      {
        DualDarstellung[4] = 1;
        B1 = (Byte)(B1 - 8);
      }
      else
        DualDarstellung[4] = 0;
      if (B1 > 3)
      {
        DualDarstellung[5] = 1;
        B1 = (Byte)(B1 - 4);
      }
      else
        DualDarstellung[5] = 0;
      if (B1 > 1)
      {
        DualDarstellung[6] = 1;
        B1 = (Byte)(B1 - 2);
      }
      else
        DualDarstellung[6] = 0;
      // The last step always leaves B1 at 0, since only the 1 bit can remain here.
      if (B1 > 0)
      {
        DualDarstellung[7] = 1;
        B1 = (Byte)(B1 - 1);
      }
      else
        DualDarstellung[7] = 0;

    }


  }//end class
}//end namespace
