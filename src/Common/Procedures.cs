/*
 * Collects the schema-qualified names of the PostgreSQL functions behind the repository reads as
 * compile-time string constants. Each constant is named after the interface method it serves.
 * Because the fields are const, their values are copied into calling assemblies at compile time,
 * so renaming a function means rebuilding those callers too. The names are lower case, the form
 * PostgreSQL gives unquoted identifiers.
 */
namespace QualeLia.Common
{
    /// <summary>
    /// Names of the database functions the repositories call as stored procedures (db/schema.sql).
    /// </summary>
    public static class Procedures
    {
        public const string GetPublishedMelaDetails = "public.getpublishedmeladetails";
        public const string GetMelaDetailsByMelaId = "public.getmeladetailsbymelaid";
        public const string GetSHGDetailsBySHGNo = "public.getshgdetailsbyshgno";
        public const string GetSHGMemberDetailsBySHGNo = "public.getshgmemberdetailsbyshgno";
        public const string GetMelaApplicationDetailsByMelaId = "public.getmelaapplicationdetailsbymelaid";
        public const string GetMelaRegistrationDetailsByMelaRegistrationDetId = "public.getmelaregistrationdetailsbymelaregistrationdetid";
        public const string GetSelectedApplicantList = "public.getselectedapplicantlist";
        public const string GetWaitingApplicantList = "public.getwaitingapplicantlist";
        public const string GetCancelledApplicantList = "public.getcancelledapplicantlist";
        public const string GetNotSelectedApplicantList = "public.getnotselectedapplicantlist";
        public const string GetDashboardData = "public.getdashboarddata";
        /// <summary>
        /// The four rpt names back IReportRepository; every other name here backs an
        /// IHomeRepository method.
        /// </summary>
        public const string RPTMelaWiseDrawResult = "public.rptmelawisedrawresult";
        public const string RPTCategoryWiseDrawResult = "public.rptcategorywisedrawresult";
        public const string RPTSubCategoryWiseDrawResult = "public.rptsubcategorywisedrawresult";
        public const string RPTMelaParticipationDetails = "public.rptmelaparticipationdetails";
    }
}
