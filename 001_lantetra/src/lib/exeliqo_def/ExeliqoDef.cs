namespace lantetra.lib.exeliqo_def
{
  /// <summary>
  /// This class holds the mapping between group ids and bit positions
  /// </summary>
  public static class ExeliqoDef
  {
    /// <summary>
    /// The index is the group id minus 1 and the value is the bit position. 0xFF marks ids 6
    /// (parameter protection), 8 and 9, which have no bit. Callers receive this array itself, so
    /// writing to it changes the mapping for everyone.
    /// </summary>
    private static byte[] _mapGroupIdOnBitPos = { 0x00, 0x04, 0x03, 0x02, 0x05 , 0xFF, 0x01, 0xFF, 0xFF, 0x06 };

    /// <summary>
    /// Returns the mapping from group id to bit position
    /// </summary>
    /// <remarks>
    /// The first group has id 1 (id 0 is the root), so group id N reads index N - 1.
    /// </remarks>
    public static byte[] MAP_GROUP_ID_ON_BIT_POS
    {
      get
      {
        return _mapGroupIdOnBitPos;
      }
    }
  }
}
