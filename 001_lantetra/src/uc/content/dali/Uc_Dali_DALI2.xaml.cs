/*
 * Shows a DALI-2 page whose radio buttons record the chosen addressing mode in a byte field. It
 * holds a DaliController but makes no calls to it, and its destruct and initialize are empty.
 */
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.interfaces;

namespace lantetra.uc.content.dali
{
	public partial class Uc_Dali_DALI2 : UserControl , IDestructable , IInitializable
	{
		private DaliController _controller = null;

		private delegate void dispatcherCallback(lib.project.EcgProject pProject);

		/// <summary>
		/// Set only by the three radio handlers: 1 for broadcast, 2 for address, 3 for group. It
		/// stays 0 until one of them fires.
		/// </summary>
		private byte AdressStatus;

		public Uc_Dali_DALI2(DaliController pController)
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

		private void Dali2BroadcastRadio_Checked(object sender, RoutedEventArgs e)
		{
			AdressStatus = 1;
		}

		private void Dali2AddressRadio_Checked(object sender, RoutedEventArgs e)
		{
			AdressStatus = 2;
		}

		private void Dali2GroupRadio_Checked(object sender, RoutedEventArgs e)
		{
			AdressStatus = 3;
		}
	}
}
