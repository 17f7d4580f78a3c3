// Stands in for SQLite.Net-PCL's platform types (SQLite.Net.Interop.ISQLitePlatform and
// SQLite.Net.Platform.Generic.SQLitePlatformGeneric). sqlite-net-pcl finds its native library itself.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.Generic
{
    public class SQLitePlatformGeneric : SQLite.Net.Interop.ISQLitePlatform
    {
    }
}
