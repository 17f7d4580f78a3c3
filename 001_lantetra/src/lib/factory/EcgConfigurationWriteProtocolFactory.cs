/*
 * Picks the configuration write protocol class that matches the controller's current ECG type id
 * and hands the same controller to the new object. Type ids 1 to 6 map to variants A to F. The id
 * is read on every call, so the result follows the controller's state at that moment.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_configuration_write_protocol;
using lantetra.lib.exception;

namespace lantetra.lib.factory
{
  class EcgConfigurationWriteProtocolFactory
  {
    #region [Fields]
    private EcgController _controller = null;
    #endregion

    #region [Constructors]
    public EcgConfigurationWriteProtocolFactory(EcgController pController)
    {
      _controller = pController;
    }
    #endregion

    #region [Methods]
    public EcgConfigurationWriteProtocol produceConfigurationWriteProtocol()
    {
      EcgConfigurationWriteProtocol _producedObject = null;
      uint _ecgTypeId = _controller.getEcgTypeId();
      // There is no default branch, so any id outside 1 to 6 leaves the result null and callers
      // must check it.
      switch (_ecgTypeId)
      {
        case 0x01:
          _producedObject = new EcgConfigurationWriteProtocol_A(_controller);
          break;

        case 0x02:
          _producedObject = new EcgConfigurationWriteProtocol_B(_controller);
          break;

        case 0x03:
          _producedObject = new EcgConfigurationWriteProtocol_C(_controller);
          break;

        case 0x04:
          _producedObject = new EcgConfigurationWriteProtocol_D(_controller);
          break;

        case 0x05:
          _producedObject = new EcgConfigurationWriteProtocol_E(_controller);
          break;

        case 0x06:
          _producedObject = new EcgConfigurationWriteProtocol_F(_controller);
          break;
      }

      return _producedObject;
    }
    #endregion
  }
}
