/*
 * Plain data holder for one selectable value of a setting: an integer Value paired with a resource
 * symbol string, plus a row id and a display order. The two-argument constructor sets only Value
 * and ResourceSymbol, so RowId and OptionOrder stay 0 until assigned.
 */
using System;
using System.ComponentModel;

namespace lantetra.lib.ecg_setting_option
{
  public class EcgSettingOption
  {
    #region [Fields]
    private UInt32 _rowid = 0;
    private int _value = 0;
    private UInt32 _option_order = 0;
    private string _resourceSymbol = string.Empty;
    #endregion

    #region [Constructors]
    public EcgSettingOption()
    {
      
    }

    public EcgSettingOption(int pValue, string pResourceSymbol)
    {
      this._value = pValue;
      this._resourceSymbol = pResourceSymbol;
    }

    #endregion

    #region [Properties]
    /// <summary>
    /// Browsable(false) keeps this bookkeeping id out of property browsers, and OptionOrder below
    /// is hidden the same way.
    /// </summary>
    [Browsable(false)]
    public uint RowId
    {
      get
      {
        return _rowid;
      }
      set
      {
        _rowid = value;
      }
    }

    [Browsable(false)]
    public uint OptionOrder
    {
      get
      {
        return _option_order;
      }
      set
      {
        _option_order = value;
      }
    }

    public int Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    public string ResourceSymbol
    {
      get
      {
        return _resourceSymbol;
      }
      set
      {
        _resourceSymbol = value;
      }
    }

    #endregion
  }
}
