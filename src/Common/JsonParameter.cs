using System.Data;
using Dapper;
using Npgsql;
using NpgsqlTypes;

namespace QualeLia.Common
{
    /// <summary>
    /// Sends a JSON text to PostgreSQL as a parameter of type json.
    /// </summary>
    public class JsonParameter : SqlMapper.ICustomQueryParameter
    {
        private readonly string value;

        public JsonParameter(string value)
        {
            this.value = value;
        }

        public void AddParameter(IDbCommand command, string name)
        {
            command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Json) { Value = value });
        }
    }
}
