/*
 * Builds the factory-mode programming panel and starts a write in that mode. The constructor adds
 * one button row and places the write button over it. The write handler sets the mode to FACTORY
 * and then hands over to the inherited write. While another action is running, a click starts
 * nothing and only releases the write button again, unless a write is the running action.
 */
using System;

using lantetra.lib.exception;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.interfaces;
using System.Windows.Controls.Primitives;
using lantetra.lib.registry_manager;
using lantetra.uc.button;
using lantetra.lib.project;

namespace lantetra.uc.content
{
    class Uc_Ecg_ProgrammingFactory : Uc_Ecg_ProgrammingAction
    {
        #region Constructors

        public Uc_Ecg_ProgrammingFactory(EcgController pController) : base(pController)
        {
            addButtonRow();

            _buttonWrite.assignButtonClickEventHandler(write);

            Grid.SetColumn(_buttonWrite, 0);
            Grid.SetColumnSpan(_buttonWrite, 3);
            Grid.SetRow(_buttonWrite, 0);
            Grid.SetRowSpan(_buttonWrite, 5);
            Grid_ProgrammingAction.Children.Add(_buttonWrite);
        }

        #endregion

        #region Read and Write
        protected override void write(Object sender, EventArgs e)
        {
            if (!_actionOngoing)
            {
                // The mode is set before the inherited write is called, so FACTORY is in place
                // when it runs.
                _programmingMode = ProgrammingMode.FACTORY;
                base.write(sender, e);
            }
            else
            {
                if (!_writeOngoing)
                {
                    _buttonWrite.unlockButtonState();
                }
            }
        } // write()
        #endregion
    } // class Uc_Ecg_ProgrammingFactory
} // namespace lantetra.uc.content
