/*
 * Declares the asynchronous fair, group and registration operations. Per the tests, the reads
 * return null when no fair, group or registration matches, and AddMelaRegistrationDetails and
 * CheckSecurityCodeForVarification report their outcome as a ResponseMessage.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using QualeLia.Abstraction.ViewDataModels;

namespace QualeLia.Abstraction.Repositories
{
    public interface IHomeRepository
    {
        Task<IEnumerable<MelaDetails>> GetPublishedMelaDetails();
        Task<MelaDetails> GetMelaDetailsByMelaId(long? melaId);
        Task<SHGDetails> GetSHGDetailsBySHGNo(string shgNo, long blockid);
        Task<List<SHGMemberDetails>> GetSHGMemberDetailsBySHGNo(string shgNo);
        Task<List<MelaApplicationDetails>> GetMelaApplicationDetailsByMelaId(long Id);
        /// <summary>
        /// Image rows come in as a DataTable with AttachmentName and AttachmentPath columns, as
        /// Db.Images builds them. The tests get ErrorCode 1 when the registration window is closed
        /// and 2 when the member already holds a registration for the fair.
        /// </summary>
        Task<ResponseMessage> AddMelaRegistrationDetails(MelaRegistrationDetails modelMelaRegistrationDetails, DataTable dtSubCategoryImgDetails);
        Task<MelaRegistrationDetails> GetMelaRegistrationDetailsByMelaRegistrationDetId(long? melaRegistrationDetId);
        Task<List<SelectedApplicantList>> GetSelectedApplicantList(long? melaId);
        Task<List<WaitingApplicantList>> GetWaitingApplicantList(long? melaId);
        Task<List<CancelledApplicantList>> GetCancelledApplicantList(long? melaId);
        Task<List<NotSelectedApplicantList>> GetNotSelectedApplicantList(long? melaId);
        Task<DashboardData> GetDashboardData(long? userId);
        /// <summary>
        /// In the tests, action is either "verify" or "cancel".
        /// </summary>
        Task<ResponseMessage> CheckSecurityCodeForVarification(long securitycode, long shgmemid, long melaid, long mobileNo, string action);
    }
}
