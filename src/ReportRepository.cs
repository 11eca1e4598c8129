/*
 * Runs four report stored procedures through Dapper and maps each result row to ReportModel. Each
 * method gets its own connection from the inherited GetConnection and sends the mela id, plus a
 * draw-time range for participation details, as named parameters. It then returns the rows as a
 * list. The methods share no state, so they can be called in any order.
 */
using Dapper;
using QualeLia.Abstraction.Services;
using QualeLia.Abstraction.ViewDataModels;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using QualeLia.Common;
namespace QualeLia.DataRepository.Repositories
{
    public class ReportRepository : BaseRepository<BaseDataTableEntity>, IReportRepository
    {
        /// <summary>
        /// Holds the same configuration handed to the base constructor; the null check below runs
        /// only after the base constructor has already received it.
        /// </summary>
        public IConfiguration appConfig;

        public ReportRepository(IConfiguration config) : base(config)
        {
            appConfig = config ?? throw new ArgumentNullException(nameof(config));
        }

 
        /// <summary>
        /// Returns mela-wise draw results; a null melaId is sent as a null parameter value, and
        /// what that selects is decided by the procedure.
        /// </summary>
        public async Task<List<ReportModel>> RPTMelaWiseDrawResult(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var _dynamicParameters = new DynamicParameters();

                    // The parameter names must match the stored procedure's parameter names
                    // exactly, or the call fails at run time.
                    _dynamicParameters.Add("in_melaid", melaId);
                
                    // ToList runs inside the using block, so all rows are read before the
                    // connection is disposed.
                    return (await conn.QueryAsync<ReportModel>(Procedures.RPTMelaWiseDrawResult, _dynamicParameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Same pattern as the mela-wise report, but runs the category-wise procedure.
        /// </summary>
        public async Task<List<ReportModel>> RPTCategoryWiseDrawResult(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var _dynamicParameters = new DynamicParameters();

                    _dynamicParameters.Add("in_melaid", melaId);
                
                    return (await conn.QueryAsync<ReportModel>(Procedures.RPTCategoryWiseDrawResult, _dynamicParameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        
        /// <summary>
        /// Same pattern again, for the sub-category-wise procedure.
        /// </summary>
        public async Task<List<ReportModel>> RPTSubCategoryWiseDrawResult(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var _dynamicParameters = new DynamicParameters();

                    _dynamicParameters.Add("in_melaid", melaId);
                
                    return (await conn.QueryAsync<ReportModel>(Procedures.RPTSubCategoryWiseDrawResult, _dynamicParameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

          /// <summary>
          /// Either date may be null and is passed on unchanged; the procedure decides how an
          /// open-ended range is treated.
          /// </summary>
          public async Task<List<ReportModel>> RPTMelaParticipationDetails(long? melaId,DateTime? dtFromDrawDate,DateTime? dtToDrawDate)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var _dynamicParameters = new DynamicParameters();

                    _dynamicParameters.Add("in_melaid", melaId);
                    _dynamicParameters.Add("in_frommeladrawtime", dtFromDrawDate);
                    _dynamicParameters.Add("in_tomeladrawtime", dtToDrawDate);
                 
                    return (await conn.QueryAsync<ReportModel>(Procedures.RPTMelaParticipationDetails, _dynamicParameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
