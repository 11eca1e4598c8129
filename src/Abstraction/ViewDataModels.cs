/*
 * Plain data classes with no logic, carrying fair, group, registration and report data between the
 * repositories and their callers. MelaDetails holds both the flat fields of one fair row and the
 * folded lists of subcategories, banners and documents. MelaRegistrationDetails nests the group,
 * the member id and a MelaDetails whose SubCategoryId chooses what the registration is for. The
 * four applicant list classes have the same shape and differ only by the status they stand for,
 * and ReportModel serves all four reports.
 */
using System;
using System.Collections.Generic;

namespace QualeLia.Abstraction.ViewDataModels
{
    /// <summary>
    /// A fair; the functions return it one row per subcategory and attachment, which the
    /// repositories fold into the three lists.
    /// </summary>
    public class MelaDetails
    {
        public long MelaId { get; set; }
        public string MelaName { get; set; }
        public string MelaLocation { get; set; }
        public DateTime RegistrationStartDate { get; set; }
        public DateTime RegistrationEndDate { get; set; }
        public DateTime MelaStartDate { get; set; }
        public DateTime MelaEndDate { get; set; }
        public DateTime? PublishDate { get; set; }
        public DateTime? DrawDateTime { get; set; }
        public long TotalStall { get; set; }
        public string MelaTime { get; set; }
        public bool IsDrawDone { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// FairTests expects this to be true for a published fair whose registration window is
        /// open.
        /// </summary>
        public bool IsEditVisible { get; set; }
        /// <summary>
        /// Counts the fair's registrations that are not cancelled. The tests expect 1 after one
        /// registration, and 0 once that registration is cancelled.
        /// </summary>
        public long TotalRegistration { get; set; }
        public long CategoryId { get; set; }
        /// <summary>
        /// On a registration's melaDetails this is the field that picks the subcategory applied
        /// for; Db.Registration sets nothing else on it.
        /// </summary>
        public long SubCategoryId { get; set; }
        public string SubCategoryNameEn { get; set; }
        public long AttachmentDetailId { get; set; }
        /// <summary>
        /// In the tests' data, attachments of type 1 are folded into lstMelaBannerImgs and those of
        /// type 2 into lstMelaDocuments.
        /// </summary>
        public int AttachmentTypeId { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentPath { get; set; }
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        /// <summary>
        /// Each subcategory appears once even though the rows repeat per attachment; FairTests
        /// expects 3 entries for a fair with three subcategories.
        /// </summary>
        public List<SubCategoryDetailsList> subCategoryDetailsList { get; set; }
        public List<MelaBannerImgs> lstMelaBannerImgs { get; set; }
        public List<MelaDocuments> lstMelaDocuments { get; set; }
    }

    /// <summary>
    /// Has the same shape as MelaDocuments; only the attachment type decides which list a row lands
    /// in.
    /// </summary>
    public class MelaBannerImgs
    {
        public int AttachmentTypeId { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentPath { get; set; }
    }

    public class MelaDocuments
    {
        public int AttachmentTypeId { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentPath { get; set; }
    }

    public class SubCategoryDetailsList
    {
        public long CategoryId { get; set; }
        public long SubCategoryId { get; set; }
        public string SubCategoryNameEn { get; set; }
        public bool IsChecked { get; set; }
    }

    public class SHGDetails
    {
        public long SHGId { get; set; }
        public string SHGNo { get; set; }
        public string SHGName { get; set; }
    }

    public class SHGMemberDetails
    {
        public long SHGMemberId { get; set; }
        public string MemberName { get; set; }
        public long MobileNo { get; set; }
    }

    public class MelaRegistrationDetails
    {
        /// <summary>Null for a new registration; an id updates that registration.</summary>
        public long? MelaRegistrationDetId { get; set; }
        /// <summary>
        /// Read back as the fair id and the registration id joined by a hyphen.
        /// </summary>
        public string MelaRegistrationNo { get; set; }
        public long MelaId { get; set; }
        public SHGDetails shgDetails { get; set; }
        public long shgMemberId { get; set; }
        public MelaDetails melaDetails { get; set; }
        public string ParticipantName { get; set; }
        /// <summary>
        /// Held as a long, so a leading zero in a mobile number is not kept.
        /// </summary>
        public long ParticipantMoNo { get; set; }
        /// <summary>
        /// The code that CheckSecurityCodeForVarification later compares. The tests use 4321 and
        /// expect 4322 to be refused.
        /// </summary>
        public long OTP { get; set; }
        /// <summary>
        /// GetDashboardData counts registrations by this id.
        /// </summary>
        public long? UserId { get; set; }
        public string IPAddress { get; set; }
        public string HostName { get; set; }
    }

    public class MelaApplicationDetails
    {
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string SubCategoryNameEn { get; set; }
        /// <summary>
        /// In the tests this is one of Applied, Selected, Waiting, Not Selected or Cancelled; a new
        /// registration reads back as Applied.
        /// </summary>
        public string Status { get; set; }
    }

    /// <summary>
    /// This class and the three that follow each back one GetXxxApplicantList method and differ
    /// only in the status they select.
    /// </summary>
    public class SelectedApplicantList
    {
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string SubCategoryNameEn { get; set; }
    }

    public class WaitingApplicantList
    {
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string SubCategoryNameEn { get; set; }
    }

    public class CancelledApplicantList
    {
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string SubCategoryNameEn { get; set; }
    }

    public class NotSelectedApplicantList
    {
        public long MelaRegistrationDetId { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string SubCategoryNameEn { get; set; }
    }

    public class DashboardData
    {
        /// <summary>
        /// The tests only check that this is positive.
        /// </summary>
        public long TotalMela { get; set; }
        public long TotalRegistration { get; set; }
        public long TotalSelected { get; set; }
    }

    /// <summary>
    /// The outcome of a procedure called with CALL: ErrorCode 0 is success, Id the row it concerns.
    /// </summary>
    public class ResponseMessage
    {
        public long Id { get; set; }
        public long ErrorCode { get; set; }
        public string Msg { get; set; }
    }

    /// <summary>
    /// One row of any of the four reports; each report fills only its own columns.
    /// </summary>
    public class ReportModel
    {
        public long MelaId { get; set; }
        public string MelaName { get; set; }
        public string CategoryNameEn { get; set; }
        public string SubCategoryNameEn { get; set; }
        /// <summary>
        /// Report counts. Once every registration has a draw status, TotalRegistration equals the
        /// sum of the four status counts; for example, 5 = 2 selected + 1 waiting + 1 not selected
        /// + 1 cancelled.
        /// </summary>
        public long TotalStall { get; set; }
        public long TotalRegistration { get; set; }
        public long TotalSelected { get; set; }
        public long TotalWaiting { get; set; }
        public long TotalNotSelected { get; set; }
        public long TotalCancelled { get; set; }
        /// <summary>
        /// Filled only by the participation report, along with the registration fields below.
        /// </summary>
        public DateTime? DrawDateTime { get; set; }
        public string MelaRegistrationNo { get; set; }
        public string ParticipantName { get; set; }
        public long ParticipantMoNo { get; set; }
        public string Status { get; set; }
    }
}
