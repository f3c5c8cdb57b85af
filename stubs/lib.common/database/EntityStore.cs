// Stand-in for the maker's data-access library, which cannot be had: keeps entity objects in
// SQLite (Mono.Data.Sqlite), one table per entity class and one column per public field of a
// simple type. The connection name names the database file <name>.db in the working directory.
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

        /// <summary>Inserts the entities in one transaction, creating each table when first needed.</summary>
        public void Insert(IEnumerable<Object> iEntities)
        {
            using (SqliteConnection conn = Open())
            using (SqliteTransaction tran = conn.BeginTransaction())
            {
                foreach (Object entity in iEntities)
                {
                    FieldInfo[] fields = Columns(conn, entity.GetType());
                    using (SqliteCommand cmd = new SqliteCommand("INSERT INTO " + entity.GetType().Name + " (" +
                        String.Join(",", fields.Select(f => f.Name)) + ") VALUES (" +
                        String.Join(",", fields.Select(f => "@" + f.Name)) + ")", conn, tran))
                    {
                        foreach (FieldInfo f in fields)
                            cmd.Parameters.AddWithValue("@" + f.Name, f.GetValue(entity));
                        cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
        }

        /// <summary>Deletes the rows of one entity class's table, all or those of one SPAN_SOURCE_ID; returns the count.</summary>
        public Int32 Delete(Type iEntityType, String iSpanSourceId)
        {
            using (SqliteConnection conn = Open())
            {
                Columns(conn, iEntityType);
                using (SqliteCommand cmd = new SqliteCommand("DELETE FROM " + iEntityType.Name +
                    (iSpanSourceId == null ? "" : " WHERE SPAN_SOURCE_ID = @id"), conn))
                {
                    cmd.Parameters.AddWithValue("@id", iSpanSourceId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        private SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(connString);
            conn.Open();
            return conn;
        }

        private static FieldInfo[] Columns(SqliteConnection iConn, Type iType)
        {
            FieldInfo[] fields = iType.GetFields().Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(String) || f.FieldType == typeof(decimal)).ToArray();
            using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + iType.Name + " (" + String.Join(",", fields.Select(f => f.Name)) + ")", iConn))
                cmd.ExecuteNonQuery();
            return fields;
        }
    }
}
