/*
 * Provides a WPF user control that runs DALI addressing tasks through a DaliController. Radio
 * buttons choose a mode in AdressStatus, and the send button's click handler carries out that mode
 * by sending 7-byte telegrams with sendBytes and logging each step with log. Modes 1 and 3 run a
 * binary search over random addresses 1..0xFFFFFF and give each device found the next short
 * address. Mode 3 first queries A0..A63 so that numbering continues after the highest address that
 * answers. Mode 2 clears all short addresses with a broadcast, and mode 4 offers to clear any
 * short address whose reply flags double addressing. Labels and tooltips switch between German and
 * English.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using lantetra.uc.button;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using lantetra.lib.controller;


namespace lantetra.uc.content.dali
{
    /// <summary>
    /// Interaction logic for uc_Dali_Address.xaml
    /// </summary>
    public partial class Uc_Dali_Address : UserControl, IDestructable, IInitializable, ISprachUmschaltungDeutsch, ISprachUmschaltungEnglish
    {
        /// <summary>
        /// Every telegram and log line goes through this controller, which is set once in the
        /// constructor.
        /// </summary>
        private DaliController _controller = null;
        private ButtonExeliqo _buttonSend = new ButtonLiveTest { HorizontalAlignment = HorizontalAlignment.Left };

        /// <summary>
        /// Mode chosen by the radio handlers: 1 all devices, 2 delete addresses, 3 unaddressed
        /// only, 4 double-address search. It stays 0 until a radio is checked, and a click in that
        /// state sends nothing and only unlocks the button.
        /// </summary>
        private byte AdressStatus;

        /// <summary>
        /// Set at the start of each click and written to the log before groups of steps. Only mode
        /// 4 refreshes it, once per pass, so elsewhere every logged time repeats the click time.
        /// </summary>
        private DateTime ZeitStempel = new DateTime();

        private byte[] SendeTelegramm = new byte[7];

        /// <summary>
        /// Bounds of the binary search: the lowest remaining random address lies in
        /// STARTVALUE_MIN..ENDVALUE_MAX. 16777216 is 0x1000000, one past the largest 24-bit value,
        /// so STARTVALUE_MIN reaching it means nothing is left to find.
        /// </summary>
        private UInt32 ENDVALUE_MAX = 16777216;
        private UInt32 STARTVALUE_MIN = 1;
        /// <summary>
        /// Next short address to program; it goes up by one after each device is programmed.
        /// </summary>
        private UInt32 Dali_Adress = 0;
        /// <summary>
        /// Midpoint sent as the search address. The first value is (16777216 + 1) / 2 = 8388608 =
        /// 0x800000, so the high byte is 0x80 and the low and middle bytes are 0x00.
        /// </summary>
        private UInt32 CurrentQuestionValue = 0;

        /// <summary>
        /// The send button is built in code and placed in row 12, column 4 of Grid_Address. The
        /// language call must come after InitializeComponent because it writes to named XAML
        /// elements, and it makes English the starting language.
        /// </summary>
        public Uc_Dali_Address(DaliController pController)
        {
            _controller = pController;

            InitializeComponent();

            _buttonSend.setText(string.Empty);

            _buttonSend.setMargin(new Thickness(175, 0, 0, 0));
            Grid.SetRow(_buttonSend, 12);
            Grid.SetColumn(_buttonSend, 4);
            _buttonSend.assignButtonClickEventHandler(AddressCommandSend_Click);
            Grid_Address.Children.Add(_buttonSend);

            SprachUmschaltungEnglish();
        }

        public void destruct()
        {
        }

        public void initialize()
        {
        }

        /// <summary>
        /// Writes the same set of labels and tooltips as SprachUmschaltungEnglish, so either call
        /// fully replaces the other.
        /// </summary>
        public void SprachUmschaltungDeutsch()
        {
            AddressAllButton.Content = "ADRESSIERE ALLE GERÄTE";
            AddressUnaddrButton.Content = "NUR UNADRESSIERTE GERÄTE";
            AddressDeleteButton.Content = "LÖSCHE ALLE ADRESSEN";
            AddressSearchButton.Content = "SUCHE DOPPELADRESSIERUNG";
            AddressAllButton.ToolTip = "Alle vorhandenen Teilnehmer werden nach dem Zufallsprinzip neu adressiert";
            AddressAllRadio.ToolTip = "Alle vorhandenen Teilnehmer werden nach dem Zufallsprinzip neu adressiert";
            AddressUnaddrButton.ToolTip = "Alle unadressierten Teilnehmer werden nach dem Zufallsprinzip neu adressiert";
            AddressUnaddrRadio.ToolTip = "Alle unadressierten Teilnehmer werden nach dem Zufallsprinzip neu adressiert";
            AddressDeleteButton.ToolTip = "Die Adressen aller Teilnehmer werden gelöscht";
            AddressDeleteRadio.ToolTip = "Die Adressen aller Teilnehmer werden gelöscht";
            AddressSearchButton.ToolTip = "Die Dali-Linie wird auf Doppel-Adressierungen überprüft";
            AddressSearchRadio.ToolTip = "Die Dali-Linie wird auf Doppel-Adressierungen überprüft";
            _buttonSend.ToolTip = "Aktiviert die ausgewählte Funktion";
        }

        public void SprachUmschaltungEnglish()
        {
            AddressAllButton.Content = "ADDRESS ALL DEVICES";
            AddressUnaddrButton.Content = "ONLY UNADDRESSED DEVICES";
            AddressDeleteButton.Content = "DELETE ALL ADDRESSES";
            AddressSearchButton.Content = "SEARCH DOUBBLE-ADDRESSING";
            AddressAllButton.ToolTip = "All devices will addressed randomized new";
            AddressAllRadio.ToolTip = "All devices will addressed randomized new";
            AddressUnaddrButton.ToolTip = "All unaddressed devices will addressed randomized new";
            AddressUnaddrRadio.ToolTip = "All unaddressed devices will addressed randomized new";
            AddressDeleteButton.ToolTip = "All adresses will deleted";
            AddressDeleteRadio.ToolTip = "All adresses will deleted";
            AddressSearchButton.ToolTip = "The Dali-line will be searched for doubble-addressing";
            AddressSearchRadio.ToolTip = "The Dali-line will be searched for doubble-addressing";
            _buttonSend.ToolTip = "Activate the selected function";
        }


        /// <summary>
        /// The four radio handlers only record the mode, and nothing is sent until the send button
        /// is clicked. Which radio calls which handler is set in the XAML.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            AdressStatus = 1;
        }

        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            AdressStatus = 2;
        }

        private void RadioButton_Checked_2(object sender, RoutedEventArgs e)
        {
            AdressStatus = 3;
        }

        private void RadioButton_Checked_3(object sender, RoutedEventArgs e)
        {
            AdressStatus = 4;
        }

        /// <summary>
        /// Runs the mode held in AdressStatus synchronously on the click. The branches are separate
        /// ifs, but at most one matches. In the replies that are read, byte 2 is the answer flag
        /// and byte 3 is the value that gets logged. Replies to the other sends are ignored.
        /// </summary>
        private void AddressCommandSend_Click(object sender, EventArgs e)
        {
            String xAusgabe;

            ZeitStempel = DateTime.Now;

            // Mode 1 re-addresses every device, starting from short address 0.
            if (AdressStatus == 1) //Alle Geraete
            {
                // The bounds and counters are reset so that a second click starts a fresh search
                // instead of resuming the last one.
                ENDVALUE_MAX = 16777216;
                STARTVALUE_MIN = 1;
                Dali_Adress = 0;
                CurrentQuestionValue = 0;

                // The rows are sent in order, each filling bytes 2..5 of the telegram. The log
                // lines after the loop name them as Terminate, then Initialise twice, then
                // Randomise twice.
                byte[,] AdresseLoeschen0 = new byte[5, 4] { { 0x00, 0xA1, 0x00, 0x00 }, { 0x00, 0xA5, 0x00, 0x00 }, { 0x00, 0xA5, 0x00, 0x00 }, { 0x00, 0xA7, 0x00, 0x00 }, { 0x00, 0xA7, 0x00, 0x00 } };

                // Rows 0..2 carry the low, middle and high byte of the search address in column 2,
                // seeded with 0xFF, and row 3 is the compare. Column 2 is overwritten with the
                // current midpoint before it is sent.
                byte[,] SearchAdr0 = new byte[4, 4] { { 0x00, 0xB5, 0xFF, 0x00 }, { 0x00, 0xB3, 0xFF, 0x00 }, { 0x00, 0xB1, 0xFF, 0x00 }, { 0x00, 0xA9, 0x00, 0x00 } };

                // Row 0 programs a short address, with its column 2 filled per device, and row 1
                // withdraws the device that was just programmed.
                byte[,] ProgrShortAddr = new byte[2, 4] { { 0x00, 0xB7, 0x00, 0x00 }, { 0x00, 0xAB, 0x00, 0x00 } };

                // Byte 0 stays 0x2A, and bytes 2..5 are rewritten with one table row per send.
                byte[] SendeTelegramm = new byte[7] { 0x2A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                UInt32 i = 0;

                UInt32 j;

                for (j = 0; j < 5; j++) // terminate, initialise, randomise
                {
                    SendeTelegramm[2] = AdresseLoeschen0[j, 0];
                    SendeTelegramm[3] = AdresseLoeschen0[j, 1];
                    SendeTelegramm[4] = AdresseLoeschen0[j, 2];
                    SendeTelegramm[5] = AdresseLoeschen0[j, 3];
                    _controller.sendBytes(SendeTelegramm);
                }

                // The click time is logged once, then the five steps sent above are named.
                xAusgabe = System.Convert.ToString(ZeitStempel);
                _controller.log(xAusgabe);

                _controller.log("Terminate");
                _controller.log("Initialise");
                _controller.log("Initialise");
                _controller.log("Randomise");
                _controller.log("Randomise");

                //wieder von vorne!
                CurrentQuestionValue = ((ENDVALUE_MAX + STARTVALUE_MIN) / 2);

                // Each pass sends the search bytes that changed plus one compare, then narrows the
                // range. The loop ends only when STARTVALUE_MIN reaches 0x1000000, which happens
                // when the compare at 0xFFFFFF gets no answer.
                do
                {
                    for (j = 0; j < 4; j++)
                    {
                        if (j == 0)
                        {
                            // A search byte is sent only when it differs from the value last
                            // stored for it; otherwise continue skips the send. For example,
                            // moving from 0x800000 to 0x400000 sends only the new high byte 0x40.
                            if (SearchAdr0[j, 2] != (CurrentQuestionValue & 0x000000FF)) SearchAdr0[j, 2] = (byte)(CurrentQuestionValue & 0x000000FF); else continue;
                        }
                        if (j == 1)
                        {
                            if (SearchAdr0[j, 2] != ((CurrentQuestionValue >> 8) & 0x000000FF)) SearchAdr0[j, 2] = (byte)((CurrentQuestionValue >> 8) & 0x000000FF); else continue;
                        }
                        if (j == 2)
                        {
                            if (SearchAdr0[j, 2] != ((CurrentQuestionValue >> 16) & 0x000000FF)) SearchAdr0[j, 2] = (byte)((CurrentQuestionValue >> 16) & 0x000000FF); else continue;
                        }
                        SendeTelegramm[2] = SearchAdr0[j, 0];
                        SendeTelegramm[3] = SearchAdr0[j, 1];
                        SendeTelegramm[4] = SearchAdr0[j, 2];
                        SendeTelegramm[5] = SearchAdr0[j, 3];
                        // The log label is chosen from the command in byte 3.
                        if (SendeTelegramm[3] == 0xB5) _controller.log("SearchAddr.(L) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xB3) _controller.log("SearchAddr.(M) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xB1) _controller.log("SearchAddr.(H) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xA9) _controller.log("Compare");
                        byte[] answer0 = _controller.sendBytes(SendeTelegramm);


                        // With no reply, the bounds stay as they are, so the next pass skips the
                        // unchanged search bytes and repeats the compare at the same midpoint.
                        if (answer0 != null)
                        {
                            if (j == 3)
                            {
                                // A non-zero flag means some device lies at or below the midpoint,
                                // so the upper bound drops to it. Otherwise every remaining device
                                // lies above it, and the lower bound moves just past it.
                                if (answer0[2] != 0x00)
                                {
                                    _controller.log("answer: " + System.Convert.ToString(answer0[3]));  //Antwort == Yes?
                                    ENDVALUE_MAX = CurrentQuestionValue;
                                }
                                else
                                {
                                    STARTVALUE_MIN = CurrentQuestionValue + 1;
                                }

                                // Equal bounds pin one random address. For example, with bounds
                                // 5..6 the midpoint is 11 / 2 = 5; a yes sets ENDVALUE_MAX to 5,
                                // which equals STARTVALUE_MIN, so the device at 5 is programmed.
                                // The upper bound is then reopened to 0x1000000 so the search
                                // continues above that device.
                                if ((STARTVALUE_MIN == ENDVALUE_MAX) & (STARTVALUE_MIN < 0x1000000))
                                {
                                    ENDVALUE_MAX = 0x1000000;

                                    CurrentQuestionValue = STARTVALUE_MIN;

                                    // All three search bytes are sent without the change check, so
                                    // the search address on the bus is exactly STARTVALUE_MIN
                                    // before programming.
                                    for (i = 0; i < 3; i++)
                                    {
                                        if (i == 0) SearchAdr0[i, 2] = (byte)(CurrentQuestionValue & 0x000000FF);
                                        if (i == 1) SearchAdr0[i, 2] = (byte)((CurrentQuestionValue >> 8) & 0x000000FF);
                                        if (i == 2) SearchAdr0[i, 2] = (byte)((CurrentQuestionValue >> 16) & 0x000000FF);
                                        SendeTelegramm[2] = SearchAdr0[i, 0];
                                        SendeTelegramm[3] = SearchAdr0[i, 1];
                                        SendeTelegramm[4] = SearchAdr0[i, 2];
                                        SendeTelegramm[5] = SearchAdr0[i, 3];
                                        if (SendeTelegramm[3] == 0xB5) _controller.log("SearchAddr.(L) " + System.Convert.ToString(SendeTelegramm[4]));
                                        else if (SendeTelegramm[3] == 0xB3) _controller.log("SearchAddr.(M) " + System.Convert.ToString(SendeTelegramm[4]));
                                        else if (SendeTelegramm[3] == 0xB1) _controller.log("SearchAddr.(H) " + System.Convert.ToString(SendeTelegramm[4]));
                                        else if (SendeTelegramm[3] == 0xA9) _controller.log("Compare");

                                        answer0 = _controller.sendBytes(SendeTelegramm);
                                    }

                                    ProgrShortAddr[0, 2] = (byte)Dali_Adress;

                                    for (i = 0; i < 2; i++)
                                    {
                                        // The short address goes out as (Dali_Adress << 1) + 1.
                                        // For example, address 5 gives 11, and the log line
                                        // reverses this with (11 - 1) / 2 = 5.
                                        if (i == 0) ProgrShortAddr[i, 2] = (byte)((Dali_Adress << 1) + 1);
                                        SendeTelegramm[2] = ProgrShortAddr[i, 0];
                                        SendeTelegramm[3] = ProgrShortAddr[i, 1];
                                        SendeTelegramm[4] = ProgrShortAddr[i, 2];
                                        SendeTelegramm[5] = ProgrShortAddr[i, 3];
                                        xAusgabe = System.Convert.ToString(ZeitStempel);
                                        _controller.log(xAusgabe);
                                        if (SendeTelegramm[3] == 0xB7) _controller.log("Progr. Short Addr. " + System.Convert.ToString((SendeTelegramm[4] - 1) / 2));
                                        else if (SendeTelegramm[3] == 0xAB) _controller.log("Withdraw");

                                        answer0 = _controller.sendBytes(SendeTelegramm);
                                    }

                                    // The next device found gets the following short address.
                                    Dali_Adress++;
                                }


                                // Next midpoint. After a device is found at 5, this is (16777216 +
                                // 5) / 2 = 8388610.
                                CurrentQuestionValue = ((ENDVALUE_MAX + STARTVALUE_MIN) / 2);
                            }
                        }
                    }
                } while (STARTVALUE_MIN < 0x1000000);
            }


            // Mode 3 works like mode 1, except that only unaddressed devices take part and
            // numbering continues after the existing addresses.
            if (AdressStatus == 3) //Nur unadressierte Ansteuergeraete
            {
                ENDVALUE_MAX = 16777216;
                STARTVALUE_MIN = 1;
                // Dali_Adress starts at 0 and is then taken from the query scan below.
                Dali_Adress = 0;
                CurrentQuestionValue = 0;

                // Same sequence as in mode 1, except that the two Initialise rows carry 0xFF
                // instead of 0x00 in column 2.
                byte[,] AdresseLoeschen0 = new byte[5, 4] { { 0x00, 0xA1, 0x00, 0x00 }, { 0x00, 0xA5, 0xFF, 0x00 }, { 0x00, 0xA5, 0xFF, 0x00 }, { 0x00, 0xA7, 0x00, 0x00 }, { 0x00, 0xA7, 0x00, 0x00 } };

                byte[,] SearchAdr0 = new byte[4, 4] { { 0x00, 0xB5, 0xFF, 0x00 }, { 0x00, 0xB3, 0xFF, 0x00 }, { 0x00, 0xB1, 0xFF, 0x00 }, { 0x00, 0xA9, 0x00, 0x00 } };

                byte[,] ProgrShortAddr = new byte[2, 4] { { 0x00, 0xB7, 0x00, 0x00 }, { 0x00, 0xAB, 0x00, 0x00 } };

                byte[] SendeTelegramm = new byte[7] { 0x2A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                UInt32 i = 0;

                UInt32 j;

                //workaround!
                xAusgabe = System.Convert.ToString(ZeitStempel);
                _controller.log(xAusgabe);
                // Queries short addresses A0..A63 (command byte j * 2 + 1) so that new addresses
                // continue after the highest one that answers. Example: if A5 is the last to
                // answer, numbering starts at 6. If none answer, numbering starts at 0.
                for (j = 0; j < 64; j++)
                {
                    // Bytes 2 and 5 keep their initial 0 during this scan, and the table loop
                    // below overwrites bytes 2..5 afterwards.
                    SendeTelegramm[3] = (byte)(j * 2 + 1);
                    SendeTelegramm[4] = 0x91;
                    _controller.log("Query Control Gear A" + System.Convert.ToString(j));
                    var x = _controller.sendBytes(SendeTelegramm);
                    // Each answering address overwrites Dali_Adress, so gaps below the highest
                    // answering address are left unused.
                    if (x[2] == 1)
                        Dali_Adress = j + 1;
                }

                for (j = 0; j < 5; j++) // terminate, initialise unaddressed, randomise
                {
                    SendeTelegramm[2] = AdresseLoeschen0[j, 0];
                    SendeTelegramm[3] = AdresseLoeschen0[j, 1];
                    SendeTelegramm[4] = AdresseLoeschen0[j, 2];
                    SendeTelegramm[5] = AdresseLoeschen0[j, 3];
                    _controller.sendBytes(SendeTelegramm);
                }

                xAusgabe = System.Convert.ToString(ZeitStempel);
                _controller.log(xAusgabe);

                _controller.log("Terminate");
                _controller.log("Initialise");
                _controller.log("Initialise");
                _controller.log("Randomise");
                _controller.log("Randomise");

                //wieder von vorne!
                CurrentQuestionValue = ((ENDVALUE_MAX + STARTVALUE_MIN) / 2);

                // Same bisection as in mode 1; the bound rules and the worked example there apply
                // here unchanged.
                do
                {
                    for (j = 0; j < 4; j++)
                    {
                        if (j == 0)
                        {
                            if (SearchAdr0[j, 2] != (CurrentQuestionValue & 0x000000FF)) SearchAdr0[j, 2] = (byte)(CurrentQuestionValue & 0x000000FF); else continue;
                        }
                        if (j == 1)
                        {
                            if (SearchAdr0[j, 2] != ((CurrentQuestionValue >> 8) & 0x000000FF)) SearchAdr0[j, 2] = (byte)((CurrentQuestionValue >> 8) & 0x000000FF); else continue;
                        }
                        if (j == 2)
                        {
                            if (SearchAdr0[j, 2] != ((CurrentQuestionValue >> 16) & 0x000000FF)) SearchAdr0[j, 2] = (byte)((CurrentQuestionValue >> 16) & 0x000000FF); else continue;
                        }
                        SendeTelegramm[2] = SearchAdr0[j, 0];
                        SendeTelegramm[3] = SearchAdr0[j, 1];
                        SendeTelegramm[4] = SearchAdr0[j, 2];
                        SendeTelegramm[5] = SearchAdr0[j, 3];
                        if (SendeTelegramm[3] == 0xB5) _controller.log("SearchAddr.(L) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xB3) _controller.log("SearchAddr.(M) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xB1) _controller.log("SearchAddr.(H) " + System.Convert.ToString(SendeTelegramm[4]));
                        else if (SendeTelegramm[3] == 0xA9) _controller.log("Compare");
                        byte[] answer = _controller.sendBytes(SendeTelegramm);

                        if (j == 3)
                        {
                            if (answer[2] != 0x00)
                            {
                                _controller.log("answer: " + System.Convert.ToString(answer[3]));  //Antwort == Yes?
                                ENDVALUE_MAX = CurrentQuestionValue;
                            }
                            else
                            {
                                STARTVALUE_MIN = CurrentQuestionValue + 1;
                            }

                            if ((STARTVALUE_MIN == ENDVALUE_MAX) & (STARTVALUE_MIN < 0x1000000))
                            {
                                ENDVALUE_MAX = 0x1000000;
                                CurrentQuestionValue = STARTVALUE_MIN;

                                for (i = 0; i < 3; i++)
                                {
                                    if (i == 0) SearchAdr0[i, 2] = (byte)(CurrentQuestionValue & 0x000000FF);
                                    if (i == 1) SearchAdr0[i, 2] = (byte)((CurrentQuestionValue >> 8) & 0x000000FF);
                                    if (i == 2) SearchAdr0[i, 2] = (byte)((CurrentQuestionValue >> 16) & 0x000000FF);
                                    SendeTelegramm[2] = SearchAdr0[i, 0];
                                    SendeTelegramm[3] = SearchAdr0[i, 1];
                                    SendeTelegramm[4] = SearchAdr0[i, 2];
                                    SendeTelegramm[5] = SearchAdr0[i, 3];
                                    if (SendeTelegramm[3] == 0xB5) _controller.log("SearchAddr.(L) " + System.Convert.ToString(SendeTelegramm[4]));
                                    else if (SendeTelegramm[3] == 0xB3) _controller.log("SearchAddr.(M) " + System.Convert.ToString(SendeTelegramm[4]));
                                    else if (SendeTelegramm[3] == 0xB1) _controller.log("SearchAddr.(H) " + System.Convert.ToString(SendeTelegramm[4]));
                                    else if (SendeTelegramm[3] == 0xA9) _controller.log("Compare");

                                    answer = _controller.sendBytes(SendeTelegramm);
                                }

                                ProgrShortAddr[0, 2] = (byte)Dali_Adress;

                                for (i = 0; i < 2; i++)
                                {
                                    if (i == 0) ProgrShortAddr[i, 2] = (byte)((Dali_Adress << 1) + 1);
                                    SendeTelegramm[2] = ProgrShortAddr[i, 0];
                                    SendeTelegramm[3] = ProgrShortAddr[i, 1];
                                    SendeTelegramm[4] = ProgrShortAddr[i, 2];
                                    SendeTelegramm[5] = ProgrShortAddr[i, 3];
                                    xAusgabe = System.Convert.ToString(ZeitStempel);
                                    _controller.log(xAusgabe);
                                    if (SendeTelegramm[3] == 0xB7) _controller.log("Progr. Short Addr. " + System.Convert.ToString((SendeTelegramm[4] - 1) / 2));
                                    else if (SendeTelegramm[3] == 0xAB) _controller.log("Withdraw");

                                    answer = _controller.sendBytes(SendeTelegramm);
                                }

                                Dali_Adress++;
                            }
                            CurrentQuestionValue = ((ENDVALUE_MAX + STARTVALUE_MIN) / 2);
                        }
                    }
                } while (STARTVALUE_MIN < 0x1000000);
            }

            // Mode 2 sends two telegrams: the first is logged as DTR0 255, and the second, with 1
            // in byte 2, 255 in byte 3 and 128 in byte 4, is logged as a broadcast Set Short
            // Address. The search bounds are not touched.
            if (AdressStatus == 2)  //Alle Adressen loeschen
            {
                byte[] SendeTelegramm = new byte[7] { 0x2A, 0x00, 0x00, 0xA3, 0xFF, 0x00, 0x00 };

                _controller.sendBytes(SendeTelegramm);


                SendeTelegramm[2] = 1;
                SendeTelegramm[3] = 255;
                SendeTelegramm[4] = 128;
                xAusgabe = System.Convert.ToString(ZeitStempel);
                _controller.log(xAusgabe);
                _controller.log("DTR0 255");
                _controller.log("Bcast Set Short Address");
                _controller.log("Bcast Set Short Address");

                _controller.sendBytes(SendeTelegramm);
                
            }


            // Mode 4 makes four passes, each re-randomising and then querying A0..A63. For each
            // address whose random-address reply flags double addressing, the user is asked
            // whether to clear that short address.
            if (AdressStatus == 4)  //Doppeltadressierte Ansteuergeraete ermitteln
            {
                byte[] SendeTelegramm = new byte[7] { 0x2A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                for (byte X_loop = 0; X_loop < 4; X_loop++)
                {
                    ZeitStempel = DateTime.Now;
                    xAusgabe = System.Convert.ToString(ZeitStempel);
                    _controller.log(xAusgabe);

                    // Byte 2 is 1 for the Initialise and Randomise sends, which are each logged
                    // twice, and 0 for Terminate.
                    SendeTelegramm[2] = 0x01;               //Command0
                    SendeTelegramm[3] = 0xA5;               //Command1
                    SendeTelegramm[4] = 0x00;               //Command2
                    _controller.log("Initialise");
                    _controller.log("Initialise");
                    _controller.sendBytes(SendeTelegramm);

                    SendeTelegramm[3] = 0xA7;               //Command1
                    _controller.log("Randomise");
                    _controller.log("Randomise");
                    _controller.sendBytes(SendeTelegramm);

                    SendeTelegramm[2] = 0x00;               //Command0
                    SendeTelegramm[3] = 0xA1;               //Command1
                    _controller.log("Terminate");
                    _controller.sendBytes(SendeTelegramm);

                    // Bytes 2..4 are reset at the top of each step because the step before may
                    // have left 0xC2 or the clear-address values in them.
                    for (byte j = 0; j < 64; j++)
                    {
                        SendeTelegramm[2] = 0x00;               //Command0
                        SendeTelegramm[3] = (byte)(j * 2 + 1);  //Command1
                        SendeTelegramm[4] = 0x91;               //Command2
                        _controller.log("A" + System.Convert.ToString(j) + " Query Control Gear");
                        byte[] answer = _controller.sendBytes(SendeTelegramm);

                        // A reply flag of 1 means Aj answered. The random-address query that
                        // follows changes only byte 4, so byte 3 still selects Aj.
                        if (answer[2] == 1)
                        {
                            _controller.log("answer: YES");

                            SendeTelegramm[4] = 0xC2;       //Command2

                            _controller.log("A" + System.Convert.ToString(j) + " Query Random Addr.(H)");
                            answer = _controller.sendBytes(SendeTelegramm);
                            // The value is logged only when reply byte 1 is 2 and byte 2 is 1.
                            if (answer[1] == 2 && answer[2] == 1) _controller.log("answer: " + answer[3]);

                            // Bit 1 (value 2) of reply byte 2 triggers the double-addressing
                            // prompt. For example, a flag of 3 has it and a flag of 1 does not.
                            if ((answer[2] & 2) == 2)
                            {
                                // MessageBox.Show halts the scan until the user answers, and it
                                // can open once per flagged address in each of the four passes.
                                MessageBoxResult result = MessageBox.Show("Double-Addressing in A" + j + " !\n\nDelete Short-Address ?", "Double-Addressing-Analysis", MessageBoxButton.YesNo, MessageBoxImage.Question);

                                if (result == MessageBoxResult.Yes)
                                {
                                    // Clearing takes two sends: DTR0 255, then Set Short Address
                                    // to Aj with 1 in byte 2, which matches the two log lines.
                                    SendeTelegramm[2] = 0x00;
                                    SendeTelegramm[3] = 0xA3;
                                    SendeTelegramm[4] = 0xFF;
                                    _controller.log("DTR0 255");
                                    _controller.sendBytes(SendeTelegramm);
                                    SendeTelegramm[2] = 0x01;
                                    SendeTelegramm[3] = (byte)(j * 2 + 1);
                                    SendeTelegramm[4] = 0x80;
                                    _controller.log("A" + System.Convert.ToString(j) + " Set Short Address");
                                    _controller.log("A" + System.Convert.ToString(j) + " Set Short Address");
                                    _controller.sendBytes(SendeTelegramm);
                                }
                            }
                        }
                    }
                }
            }

            // Reached after whichever branch ran, and also when AdressStatus is still 0.
            _buttonSend.unlockButtonState();

        }

        private delegate void dispatcherCallback(EcgProject pProject);

    }
}
