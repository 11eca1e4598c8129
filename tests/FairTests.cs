/*
 * Checks how the fair reads fold their one-row-per-attachment results: the published list with its
 * banners, and a single fair's subcategories, banners and documents, each listed once.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class FairTests
{
    [Fact]
    public async Task PublishedFairsComeWithTheirBanners()
    {
        var melaId = Db.Mela();
        Db.Attachment(melaId, 1, "a.jpg");
        Db.Attachment(melaId, 1, "b.jpg");
        Db.Attachment(melaId, 2, "rules.pdf");
        // An unpublished fair, and a published fair with only a type-2 document, are both expected
        // to be left out of the published list.
        var unpublishedId = Db.Mela(published: false);
        Db.Attachment(unpublishedId, 1, "a.jpg");
        var withoutBannerId = Db.Mela();
        Db.Attachment(withoutBannerId, 2, "rules.pdf");

        var published = await Db.Home.GetPublishedMelaDetails();
        var mela = Assert.Single(published, m => m.MelaId == melaId);
        // The banners are expected in the order they were added.
        Assert.Equal(new[] { "a.jpg", "b.jpg" }, mela.lstMelaBannerImgs.Select(b => b.AttachmentName));
        Assert.DoesNotContain(published, m => m.MelaId == unpublishedId || m.MelaId == withoutBannerId);
    }

    [Fact]
    public async Task FairDetailsHoldEachSubcategoryBannerAndDocumentOnce()
    {
        var melaId = Db.Mela();
        // Three subcategories and three attachments give nine unfolded rows, yet each list should
        // still hold every item exactly once.
        for (var i = 0; i < 3; i++)
            Db.SubCategory(melaId);
        Db.Attachment(melaId, 1, "a.jpg");
        Db.Attachment(melaId, 1, "b.jpg");
        Db.Attachment(melaId, 2, "rules.pdf");

        var mela = await Db.Home.GetMelaDetailsByMelaId(melaId);
        Assert.Equal(melaId, mela.MelaId);
        Assert.True(mela.IsEditVisible);
        Assert.Equal(3, mela.subCategoryDetailsList.Count);
        Assert.Equal(2, mela.lstMelaBannerImgs.Count);
        Assert.Equal("rules.pdf", Assert.Single(mela.lstMelaDocuments).AttachmentName);
        // The id -1 matches no fair, so null is expected rather than an empty object.
        Assert.Null(await Db.Home.GetMelaDetailsByMelaId(-1));
    }
}
