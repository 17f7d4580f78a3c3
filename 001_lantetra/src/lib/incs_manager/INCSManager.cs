/*
 * Case-sensitive substring test for "INCS" in an ECG name; a null name throws.
 */
using System;
using System.Linq;

namespace lantetra.lib.incs_manager
{
  class INCSManager
  {
    public static bool isINCS(string pEcgName)
    {
      bool _isINCS = pEcgName.Contains("INCS");

      return _isINCS;
    }
  }
}
