/*
 * Builds the monitoring page as a grid of tiles, one per EcgMonitor returned by the controller,
 * and starts monitoring once at least one tile exists. Each tile is a horizontal StackPanel
 * holding a value TextBlock and a name/unit block. It is wrapped in a StackPanelMonitor and
 * registered with the controller, which is what later updates the value. initialize clears the
 * controller's Monitors list before adding tiles, so re-initializing does not keep old entries.
 * Clicks on a tile pass the panel to the controller, and destruct stops monitoring.
 */
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.monitor;

namespace lantetra.uc.content
{
	public partial class Uc_Ecg_Monitoring : UserControl, IDestructable, IInitializable
	{
		/// <summary>
		/// Number of tiles placed side by side before the layout moves to a new grid row.
		/// </summary>
		private const uint NUM_MONITORS_PER_COLUMN = 4;

		private EcgController _controller = null;

		public Uc_Ecg_Monitoring(EcgController pController)
		{
			_controller = pController;
			InitializeComponent();
		}

		private void addMonitor(int pRow, int pColumn, EcgMonitor pMonitor)
		{
			// Create the StackPanel to put on each monitor field.
			StackPanel newStackPanel = new StackPanel {Orientation = Orientation.Horizontal};

			Grid.SetColumn(newStackPanel, pColumn);
			Grid.SetRow(newStackPanel, pRow);
			GridMonitoring.Children.Add(newStackPanel);

			// Add value TextBlock.
			newStackPanel.Children.Add(new TextBlock
			{
				Width = 80,
				Text = "0",
				FontSize = 28,
				VerticalAlignment = VerticalAlignment.Center,
				TextAlignment = TextAlignment.Right,
				Margin = new Thickness(0, 0, 10, 0),
			});

			// Create the StackPanel holding the monitor name and unit.
			StackPanel titleStackPanel = new StackPanel()
			{
				Orientation = Orientation.Vertical,
				VerticalAlignment = VerticalAlignment.Center
			};

			// Add monitor name.
			titleStackPanel.Children.Add(new TextBlock
			{
				Text = pMonitor.Name,
				VerticalAlignment = VerticalAlignment.Top
			});

			// Add units TextBlock.
			titleStackPanel.Children.Add(new TextBlock
			{
				Text = "[" + pMonitor.Unit + "]",
				VerticalAlignment = VerticalAlignment.Bottom
			});

			newStackPanel.Children.Add(titleStackPanel);

			// Add mouse click handling.
			newStackPanel.MouseUp += new System.Windows.Input.MouseButtonEventHandler(stackPanel_Click);

			// Add class for more infos.
			StackPanelMonitor stackPanelMonitor = new StackPanelMonitor(newStackPanel, pMonitor.ID, pMonitor.Name, pMonitor.Unit, pMonitor.MemoryBankNumber, pMonitor.MemoryBankDataOffset, pMonitor.MemoryBankDataLength, pMonitor.Enabled, pMonitor.TransformerId, pMonitor.EcgType);
			// The controller receives the wrapper holding the panel plus all monitor settings, so
			// it can find the monitor again from a clicked StackPanel.
			_controller.addMonitor(stackPanelMonitor);
			// Called after registration, so the tile can show its first value before the
			// monitoring thread starts.
			stackPanelMonitor.update();
		}

		private void stackPanel_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The handler is attached only to tile StackPanels in addMonitor, so sender is always
			// such a panel here.
			StackPanel stackPanel = sender as StackPanel;
			_controller.monitorClickEventHandler(stackPanel);
		}

		public void destruct()
		{
			_controller.stopMonitoring();
		}

		public void initialize()
		{
			// Clear monitor list.
			_controller.Monitors.Clear();
			// Add monitors.
			System.Collections.Generic.List<EcgMonitor> monitors = _controller.getMonitors();
			// With a null or empty list no tiles are added and monitoring is not started.
			if (monitors != null && monitors.Count > 0)
			{
				int monitorRow = 0;
				int monitorColumn = 0; // Start column must be 0.
				// Rows and columns both advance in steps of 2. For example, with 6 monitors the
				// positions are (0,0), (0,2), (0,4), (0,6), (2,0), (2,2).
				for (int i = 0; i < monitors.Count; i++)
				{
					// New row after NUM_MONITORS_PER_COLUMN entrys
					if (i != 0 && i % NUM_MONITORS_PER_COLUMN == 0)
					{
						monitorColumn = 0;
						monitorRow = monitorRow + 2;
					}

					addMonitor(monitorRow, monitorColumn, monitors[i]);

					monitorColumn = monitorColumn + 2;
				}

				// Start monitoring thread.
				_controller.startMonitoring();
			}
		}
	}
}
