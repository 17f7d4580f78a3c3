/*
 * Builds a scrollable help page in code from localized resource strings, one section per
 * application area, and tracks whether a help window is shown. The constructor calls six section
 * builders in turn. Each appends its own vertical StackPanel to _helpContent, so the call order is
 * the page order. Only after all six run is the assembled panel set as the ScrollViewer's content.
 * Three small factory methods fix the typography: bold 16 for titles, underlined 14 for subtitles,
 * and wrapped 12 with vertical margins for paragraphs. A static flag, set on Loaded and cleared on
 * Closing, is shared by all instances and exposed through IsOpen.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace lantetra
{
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Root container for every section; it is filled completely before being handed to
        /// ScrollViewer_Help.
        /// </summary>
        StackPanel _helpContent = new StackPanel() { Orientation = Orientation.Vertical };

        /// <summary>
        /// Static, so every HelpWindow reads and writes the same flag, and whichever window last
        /// loaded or closed decides its value.
        /// </summary>
        private static bool _isOpen = false;

        public HelpWindow()
        {
            // InitializeComponent must run first so that the named Grid_Help and ScrollViewer_Help
            // elements exist before they are used.
            this.InitializeComponent();
            this.Grid_Help.Margin = new Thickness(10);

            showHelpProject();
            showHelpParameterization();
            showHelpMonitoring();
            showHelpProgramming();
            showHelpLivetest();
            showHelpExport();

            this.ScrollViewer_Help.Content = this._helpContent;

            // These handlers keep the shared flag in step with the window's lifetime: true from
            // Loaded, false from Closing.
            this.Closing += new CancelEventHandler(onWindowClosing);
            this.Loaded += new RoutedEventHandler(onWindowLoaded);
        }

        private void onWindowClosing(object sender, CancelEventArgs e)
        {
            _isOpen = false;
        }

        private void onWindowLoaded(object sender, RoutedEventArgs e)
        {
            _isOpen = true;
        }

        /// <summary>
        /// Reads the shared static flag, so every instance reports the same value.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                return;
            }
        }

        /// <summary>
        /// Each call creates a new TextBlock because a WPF element can belong to only one parent
        /// panel, so the same heading cannot be reused across sections.
        /// </summary>
        private TextBlock getTitle(string pTitle)
        {
            TextBlock txtbTitle = new TextBlock()
            {
                FontWeight = FontWeights.Bold,
                FontSize = 16,
                Text = pTitle 
            };

            return txtbTitle;
        }

        private TextBlock getSubtitle(string pSubtitle)
        {
            TextBlock txtbSubtitle = new TextBlock()
            {
                TextDecorations = TextDecorations.Underline,
                FontSize = 14,
                Text = pSubtitle
            };

            return txtbSubtitle;
        }

        /// <summary>
        /// Paragraphs wrap to the panel width and get 5 units above and below, which separates
        /// consecutive paragraphs under one subtitle.
        /// </summary>
        private TextBlock getParagraph(string pParagraph)
        {
            TextBlock txtbParagraph = new TextBlock()
            {
                FontSize = 12,
                Text = pParagraph,
                Margin = new Thickness(0, 5, 0, 5),
                TextWrapping = TextWrapping.Wrap
            };

            return txtbParagraph;
        }

        /// <summary>
        /// Programming section: an overview, then single programming with a second paragraph on
        /// repeating the operation, then installation and factory programming, each under its own
        /// subtitle.
        /// </summary>
        private void showHelpProgramming()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.Button_Programming));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_Overview));
            spanel.Children.Add(getParagraph(Properties.Resources.help_programming_overview));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_SingleProgramming));
            spanel.Children.Add(getParagraph(Properties.Resources.help_programming_singleProgramming));
            spanel.Children.Add(getParagraph(Properties.Resources.help_programming_singleProgramming_repeatOperation));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_InstallationProgramming));
            spanel.Children.Add(getParagraph(Properties.Resources.help_programming_installationProgramming));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_FactoryProgramming));
            spanel.Children.Add(getParagraph(Properties.Resources.help_programming_factoryProgramming));

        }

        /// <summary>
        /// Export section: a title and one paragraph, with no subtitles.
        /// </summary>
        private void showHelpExport()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.help_title_export));

            spanel.Children.Add(getParagraph(Properties.Resources.help_export));

        }

        /// <summary>
        /// Live-test section: the general note paragraph comes before the section-specific note,
        /// the same layout used in the DC-detection part.
        /// </summary>
        private void showHelpLivetest()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.Button_LiveTest));

            spanel.Children.Add(getParagraph(Properties.Resources.help_livetest));

            spanel.Children.Add(getParagraph(Properties.Resources.help_note));
            spanel.Children.Add(getParagraph(Properties.Resources.help_livetest_note));
        }

        /// <summary>
        /// Monitoring section: the shared note paragraph sits between the two monitoring
        /// paragraphs.
        /// </summary>
        private void showHelpMonitoring()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.Button_Monitoring));

            spanel.Children.Add(getParagraph(Properties.Resources.help_monitoring_1));

            spanel.Children.Add(getParagraph(Properties.Resources.help_note));

            spanel.Children.Add(getParagraph(Properties.Resources.help_monitoring_2));
        }

        /// <summary>
        /// Parameterization section, the longest. It covers output current, CLO with a graph
        /// paragraph, temperature with range and graph paragraphs, and DC detection with its notes.
        /// It ends with the recovery function, whose two options are introduced by text_ paragraphs
        /// rather than subtitles.
        /// </summary>
        private void showHelpParameterization()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.Button_Parameterization));

            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_OutputCurrent));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_outputCurrent));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_Clo));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_clo));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_clo_graph));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_Temperature));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_temperature));

            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_temperature_temperatureRange));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_temperature_outputRange));

            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_temperature_graph));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_DcDetection));
            spanel.Children.Add(getParagraph(Properties.Resources.help_dcDetection));

            spanel.Children.Add(getParagraph(Properties.Resources.help_note));
            spanel.Children.Add(getParagraph(Properties.Resources.help_dcDetection_note));

            spanel.Children.Add(getSubtitle(Properties.Resources.Button_RecoveryFunction));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_recoveryFunction));
            spanel.Children.Add(getParagraph(Properties.Resources.text_automatic_switch_on));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_recoveryFunction_autoSwitchOn));
            spanel.Children.Add(getParagraph(Properties.Resources.text_call_up_last_operating_mode_and_light_level));
            spanel.Children.Add(getParagraph(Properties.Resources.help_parameterization_recoveryFunction_callUpLastOperatingMode));
        }

        /// <summary>
        /// Project section, added first and so shown first; it has one subtitle and paragraph per
        /// project field, with the text_ labels as headings.
        /// </summary>
        private void showHelpProject()
        {
            StackPanel spanel = new StackPanel() { Orientation = Orientation.Vertical };
            _helpContent.Children.Add(spanel);

            spanel.Children.Add(getTitle(Properties.Resources.Button_New_Project));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_project_name));
            spanel.Children.Add(getParagraph(Properties.Resources.help_projectName));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_material_number));
            spanel.Children.Add(getParagraph(Properties.Resources.help_customerMaterialNumber));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_ecg_name));
            spanel.Children.Add(getParagraph(Properties.Resources.help_ecgType));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_fw_version));
            spanel.Children.Add(getParagraph(Properties.Resources.help_firmwareVersion));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_comment));
            spanel.Children.Add(getParagraph(Properties.Resources.help_comment));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_order_number));
            spanel.Children.Add(getParagraph(Properties.Resources.help_orderNumber));

            spanel.Children.Add(getSubtitle(Properties.Resources.text_project_code));
            spanel.Children.Add(getParagraph(Properties.Resources.help_projectCode));
        }

    }
}
