/*
 * Appends a fixed-height row to a WPF grid; a null grid is silently ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace lantetra.lib.grid_manager
{
  static class GridManager
  {
    public static void addRow(Grid pGrid, double pHeight)
    {
      if (pGrid != null)
      {
        RowDefinition _rowDef = new RowDefinition();
        _rowDef.Height = new GridLength(pHeight);

        pGrid.RowDefinitions.Add(_rowDef);
      }
    }
  }
}
