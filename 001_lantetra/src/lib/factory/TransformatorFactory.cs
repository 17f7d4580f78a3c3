/*
 * Chooses the value transformator for a setting in two ways: by the memory location the setting
 * occupies on the current ECG type, or by a numeric transformator id. The location path builds a
 * text key from the type letter, bank, offset, length and an optional suffix, then looks that key
 * up in a fixed table. Both paths fall back to VoidTransformator, so neither returns null.
 */
using lantetra.lib.controller;
using lantetra.lib.exception;
using lantetra.lib.interfaces;
using lantetra.lib.transformator;

namespace lantetra.lib.factory
{
  class TransformatorFactory
  {
    #region [Fields]
    private EcgController _controller = null;
    #endregion

    #region [Constructors]
    public TransformatorFactory(EcgController pController)
    {
      _controller = pController;
    }
    #endregion

    #region [Methods]
    public ITransformator produceTransformator(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, string pSuffix = "")
    {
      uint _ecgTypeId = _controller.getEcgTypeId();
      string _ecgTypeLetter = string.Empty;

      // An unknown type id leaves the letter empty, so the key starts with an underscore and ends
      // up at the fallback.
      switch (_ecgTypeId)
      {
        case 1:
          _ecgTypeLetter = "A";
          break;

        case 2:
          _ecgTypeLetter = "B";
          break;

        case 3:
          _ecgTypeLetter = "C";
          break;

        case 4:
          _ecgTypeLetter = "D";
          break;

        case 5:
          _ecgTypeLetter = "E";
          break;

        case 6:
          _ecgTypeLetter = "F";
          break;

        default:
          break;
      }

      // For example, type 3 with bank 3, offset 22 and length 1 gives "C_3_22_1", which selects
      // the dimming level transformator.
      string _identifier = _ecgTypeLetter + "_" + pMemoryBankNumber + "_" + pMemoryBankDataOffset + "_" + pMemoryBankDataLength;

      // The suffix separates two settings at the same location: type 3 with bank 255, offset 45
      // and length 22 gives the fractional transformator with suffix "x" but the output current
      // transformator with "y".
      if (pSuffix != string.Empty)
      {
        _identifier = _identifier + "_" + pSuffix;
      }
      else
      {
        //no suffix to add
      }

      ITransformator _transformator = getTransformatorByIdentifier(_identifier);
      return _transformator;
    }

    /// <summary>
    /// Static lookup by id: 1, 2 and 3 pick the dimming level, temperature and fractional
    /// transformators, and any other id keeps the void one created first.
    /// </summary>
    public static ITransformator produceTransformator(uint pTransformatorId)
    {
      ITransformator _producedObject = new VoidTransformator();

      switch (pTransformatorId)
      {
        case 1:
          _producedObject = new DimmingLevelTransformator_100_to_254();
          break;

        case 2:
          _producedObject = new TemperatureTransformator_PlusMinus25();
          break;

        case 3:
          _producedObject = new FractionalTransformator_Factor_10();
          break;
      }

      return _producedObject;
    }

    private ITransformator getTransformatorByIdentifier(string pIdentifier)
    {
      ITransformator _producedObject = null;

      switch (pIdentifier)
      {
        case "A_3_17_22_x":
        case "B_3_42_22_x":
        case "C_3_53_22_x":
        case "D_3_53_22_x":
        case "F_3_32_22_x":
          _producedObject = new TemperatureTransformator_PlusMinus25();
          break;

        case "A_3_11_1":
        case "B_3_37_1":
        case "C_3_22_1":
        case "D_3_22_1":
        case "F_3_27_1":
          _producedObject = new DimmingLevelTransformator_100_to_254();
          break;

        case "C_255_23_22_x":
        case "C_255_45_22_x":
        case "C_255_67_22_x":
        case "D_255_45_22_x":
        case "D_255_67_22_x":
          _producedObject = new FractionalTransformator_Factor_10();
          break;

        case "C_255_45_22_y":
        case "D_255_45_22_y":
          _producedObject = new OutputCurrentTransformator_LinearEquation_Times_5_Plus_250();
          break;

        case "E_3_24_2":
        case "E_3_26_2":
          _producedObject = new OutputCurrentTransformator_ToAmpere_Times_2_Power_15();
          break;

        default:
          _producedObject = new VoidTransformator();
          break;
      }

      return _producedObject;
    }
    #endregion
  }
}
