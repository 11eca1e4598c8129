/*
 * Declares the four draw reports, each returning ReportModel rows. In the participation report, a
 * null date bound leaves that side of the range open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QualeLia.Abstraction.ViewDataModels;

namespace QualeLia.Abstraction.Services
{
    public interface IReportRepository
    {
        Task<List<ReportModel>> RPTMelaWiseDrawResult(long? melaId);
        Task<List<ReportModel>> RPTCategoryWiseDrawResult(long? melaId);
        Task<List<ReportModel>> RPTSubCategoryWiseDrawResult(long? melaId);
        Task<List<ReportModel>> RPTMelaParticipationDetails(long? melaId, DateTime? dtFromDrawDate, DateTime? dtToDrawDate);
    }
}
