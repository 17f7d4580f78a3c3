/*
 * Builds the main menu after login: three module buttons are created in code and added to
 * StackPanel_Grid, and each one replaces the hosting MainWindow's content with a Uc_ModuleMain for
 * its module. The database connection handed over by the login screen is kept only to pass it on
 * to that module screen.
 */
using lantetra.lib.enums;
using lantetra.uc.button;
using SQLite.Net;
using System;
using System.Windows;
using System.Windows.Controls;

namespace lantetra
{
    // === === ===
    /// <summary>
    /// Interaction logic for Uc_Main.xaml
    /// </summary>
    // === === ===
    public partial class Uc_Main : System.Windows.Controls.UserControl
    {        
        /// <summary>
        /// Used only to pass on to the chosen module screen.
        /// </summary>
        private SQLiteConnection _dbConnection = null;

        public Uc_Main(SQLiteConnection pDbConnection)
        {
            _dbConnection = pDbConnection;
         
            // Must run before StackPanel_Grid is used below.
            InitializeComponent();

            ButtonExeliqo buttonEcg = new ButtonEcg();
            buttonEcg.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(button_ECG_Click));
            // Only the ECG button gets a tooltip.
            buttonEcg.ToolTip = lantetra.Properties.Resources.ToolTip_ModuleEcg;
            Grid.SetRow(buttonEcg, 0);
            Grid.SetColumn(buttonEcg, 0);
            this.StackPanel_Grid.Children.Add(buttonEcg);

            ButtonExeliqo buttonDali= new ButtonDali360();
            buttonDali.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(button_DALI360_Click));
            Grid.SetRow(buttonDali, 0);
            Grid.SetColumn(buttonDali, 2);
            this.StackPanel_Grid.Children.Add(buttonDali);

            ButtonExeliqo buttonTestEcg = new ButtonTestEcg();
            buttonTestEcg.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(button_Test_ECG_Click));
            Grid.SetRow(buttonTestEcg, 0);
            Grid.SetColumn(buttonTestEcg, 4);
            this.StackPanel_Grid.Children.Add(buttonTestEcg);
        }

        /// <summary>
        /// Each handler casts Parent to MainWindow, so it relies on this control being the window's
        /// direct content.
        /// </summary>
        private void button_ECG_Click(object sender, EventArgs e)
        {
            (this.Parent as MainWindow).Content = new Uc_ModuleMain(_dbConnection, VelrobexModule.MODULE_ECG);
        }

        private void button_Test_ECG_Click(object sender, EventArgs e)
        {
            (this.Parent as MainWindow).Content = new Uc_ModuleMain(_dbConnection, VelrobexModule.MODULE_TEST_ECG);
        }

        private void button_DALI360_Click(object sender, EventArgs e)
        {
            (this.Parent as MainWindow).Content = new Uc_ModuleMain(_dbConnection, VelrobexModule.MODULE_DALI);
        }
    }
}
