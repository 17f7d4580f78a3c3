/*
 * WPF user control that stores the DaliController given at construction and then builds its
 * XAML-defined layout; its IInitializable and IDestructable methods, initialize and destruct,
 * contain no statements.
 */
using lantetra.lib.controller;
using lantetra.lib.project;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows.Controls;
using lantetra.lib.interfaces;

namespace lantetra.uc.content.dali
{
    /// <summary>
    /// Interaction logic for uc_dali_monitoring.xaml
    /// </summary>
    public partial class Uc_Dali_Monitoring : UserControl,
                                      IDestructable,
                                      IInitializable
    {
        private delegate void dispatcherCallback(EcgProject pProject);

        private DaliController _controller = null;

        public Uc_Dali_Monitoring(DaliController pController)
        {
            // The controller is assigned before InitializeComponent, so the field is already set
            // while the XAML layout is being loaded.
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
