using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.structs;
using lantetra.uc.button;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Main navigation of the ECG module. The controller builds a new one whenever the connection
    /// or selection state changes, so the buttons shown follow the state passed in.
    /// </summary>
    public class EcgNavi : Uc_Ecg_Navi
    {
        private ButtonExeliqo _buttonNewProject = new ButtonNewProject();
        private ButtonExeliqo _buttonOpen = new ButtonOpen();
        private ButtonExeliqo _buttonParameterization = new ButtonParameterization();
        private ButtonExeliqo _buttonMonitoring = new ButtonMonitoring();
        private ButtonExeliqo _buttonProgramming = new ButtonProgramming();
        private ButtonExeliqo _buttonFirmwareUpdate = new ButtonFirmwareUpdate();

        public EcgNavi(EcgController pController, ConnectionInfo_t pConnectionInfo) : base(pController)
        {
            int row = 0;

            addButton(_buttonNewProject, row, 0);
            addButton(_buttonOpen, row += 2, 0);

            // The settings and monitors are read for the selected ECG and firmware.
            if (pConnectionInfo.EcgSelected)
            {
                addButton(_buttonParameterization, row += 2, 0);

                if (pConnectionInfo.IsAnyDeviceConnected)
                {
                    addButton(_buttonMonitoring, row += 2, 0);
                }
            }

            addButton(_buttonProgramming, row += 2, 0);
            addButton(_buttonFirmwareUpdate, row += 2, 0);
        }

        /// <summary>
        /// Returns true when a view was opened, so the clicked button stays marked.
        /// </summary>
        protected override bool handleClickEvent(ButtonExeliqo sender)
        {
            bool lockButton = true;

            if (sender == _buttonNewProject)
            {
                lockButton = _controller.loadView(View.VIEW_ECG_NEW_PROJECT);
            }
            else if (sender == _buttonOpen)
            {
                // Opening loads the entry page itself; the button only starts the dialog.
                _controller.openEventHandler();
                lockButton = false;
            }
            else if (sender == _buttonParameterization)
            {
                _controller.loadView(View.VIEW_ECG_CFG);
            }
            else if (sender == _buttonMonitoring)
            {
                _controller.loadView(View.VIEW_ECG_MONITORING);
            }
            else if (sender == _buttonProgramming)
            {
                _controller.loadView(View.VIEW_ECG_PROGRAMMING);
            }
            else if (sender == _buttonFirmwareUpdate)
            {
                button_FirmwareUpdate_Click(sender, null);
            }
            else
            {
                lockButton = false;
            }

            return lockButton;
        }
    }
}
