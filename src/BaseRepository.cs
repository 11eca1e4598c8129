using Microsoft.Extensions.Configuration;
using Npgsql;

namespace QualeLia.DataRepository.Repositories
{
    public class BaseRepository<T>
    {
        private readonly IConfiguration config;

        public BaseRepository(IConfiguration config)
        {
            this.config = config;
        }

        /// <summary>
        /// A new, unopened connection built from the "DefaultConnection" connection string; Dapper
        /// opens and closes it around each call.
        /// </summary>
        protected NpgsqlConnection GetConnection()
        {
            return new NpgsqlConnection(config.GetConnectionString("DefaultConnection"));
        }
    }
}
