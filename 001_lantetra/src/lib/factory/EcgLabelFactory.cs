/*
 * Builds the label object for the controller's current ECG type id and passes the controller on;
 * ids 1 to 6 give label variants A to F. OrderPdf uses the produced label to encode settings into
 * its data-matrix code.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_label;
using lantetra.lib.exception;

namespace lantetra.lib.factory
{
  class EcgLabelFactory
  {
    #region [Fields]
    EcgController _controller = null;
    #endregion

    #region [Constructors]
    public EcgLabelFactory(EcgController pController)
    {
      _controller = pController;
    }
    #endregion

    #region [Methods]
    public EcgLabel produceEcgLabel()
    {
      uint _ecgTypeId = _controller.getEcgTypeId();
      EcgLabel _producedObject = null;

      switch (_ecgTypeId)
      {
        case 0x01:
          _producedObject = new EcgLabel_A(_controller);
          break;

        case 0x02:
          _producedObject = new EcgLabel_B(_controller);
          break;

        case 0x03:
          _producedObject = new EcgLabel_C(_controller);
          break;

        case 0x04:
          _producedObject = new EcgLabel_D(_controller);
          break;

        case 0x05:
          _producedObject = new EcgLabel_E(_controller);
          break;

        case 0x06:
          _producedObject = new EcgLabel_F(_controller);
          break;

        // default skipped on purpose
      }

      // The result is null for any other id, and OrderPdf.print turns that null into an
      // UnknownEcgLabelException.
      return _producedObject;
    }
    #endregion
  }
}
