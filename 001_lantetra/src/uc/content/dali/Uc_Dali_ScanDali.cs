/*
 * A WPF user control that keeps the controller passed to its constructor and builds its
 * XAML-defined layout. Its initialize and destruct methods, required by its two interfaces, have
 * empty bodies.
 */
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using lantetra.lib.project;

namespace lantetra.uc.content.dali
{
    /// <summary>
    /// Interaction logic for Uc_Dali_ScanDali.xaml
    /// </summary>
    public partial class Uc_Dali_ScanDali : UserControl, IDestructable, IInitializable
    {
        private DaliController _controller = null;

        private delegate void dispatcherCallback(EcgProject pProject);

        public Uc_Dali_ScanDali(DaliController pController)
        {
            _controller = pController;
            // Loads the XAML markup for this control and creates its child elements.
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
