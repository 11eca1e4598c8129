/*
 * Checks the reads that depend on a registration's draw status. Each registration is made through
 * Register and given its status directly with SetStatus, and the repository reads are then
 * compared with what was written.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class DrawTests
{
    [Fact]
    public async Task EachApplicantListHoldsTheRegistrationsOfItsStatus()
    {
        var melaId = Db.Mela();
        var subCategoryId = Db.SubCategory(melaId);
        var ids = new long[4];
        // ids[i] receives statuses[i], so each list should hold just the one registration with
        // that status.
        var statuses = new[] { "Selected", "Waiting", "Cancelled", "Not Selected" };
        for (var i = 0; i < 4; i++)
        {
            ids[i] = await Db.Register(Db.Registration(melaId, subCategoryId));
            Db.SetStatus(ids[i], statuses[i]);
        }

        Assert.Equal(ids[0], Assert.Single(await Db.Home.GetSelectedApplicantList(melaId)).MelaRegistrationDetId);
        Assert.Equal(ids[1], Assert.Single(await Db.Home.GetWaitingApplicantList(melaId)).MelaRegistrationDetId);
        Assert.Equal(ids[2], Assert.Single(await Db.Home.GetCancelledApplicantList(melaId)).MelaRegistrationDetId);
        Assert.Equal(ids[3], Assert.Single(await Db.Home.GetNotSelectedApplicantList(melaId)).MelaRegistrationDetId);
    }

    [Fact]
    public async Task DashboardCountsTheUsersRegistrations()
    {
        var userId = Db.NewNumber();
        var melaId = Db.Mela();
        var subCategoryId = Db.SubCategory(melaId);
        // Two registrations under one user, one of them marked Selected, so the dashboard should
        // show 2 registered and 1 selected.
        Db.SetStatus(await Db.Register(Db.Registration(melaId, subCategoryId, userId)), "Selected");
        await Db.Register(Db.Registration(melaId, subCategoryId, userId));

        var dashboard = await Db.Home.GetDashboardData(userId);
        Assert.True(dashboard.TotalMela > 0);
        Assert.Equal((2, 1), (dashboard.TotalRegistration, dashboard.TotalSelected));
    }
}
