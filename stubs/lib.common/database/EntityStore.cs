// Stand-in for the maker's data-access library, which cannot be had: keeps entities in SQLite, a table per
// class and a column per public field of a simple type, in the file <connection name>.db.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace lib.common.database
{
    public class EntityStore
    {
        private readonly String connString;

        public EntityStore(String iConnectionName)
        {
            connString = "Data Source=" + iConnectionName + ".db";
        }

        public void Insert(IEnumerable<Object> iEntities)
        {
            using (SqliteConnection conn = new SqliteConnection(connString))
            {
                conn.Open();
                SqliteTransaction tran = conn.BeginTransaction();
                foreach (Object entity in iEntities)
                {
                    FieldInfo[] fields = Table(conn, entity.GetType());
                    SqliteCommand cmd = new SqliteCommand("INSERT INTO " + entity.GetType().Name + " VALUES (" + String.Join(",", fields.Select(f => "@" + f.Name)) + ")", conn);
                    foreach (FieldInfo f in fields)
                        cmd.Parameters.AddWithValue("@" + f.Name, f.GetValue(entity));
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }

        public Int32 Delete(Type iEntityType, String iSpanSourceId)
        {
            using (SqliteConnection conn = new SqliteConnection(connString))
            {
                conn.Open();
                Table(conn, iEntityType);
                SqliteCommand cmd = new SqliteCommand("DELETE FROM " + iEntityType.Name + " WHERE @id IS NULL OR SPAN_SOURCE_ID = @id", conn);
                cmd.Parameters.AddWithValue("@id", iSpanSourceId);
                return cmd.ExecuteNonQuery();
            }
        }

        private static FieldInfo[] Table(SqliteConnection iConn, Type iType)
        {
            FieldInfo[] fields = iType.GetFields().Where(f => f.FieldType == typeof(String) || f.FieldType == typeof(decimal)).ToArray();
            new SqliteCommand("CREATE TABLE IF NOT EXISTS " + iType.Name + " (" + String.Join(",", fields.Select(f => f.Name)) + ")", iConn).ExecuteNonQuery();
            return fields;
        }
    }
}
