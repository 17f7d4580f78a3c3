/*
 * WPF user control that keeps the DaliController handed to its constructor and loads its XAML
 * layout; the initialize and destruct methods required by IInitializable and IDestructable have no
 * body.
 */
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using System.Windows.Controls;

namespace lantetra.uc.content.dali
{
    /// <summary>
    /// Interaction logic for uc_dali_devicereport.xaml
    /// </summary>
    public partial class Uc_Dali_DeviceReport : UserControl,
                                      IDestructable,
                                      IInitializable
    {
        private delegate void dispatcherCallback(EcgProject pProject);

        /// <summary>
        /// Assigned only in the constructor, and nothing else in this class reads or replaces it.
        /// </summary>
        private DaliController _controller = null;

        public Uc_Dali_DeviceReport(DaliController pController)
        {
            _controller = pController;
            InitializeComponent();
        }
        public void destruct()
        {
        }
        public void initialize()
        {
        }
    }
}
