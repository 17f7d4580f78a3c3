/*
 * Sets up the main module view for the module the caller chooses. Each handled case first gives
 * the shared ExeliqoCore instance a communicator type. It then passes that instance, the database
 * connection and the view's five content controls to a module-specific controller. The ECG test
 * module uses CommunicatorType.FILE_STREAM, while the ECG and DALI modules use
 * CommunicatorType.SERIAL_AUTO; both ECG variants get an EcgController and DALI gets a
 * DaliController.
 */
using lantetra.lib.controller;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using _exeliqo.lib.core;
using lantetra.lib.enums;
using SQLite.Net;
using _velrobex.lib.enums;

namespace lantetra
{
    /// <summary>
    /// Interaktionslogik für UserControl_Main.xaml
    /// </summary>
    public partial class Uc_ModuleMain : UserControl
    {
        /// <summary>
        /// Each view gets its own core instance, which is configured in the constructor before any
        /// controller receives it.
        /// </summary>
        private _exeliqo.lib.core.Exeliqo _velrobex = new ExeliqoCore();
        private lantetra.lib.controller.Controller _controller = null;

        public Uc_ModuleMain(SQLiteConnection pDbConnection, VelrobexModule pModule)
        {
            this.InitializeComponent();

            // The communicator is set before the controller is created, so the core passed to the
            // controller already carries it.
            switch (pModule)
            {
                case VelrobexModule.MODULE_TEST_ECG:
                    this._velrobex.setCommunicator(CommunicatorType.FILE_STREAM, null);
                    this._controller = new lantetra.lib.controller.EcgController(this._velrobex, pDbConnection, this.cc_header, cc_main, cc_navi, cc_footer, cc_info);
                    break;
                case VelrobexModule.MODULE_ECG:
                    this._velrobex.setCommunicator(CommunicatorType.SERIAL_AUTO, null);
                    this._controller = new lantetra.lib.controller.EcgController(this._velrobex, pDbConnection, cc_header, cc_main, cc_navi, cc_footer, cc_info);
                    break;
                case VelrobexModule.MODULE_DALI:
                    this._velrobex.setCommunicator(CommunicatorType.SERIAL_AUTO, null);
                    this._controller = new lantetra.lib.controller.DaliController(this._velrobex, pDbConnection, cc_header, cc_main, cc_navi, cc_footer, cc_info);
                    break;
                case VelrobexModule.MODULE_LMS:
                    break;
                case VelrobexModule.MODULE_HCL:
                    break;
            }
        }
    }
}
