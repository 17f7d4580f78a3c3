/*
 * Data holder pairing a numeric id with a version string and the ECG type id it belongs to. The
 * two-argument constructor fills only the id and the version, leaving EcgTypeId at 0 until it is
 * set through its property.
 */
using System;

namespace lantetra.lib.fw_version
{
  public class FwVersion
  {
    #region [Fields]
    private UInt32 _id = 0;
    private string _version = String.Empty;
    private UInt32 _ecgTypeId = 0;
    #endregion

    #region [Constructors]
    
    public FwVersion()
    {
      
    }

    public FwVersion(UInt32 pId, string pVersion)
    {
      _id = pId;
      _version = pVersion;
    }
    #endregion

    #region [Properties]
    public UInt32 ID
    {
      get
      {
        return _id;
      }
      set
      {
        _id = value;
      }
    }
    
    public string Version
    {
      get
      {
        return _version;
      }
      set
      {
        _version = value;
      }
    }
    
    public UInt32 EcgTypeId
    {
      get
      {
        return _ecgTypeId;
      }
      set
      {
        _ecgTypeId = value;
      }
    }
    #endregion
  }
}
