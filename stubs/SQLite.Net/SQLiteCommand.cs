// Stands in for SQLite.Net-PCL's SQLite.Net.SQLiteCommand (only the members lantetra calls).
// Like the old library it fills classes and structs (boxed), matches columns to public settable
// properties by name (case-insensitive), ignores unmatched columns and sets NULL columns to null/default.
// sqlite-net-pcl's own ExecuteQuery does neither, so the rows are read here through its SQLite3 API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLitePCL;
using SQLite3 = SQLite.SQLite3;
using SQLiteException = SQLite.SQLiteException;

namespace SQLite.Net
{
    public class SQLiteCommand
    {
        private readonly SQLite.SQLiteConnection _connection;
        private readonly string _sql;
        private readonly object[] _args;

        internal SQLiteCommand(SQLite.SQLiteConnection pConnection, string pSql, object[] pArgs)
        {
            _connection = pConnection;
            _sql = pSql;
            _args = pArgs;
        }

        /// <summary>
        /// Returns the number of rows changed.
        /// </summary>
        public int ExecuteNonQuery()
        {
            sqlite3_stmt stmt = prepare();
            try
            {
                SQLite3.Result result = SQLite3.Step(stmt);
                if (result != SQLite3.Result.Done)
                {
                    throw SQLiteException.New(result, SQLite3.GetErrmsg(_connection.Handle));
                }
                return SQLite3.Changes(_connection.Handle);
            }
            finally
            {
                SQLite3.Finalize(stmt);
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or default(T) for no row or NULL.
        /// </summary>
        public T ExecuteScalar<T>()
        {
            sqlite3_stmt stmt = prepare();
            try
            {
                SQLite3.Result result = SQLite3.Step(stmt);
                if (result == SQLite3.Result.Row)
                {
                    object value = readColumn(stmt, 0, typeof(T));
                    return value == null ? default(T) : (T)value;
                }
                if (result != SQLite3.Result.Done)
                {
                    throw SQLiteException.New(result, SQLite3.GetErrmsg(_connection.Handle));
                }
                return default(T);
            }
            finally
            {
                SQLite3.Finalize(stmt);
            }
        }

        public List<T> ExecuteQuery<T>()
        {
            List<T> rows = new List<T>();
            sqlite3_stmt stmt = prepare();
            try
            {
                // Columns are matched by property name only; SQLite.Net-PCL's table mapping also
                // honours [Column] names and skips [Ignore] properties.
                PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetSetMethod() != null).ToArray();
                PropertyInfo[] columns = new PropertyInfo[SQLite3.ColumnCount(stmt)];
                for (int i = 0; i < columns.Length; i++)
                {
                    string name = SQLite3.ColumnName16(stmt, i);
                    columns[i] = properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                }

                SQLite3.Result result;
                while ((result = SQLite3.Step(stmt)) == SQLite3.Result.Row)
                {
                    // boxed, so that setters of structs change the instance that is added
                    object row = Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] != null)
                        {
                            columns[i].SetValue(row, readColumn(stmt, i, columns[i].PropertyType));
                        }
                    }
                    rows.Add((T)row);
                }
                if (result != SQLite3.Result.Done)
                {
                    throw SQLiteException.New(result, SQLite3.GetErrmsg(_connection.Handle));
                }
            }
            finally
            {
                SQLite3.Finalize(stmt);
            }
            return rows;
        }

        private sqlite3_stmt prepare()
        {
            sqlite3_stmt stmt = SQLite3.Prepare2(_connection.Handle, _sql);
            for (int i = 0; i < _args.Length; i++)
            {
                bind(stmt, i + 1, _args[i]);
            }
            return stmt;
        }

        /// <summary>
        /// Only null, strings, byte arrays, floating-point values and values Convert.ToInt64
        /// accepts can be bound. A DateTime, Guid or TimeSpan throws here when bound, and throws
        /// again when read in readColumn, whereas SQLite.Net-PCL stores and reads these types.
        /// </summary>
        private static void bind(sqlite3_stmt pStmt, int pIndex, object pValue)
        {
            if (pValue == null)
            {
                SQLite3.BindNull(pStmt, pIndex);
            }
            else if (pValue is string text)
            {
                SQLite3.BindText(pStmt, pIndex, text, -1, IntPtr.Zero);
            }
            else if (pValue is byte[] blob)
            {
                SQLite3.BindBlob(pStmt, pIndex, blob, blob.Length, IntPtr.Zero);
            }
            else if (pValue is double || pValue is float || pValue is decimal)
            {
                SQLite3.BindDouble(pStmt, pIndex, Convert.ToDouble(pValue));
            }
            else
            {
                // integers, bool and enums
                SQLite3.BindInt64(pStmt, pIndex, Convert.ToInt64(pValue));
            }
        }

        /// <summary>
        /// Reads the column as the target type asks (as the old library did); NULL gives null.
        /// </summary>
        private static object readColumn(sqlite3_stmt pStmt, int pIndex, Type pType)
        {
            if (SQLite3.ColumnType(pStmt, pIndex) == SQLite3.ColType.Null)
            {
                return null;
            }
            Type type = Nullable.GetUnderlyingType(pType) ?? pType;
            if (type == typeof(string))
            {
                return SQLite3.ColumnString(pStmt, pIndex);
            }
            if (type == typeof(byte[]))
            {
                return SQLite3.ColumnByteArray(pStmt, pIndex);
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                return Convert.ChangeType(SQLite3.ColumnDouble(pStmt, pIndex), type);
            }
            long value = SQLite3.ColumnInt64(pStmt, pIndex);
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (type == typeof(bool))
            {
                return value != 0;
            }
            return Convert.ChangeType(value, type);
        }
    }
}
