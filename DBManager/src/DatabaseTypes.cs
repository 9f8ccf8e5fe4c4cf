using Peldatro;
using log4net;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;

namespace DBManager
{
    /// <summary>
    /// Common column types shared by all engines. UNKNOWN is zero, so it is the default value of an
    /// unset field.
    /// </summary>
    public enum FieldType
    {
        UNKNOWN = 0,//никогда не ставить в параметрах эту константу

        INTEGER,//int (4 байта)
        SMALLINT,//short (2 байта)

        VARCHAR,

        BLOB,

        TIME,
        TIMESTAMP,
        DATETIME,

        IMAGE,
        TINYINT,
        MEDIUMINT,
        BIGINT,
        DECIMAL,
        CHAR,
        TEXT,
        JSON,
        POINT
    }

    /// <summary>
    /// Database engine kind. Unknown is zero; MySQL appears twice, once per client (ODBC and .NET).
    /// </summary>
    public enum DatabaseTypes //тип БД
    {
        Unknown = 0,
        Firebird,
        MSSQL,
        MySQL_Odbc,
        MySQL_Net
    }

}
