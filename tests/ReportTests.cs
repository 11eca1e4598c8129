/*
 * Checks the four reports against known data. Five registrations spread over two categories and
 * three subcategories feed the draw counts, and a fair with a fixed draw time feeds the
 * date-bounded participation list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class ReportTests
{
    [Fact]
    public async Task DrawResultsAreCountedByFairCategoryAndSubcategory()
    {
        var melaId = Db.Mela();
        var bamboo = Db.SubCategory(melaId);
        // Pottery shares bamboo's category while food gets a new one, giving two categories.
        var pottery = Db.SubCategory(melaId, Db.CategoryOf(bamboo));
        var food = Db.SubCategory(melaId);
        foreach (var (subCategoryId, status) in new[] { (bamboo, "Selected"), (bamboo, "Waiting"), (pottery, "Not Selected"), (food, "Cancelled"), (food, "Selected") })
            Db.SetStatus(await Db.Register(Db.Registration(melaId, subCategoryId)), status);

        // Formats a row as "registered: selected waiting notSelected cancelled".
        string Counts(QualeLia.Abstraction.ViewDataModels.ReportModel r) => $"{r.TotalRegistration}: {r.TotalSelected} {r.TotalWaiting} {r.TotalNotSelected} {r.TotalCancelled}";
        Assert.Equal(new[] { "5: 2 1 1 1" }, (await Db.Reports.RPTMelaWiseDrawResult(melaId)).Select(Counts));
        // Bamboo and pottery give 3 (Selected, Waiting, Not Selected), and food's category gives 2
        // (Selected, Cancelled), in that order.
        Assert.Equal(new[] { "3: 1 1 1 0", "2: 1 0 0 1" }, (await Db.Reports.RPTCategoryWiseDrawResult(melaId)).Select(Counts));
        // The rows are bamboo 2, pottery 1 and food 2, in creation order.
        Assert.Equal(new[] { "2: 1 1 0 0", "1: 0 0 1 0", "2: 1 0 0 1" }, (await Db.Reports.RPTSubCategoryWiseDrawResult(melaId)).Select(Counts));
    }

    [Fact]
    public async Task ParticipationIsListedForDrawsInTheRange()
    {
        // The draw is set for a fixed later date while registration is still open now.
        var melaId = Db.Mela(drawDateTime: "2030-05-10 11:00");
        var id = await Db.Register(Db.Registration(melaId, Db.SubCategory(melaId)));

        // The range 10 to 11 May covers the 11:00 draw. The status is still Applied because no
        // status was set.
        var row = Assert.Single(await Db.Reports.RPTMelaParticipationDetails(melaId, new DateTime(2030, 5, 10), new DateTime(2030, 5, 11)));
        Assert.Equal(($"{melaId}-{id}", "Applied", new DateTime(2030, 5, 10, 11, 0, 0)), (row.MelaRegistrationNo, row.Status, row.DrawDateTime));
    }

    [Fact]
    public async Task ParticipationHonoursEachBoundAndLeavesANullBoundOpen()
    {
        var melaId = Db.Mela(drawDateTime: "2030-05-10 11:00");
        await Db.Register(Db.Registration(melaId, Db.SubCategory(melaId)));
        // Bounds one hour before and one hour after the draw.
        DateTime before = new(2030, 5, 10, 10, 0, 0), after = new(2030, 5, 10, 12, 0, 0);

        async Task<int> Count(DateTime? from, DateTime? to) => (await Db.Reports.RPTMelaParticipationDetails(melaId, from, to)).Count;
        // A lower bound after the draw, or an upper bound before it, excludes the row; the null
        // bound adds no limit.
        Assert.Equal((0, 0), (await Count(after, null), await Count(null, before)));
        Assert.Equal((1, 1), (await Count(before, null), await Count(null, after)));
    }
}
