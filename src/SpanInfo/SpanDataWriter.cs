/*
 * Keeps the database connection name in a private static field set once by its static constructor.
 */
using System;
using lib.common.database;
using lib.span.DataEntity;


namespace lib.span.SpanInfo
{
    public static class SpanDataWriter
    {
        private static String DbConnection;

        static SpanDataWriter()
        {      
            DbConnection    = "SDRiskDataEntity";
        }
    }
}
