using lantetra.lib.controller;
using lantetra.lib.enumeration;
using lantetra.lib.exceptions;
using lantetra.lib.interfaces;
using lantetra.lib.program;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.model;
using lantetra.lib.dlc.toolbox.mbox;
using System.Windows.Threading;
using lantetra.lib.project;

namespace lantetra.uc.content.dali
{
    /// <summary>
    /// Interaction logic for Uc_Dali_ScanDali.xaml
    /// </summary>
    public partial class Uc_Dali_ScanDali : UserControl, IDestructable, IInitializable
    {
        /// <summary>
        /// Set only by the constructor and may be null, since the argument is stored without a
        /// check; nothing in this class reads it yet.
        /// </summary>
        private DaliController _controller = null;

        private delegate void dispatcherCallback(EcgProject pProject);

        /// <summary>
        /// The controller is stored before InitializeComponent so it is already set when the XAML
        /// buttons are built.
        /// </summary>
        public Uc_Dali_ScanDali(DaliController pController)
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
