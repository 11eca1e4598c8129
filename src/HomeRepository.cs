/*
 * Exposes data access for melas, SHGs and their members, mela applications and registrations,
 * applicant lists, dashboard figures and security-code checks, all through Dapper on PostgreSQL.
 * Each method opens its own connection with GetConnection inside a using block, so no connection
 * or transaction is shared between calls, and the methods can be called in any order. Reads that
 * return flattened rows, one per subcategory or attachment, are collapsed here into a single
 * object with child lists. Writes use CALL statements with InputOutput parameters that are copied
 * into a ResponseMessage. Every method rethrows any exception it catches, and several write it to
 * the console first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using QualeLia.Abstraction.Repositories;
using QualeLia.Abstraction.ViewDataModels;
using QualeLia.Common;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Npgsql;

namespace QualeLia.DataRepository.Repositories
{
    /// <summary>
    /// Repository over BaseDataTableEntity that implements IHomeRepository; all database work goes
    /// through the inherited GetConnection.
    /// </summary>
    public class HomeRepository : BaseRepository<BaseDataTableEntity>, IHomeRepository
    {
        /// <summary>
        /// Holds the same configuration instance that is handed to the base constructor.
        /// </summary>
        public IConfiguration appConfig;
        public HomeRepository(IConfiguration config) : base(config)
        {
            // The base constructor has already run with config by this point; this check then
            // throws ArgumentNullException named "config" when it is null.
            appConfig = config ?? throw new ArgumentNullException("config");
        }

        /// <summary>
        /// Returns published melas, one object per MelaId, each carrying its banner images; melas
        /// with no type-1 attachment are left out.
        /// </summary>
        public async Task<IEnumerable<MelaDetails>> GetPublishedMelaDetails()
        {
            try
            {
                using (var conn = GetConnection())
                {
                    // The procedure returns one row per mela attachment, so mela fields repeat
                    // across rows; Dapper buffers the rows by default, so the repeated LINQ passes
                    // below do not re-query.
                    var modelMelaList = await SqlMapper.QueryAsync<MelaDetails>(conn, Procedures.GetPublishedMelaDetails, null, commandType: CommandType.StoredProcedure);
                    // A null or empty result skips the grouping and is returned unchanged.
                    if (modelMelaList != null && modelMelaList.Any())
                    {
                        // Builds MelaId to banner list from rows with AttachmentTypeId 1, for
                        // example rows (5,a.jpg), (5,b.jpg) give {5: [a.jpg, b.jpg]}.
                        var bannersByMelaId = modelMelaList.Where(x => x.AttachmentTypeId == 1).GroupBy(x => x.MelaId).ToDictionary(g => g.Key, g => g.Select(m => new MelaBannerImgs { AttachmentTypeId = m.AttachmentTypeId, AttachmentName = m.AttachmentName, AttachmentPath = m.AttachmentPath }).ToList());

                        // Keeps the first row of each MelaId, drops it when the mela has no banner
                        // entry, and sets lstMelaBannerImgs on that row object; with melas 5 and 7
                        // where only 5 has type-1 rows, the result holds just mela 5 with [a.jpg,
                        // b.jpg].
                        modelMelaList = modelMelaList.GroupBy(x => x.MelaId).Select(g => g.First()).Where(m => bannersByMelaId.TryGetValue(m.MelaId, out var _)).Select(m => { m.lstMelaBannerImgs = bannersByMelaId[m.MelaId]; return m; }).ToList();
                    }

                    // After grouping this is a materialized List, so callers can enumerate it
                    // repeatedly.
                    return modelMelaList;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns one mela assembled from its flattened rows, or null when the procedure returns
        /// no rows; a null melaId is passed to the procedure as null.
        /// </summary>
        public async Task<MelaDetails> GetMelaDetailsByMelaId(long? melaId)
        {
            try
            {
                // Filled only when rows exist; otherwise the method returns null instead of this
                // empty object.
                var modelMelaDetails = new MelaDetails();
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaid", melaId);
                    var modelMelaList = await SqlMapper.QueryAsync<MelaDetails>(conn, Procedures.GetMelaDetailsByMelaId, parameters, commandType: CommandType.StoredProcedure);
                    // Count() walks the buffered result; zero rows lead to the null return below.
                    if (modelMelaList != null && modelMelaList.Count() > 0)
                    {
                        // Header fields are read from the first row only, because every row
                        // repeats them alongside a different subcategory or attachment.
                        modelMelaDetails.MelaId = modelMelaList.Select(x => x.MelaId).FirstOrDefault();
                        modelMelaDetails.MelaName = modelMelaList.Select(x => x.MelaName).FirstOrDefault();
                        modelMelaDetails.MelaLocation = modelMelaList.Select(x => x.MelaLocation).FirstOrDefault();
                        modelMelaDetails.RegistrationStartDate = modelMelaList.Select(x => x.RegistrationStartDate).FirstOrDefault();
                        modelMelaDetails.RegistrationEndDate = modelMelaList.Select(x => x.RegistrationEndDate).FirstOrDefault();
                        modelMelaDetails.MelaStartDate = modelMelaList.Select(x => x.MelaStartDate).FirstOrDefault();
                        modelMelaDetails.MelaEndDate = modelMelaList.Select(x => x.MelaEndDate).FirstOrDefault();
                        modelMelaDetails.PublishDate = modelMelaList.Select(x => x.PublishDate).FirstOrDefault();
                        modelMelaDetails.DrawDateTime = modelMelaList.Select(x => x.DrawDateTime).FirstOrDefault();
                        modelMelaDetails.TotalStall = modelMelaList.Select(x => x.TotalStall).FirstOrDefault();
                        modelMelaDetails.MelaTime = modelMelaList.Select(x => x.MelaTime).FirstOrDefault();
                        modelMelaDetails.IsDrawDone = modelMelaList.Select(x => x.IsDrawDone).FirstOrDefault();
                        modelMelaDetails.IsActive = modelMelaList.Select(x => x.IsActive).FirstOrDefault();
                        modelMelaDetails.CreateDate = modelMelaList.Select(x => x.CreateDate).FirstOrDefault();
                        modelMelaDetails.IsEditVisible = modelMelaList.Select(x => x.IsEditVisible).FirstOrDefault();
                        modelMelaDetails.TotalRegistration = modelMelaList.Select(x => x.TotalRegistration).FirstOrDefault();
                        // DistinctBy keeps the first row for each SubCategoryId, so rows with
                        // subcategories 3, 3, 4 give two entries; every entry is marked IsChecked
                        // true.
                        modelMelaDetails.subCategoryDetailsList = modelMelaList.DistinctBy(d => d.SubCategoryId).Select(m => new SubCategoryDetailsList { CategoryId = m.CategoryId, SubCategoryId = m.SubCategoryId, SubCategoryNameEn = m.SubCategoryNameEn, IsChecked = true }).ToList();
                        // Only AttachmentTypeId 1 rows become banners, deduplicated by
                        // AttachmentDetailId, so one banner repeated over two subcategory rows
                        // appears once.
                        modelMelaDetails.lstMelaBannerImgs = modelMelaList.Where(x => x.AttachmentTypeId == 1).DistinctBy(d => d.AttachmentDetailId).Select(m => new MelaBannerImgs { AttachmentTypeId = m.AttachmentTypeId, AttachmentName = m.AttachmentName, AttachmentPath = m.AttachmentPath }).ToList();
                        // Same deduplication as the banners, but for AttachmentTypeId 2 rows,
                        // which go into the document list.
                        modelMelaDetails.lstMelaDocuments = modelMelaList.Where(x => x.AttachmentTypeId == 2).DistinctBy(d => d.AttachmentDetailId).Select(m => new MelaDocuments { AttachmentTypeId = m.AttachmentTypeId, AttachmentName = m.AttachmentName, AttachmentPath = m.AttachmentPath }).ToList();
                    }
                    else
                    {
                        return null;
                    }
                    return modelMelaDetails;
                }
            }
            catch (Exception ex)
            {
                // Logs to the console, then the bare throw rethrows the exception with its
                // original stack trace.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up an SHG by number within a block; returns null when no row matches, and only the
        /// first row when several do.
        /// </summary>
        public async Task<SHGDetails> GetSHGDetailsBySHGNo(string shgNo, long blockid)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_shgno", shgNo);
                    parameters.Add("in_blockid", blockid);
                    return await SqlMapper.QueryFirstOrDefaultAsync<SHGDetails>(conn, Procedures.GetSHGDetailsBySHGNo, parameters, commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns every member row for the SHG number, or an empty list when there are none.
        /// </summary>
        public async Task<List<SHGMemberDetails>> GetSHGMemberDetailsBySHGNo(string shgNo)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_shgno", shgNo);
                    return (await SqlMapper.QueryAsync<SHGMemberDetails>(conn, Procedures.GetSHGMemberDetailsBySHGNo, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// The id is sent as in_id; the result is materialized so the connection can be disposed
        /// before the caller reads it.
        /// </summary>
        public async Task<List<MelaApplicationDetails>> GetMelaApplicationDetailsByMelaId(long Id)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_id", Id);
                    return (await SqlMapper.QueryAsync<MelaApplicationDetails>(conn, Procedures.GetMelaApplicationDetailsByMelaId, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Saves a mela registration through a PostgreSQL procedure and returns the id, error code
        /// and message it reports back.
        /// </summary>
        public async Task<ResponseMessage> AddMelaRegistrationDetails(MelaRegistrationDetails modelMelaRegistrationDetails, DataTable dtSubCategoryImgDetails)
        {
            // Replaced after a successful call; on failure the exception is rethrown, so this
            // initial value is never returned.
            var response = new ResponseMessage();
            try
            {
                using (var conn = GetConnection())
                {
                    // Uses a CALL text command rather than CommandType.StoredProcedure; the
                    // placeholder order must match the procedure's argument order.
                    var query = "CALL public.addmelaregistrationdetails(@in_melaregistrationdetid, @in_melaid, @in_shgid, @in_shgmemberid, @in_subcategoryid, @in_participantname, @in_participantmono, @in_otp, @in_userid, @in_ipaddress, @in_hostname, @in_dtSubCategoryImgDetails, @out_id, @out_errorcode, @out_msg)";
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaregistrationdetid", modelMelaRegistrationDetails.MelaRegistrationDetId);
                    parameters.Add("in_melaid", modelMelaRegistrationDetails.MelaId);
                    // shgDetails must not be null here, or a NullReferenceException is raised,
                    // logged and rethrown.
                    parameters.Add("in_shgid", modelMelaRegistrationDetails.shgDetails.SHGId);
                    parameters.Add("in_shgmemberid", modelMelaRegistrationDetails.shgMemberId);
                    // The subcategory comes from the nested melaDetails, which likewise must not
                    // be null.
                    parameters.Add("in_subcategoryid", modelMelaRegistrationDetails.melaDetails.SubCategoryId);
                    parameters.Add("in_participantname", modelMelaRegistrationDetails.ParticipantName);
                    parameters.Add("in_participantmono", modelMelaRegistrationDetails.ParticipantMoNo);
                    parameters.Add("in_otp", modelMelaRegistrationDetails.OTP);
                    parameters.Add("in_userid", modelMelaRegistrationDetails.UserId);
                    parameters.Add("in_ipaddress", modelMelaRegistrationDetails.IPAddress);
                    parameters.Add("in_hostname", modelMelaRegistrationDetails.HostName);
                    // Newtonsoft serializes the DataTable as a JSON array of row objects, which is
                    // wrapped in JsonParameter and sent as a single argument.
                    parameters.Add("in_dtSubCategoryImgDetails", new JsonParameter(JsonConvert.SerializeObject(dtSubCategoryImgDetails)));
                    // The outputs are InputOutput with starting values 0, 0 and "", so the CALL's
                    // INOUT arguments receive a value and their results can be read back after
                    // execution.
                    parameters.Add("@out_id", 0, direction: ParameterDirection.InputOutput);
                    parameters.Add("@out_errorcode", 0, direction: ParameterDirection.InputOutput);
                    parameters.Add("@out_msg", "", direction: ParameterDirection.InputOutput);
                    // A null commandType makes Dapper run the query as plain text.
                    await SqlMapper.ExecuteAsync(conn, query, parameters, commandType: null);
                    // Outputs are read as nullable longs and default to 0, so a null id or error
                    // code from the procedure becomes 0.
                    response = new ResponseMessage
                    {
                        Id = parameters.Get<long?>("@out_id") ?? 0,
                        ErrorCode = parameters.Get<long?>("@out_errorcode") ?? 0,
                        Msg = parameters.Get<string>("@out_msg")
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return response;
        }

        /// <summary>
        /// Loads one registration with its mela details from flattened rows, or returns null when
        /// nothing matches.
        /// </summary>
        public async Task<MelaRegistrationDetails> GetMelaRegistrationDetailsByMelaRegistrationDetId(long? melaRegistrationDetId)
        {
            try
            {
                // The mela fields go into a separate MelaDetails that is attached to the
                // registration as its melaDetails.
                var melaDetails = new MelaDetails();
                var modelMelaRegistrationDetails = new MelaRegistrationDetails();
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaregistrationdetid", melaRegistrationDetId);
                    // Rows are mapped to MelaDetails even though they describe a registration; the
                    // registration id and number are read from those same rows.
                    var modelMelaList = await SqlMapper.QueryAsync<MelaDetails>(conn, Procedures.GetMelaRegistrationDetailsByMelaRegistrationDetId, parameters, commandType: CommandType.StoredProcedure);
                    if (modelMelaList != null && modelMelaList.Count() > 0)
                    {
                        // All values come from the first row, since the header columns repeat on
                        // every row.
                        modelMelaRegistrationDetails.MelaRegistrationDetId = modelMelaList.Select(x => x.MelaRegistrationDetId).FirstOrDefault();
                        modelMelaRegistrationDetails.MelaRegistrationNo = modelMelaList.Select(x => x.MelaRegistrationNo).FirstOrDefault();
                        melaDetails.MelaId = modelMelaList.Select(x => x.MelaId).FirstOrDefault();
                        melaDetails.MelaName = modelMelaList.Select(x => x.MelaName).FirstOrDefault();
                        melaDetails.MelaLocation = modelMelaList.Select(x => x.MelaLocation).FirstOrDefault();
                        melaDetails.RegistrationStartDate = modelMelaList.Select(x => x.RegistrationStartDate).FirstOrDefault();
                        melaDetails.RegistrationEndDate = modelMelaList.Select(x => x.RegistrationEndDate).FirstOrDefault();
                        melaDetails.MelaStartDate = modelMelaList.Select(x => x.MelaStartDate).FirstOrDefault();
                        melaDetails.MelaEndDate = modelMelaList.Select(x => x.MelaEndDate).FirstOrDefault();
                        melaDetails.PublishDate = modelMelaList.Select(x => x.PublishDate).FirstOrDefault();
                        melaDetails.DrawDateTime = modelMelaList.Select(x => x.DrawDateTime).FirstOrDefault();
                        melaDetails.TotalStall = modelMelaList.Select(x => x.TotalStall).FirstOrDefault();
                        melaDetails.TotalRegistration = modelMelaList.Select(x => x.TotalRegistration).FirstOrDefault();
                        melaDetails.MelaTime = modelMelaList.Select(x => x.MelaTime).FirstOrDefault();
                        melaDetails.IsDrawDone = modelMelaList.Select(x => x.IsDrawDone).FirstOrDefault();
                        melaDetails.IsActive = modelMelaList.Select(x => x.IsActive).FirstOrDefault();
                        melaDetails.CreateDate = modelMelaList.Select(x => x.CreateDate).FirstOrDefault();
                        modelMelaRegistrationDetails.melaDetails = melaDetails;
                    }
                    else
                    {
                        return null;
                    }
                    return modelMelaRegistrationDetails;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the selected applicants for a mela as a list, empty when none; any exception is
        /// rethrown without logging.
        /// </summary>
        public async Task<List<SelectedApplicantList>> GetSelectedApplicantList(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaid", melaId);
                    return (await SqlMapper.QueryAsync<SelectedApplicantList>(conn, Procedures.GetSelectedApplicantList, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern as the selected list, using the waiting-list procedure.
        /// </summary>
        public async Task<List<WaitingApplicantList>> GetWaitingApplicantList(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaid", melaId);
                    return (await SqlMapper.QueryAsync<WaitingApplicantList>(conn, Procedures.GetWaitingApplicantList, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern, returning cancelled applicants for the mela.
        /// </summary>
        public async Task<List<CancelledApplicantList>> GetCancelledApplicantList(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaid", melaId);
                    return (await SqlMapper.QueryAsync<CancelledApplicantList>(conn, Procedures.GetCancelledApplicantList, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern, returning applicants not selected for the mela.
        /// </summary>
        public async Task<List<NotSelectedApplicantList>> GetNotSelectedApplicantList(long? melaId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_melaid", melaId);
                    return (await SqlMapper.QueryAsync<NotSelectedApplicantList>(conn, Procedures.GetNotSelectedApplicantList, parameters, commandType: CommandType.StoredProcedure)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the first dashboard row for the user, or null when the procedure returns no
        /// rows.
        /// </summary>
        public async Task<DashboardData> GetDashboardData(long? userId)
        {
            try
            {
                using (var conn = GetConnection())
                {
                    var parameters = new DynamicParameters();
                    parameters.Add("in_userid", userId);
                    return await SqlMapper.QueryFirstOrDefaultAsync<DashboardData>(conn, Procedures.GetDashboardData, parameters, commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Passes a security code, member, mela, mobile number and action to a PostgreSQL procedure
        /// and returns its verdict as a ResponseMessage.
        /// </summary>
        public async Task<ResponseMessage> CheckSecurityCodeForVarification(long securitycode, long shgmemid, long melaid, long mobileNo, string action)
        {
            var response = new ResponseMessage();
            try
            {
                using (var conn = GetConnection())
                {
                    // As in the registration save, a CALL text command; the placeholder order must
                    // match the procedure signature.
                    string query = "CALL public.checksecuritycodeforvarification(@in_securitycode, @in_shgmemid, @in_melaid, @in_mobileNo, @in_action, @out_id, @out_errorcode, @out_msg)";
                    DynamicParameters parameters = new DynamicParameters();
                    parameters.Add("in_securitycode", securitycode);
                    parameters.Add("in_shgmemid", shgmemid);
                    parameters.Add("in_melaid", melaid);
                    // The mobile number is sent as a long, so any leading zeros it had as text are
                    // not kept.
                    parameters.Add("in_mobileNo", mobileNo);
                    parameters.Add("in_action", action);
                    // Same InputOutput setup as the registration save, so the procedure's id,
                    // error code and message can be read after the call.
                    parameters.Add("@out_id", 0, direction: ParameterDirection.InputOutput);
                    parameters.Add("@out_errorcode", 0, direction: ParameterDirection.InputOutput);
                    parameters.Add("@out_msg", "", direction: ParameterDirection.InputOutput);
                    await SqlMapper.ExecuteAsync(conn, query, parameters, commandType: null);
                    // Unlike the registration save, the outputs are read as non-nullable long,
                    // with no default of 0.
                    response = new ResponseMessage
                    {
                        Id = parameters.Get<long>("@out_id"),
                        ErrorCode = parameters.Get<long>("@out_errorcode"),
                        Msg = parameters.Get<string>("@out_msg")
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            // Reached only after a successful call, since any failure is rethrown before this
            // point.
            return response;
        }
    }
}
