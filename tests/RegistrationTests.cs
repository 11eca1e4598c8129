/*
 * Exercises AddMelaRegistrationDetails and the reads that return what it stored. A new
 * registration gets status Applied plus its image rows, and it can be read back with its fair.
 * Registration is refused outside the window, a member holds only one live registration per fair,
 * and a given id updates that registration.
 */
using System.Threading.Tasks;
using Xunit;

public class RegistrationTests
{
    [Fact]
    public async Task RegistrationIsStoredWithItsImages()
    {
        var melaId = Db.Mela();
        var registration = Db.Registration(melaId, Db.SubCategory(melaId));

        var response = await Db.Home.AddMelaRegistrationDetails(registration, Db.Images("p1.jpg", "p2.jpg"));
        Assert.Equal(0, response.ErrorCode);
        // Passing the response as query parameters binds @Id to ResponseMessage.Id.
        Assert.Equal("Applied", Db.Scalar<string>("SELECT status FROM melaregistrationdetail WHERE melaregistrationdetid = @Id", response));
        Assert.Equal(2, Db.Scalar<long>("SELECT count(*) FROM melaregistrationimage WHERE melaregistrationdetid = @Id", response));
    }

    [Fact]
    public async Task ApplicationsOfTheFairAreListed()
    {
        var melaId = Db.Mela();
        var id = await Db.Register(Db.Registration(melaId, Db.SubCategory(melaId)));

        var application = Assert.Single(await Db.Home.GetMelaApplicationDetailsByMelaId(melaId));
        Assert.Equal((id, "Sub", "Applied"), (application.MelaRegistrationDetId, application.SubCategoryNameEn, application.Status));
    }

    [Fact]
    public async Task RegistrationIsReadWithItsFair()
    {
        var melaId = Db.Mela();
        var id = await Db.Register(Db.Registration(melaId, Db.SubCategory(melaId)));

        var registration = await Db.Home.GetMelaRegistrationDetailsByMelaRegistrationDetId(id);
        // For example, fair 12 and registration 40 read back as "12-40".
        Assert.Equal($"{melaId}-{id}", registration.MelaRegistrationNo);
        Assert.Equal(melaId, registration.melaDetails.MelaId);
        Assert.Equal(1, registration.melaDetails.TotalRegistration);
        Assert.Null(await Db.Home.GetMelaRegistrationDetailsByMelaRegistrationDetId(-1));
    }

    [Fact]
    public async Task RegistrationOutsideTheWindowIsRefusedAndNothingStored()
    {
        // With open set to false, the window closed a day ago.
        var melaId = Db.Mela(open: false);

        var response = await Db.Home.AddMelaRegistrationDetails(Db.Registration(melaId, Db.SubCategory(melaId)), Db.Images("p1.jpg"));
        Assert.Equal(1, response.ErrorCode);
        // The refused registration leaves no row behind, so the fair's application list stays
        // empty.
        Assert.Empty(await Db.Home.GetMelaApplicationDetailsByMelaId(melaId));
    }

    [Fact]
    public async Task MemberHoldsOneRegistrationPerFairUntilItIsCancelled()
    {
        var melaId = Db.Mela();
        var registration = Db.Registration(melaId, Db.SubCategory(melaId));
        var id = await Db.Register(registration);

        // The same object means the same member and fair, so it is refused with 2 while the first
        // registration stands.
        Assert.Equal(2, (await Db.Home.AddMelaRegistrationDetails(registration, Db.Images())).ErrorCode);
        Db.SetStatus(id, "Cancelled");
        // Once the first registration is cancelled, registering again gives a new id instead of a
        // refusal.
        Assert.NotEqual(id, await Db.Register(registration));
    }

    [Fact]
    public async Task GivenIdUpdatesThatRegistration()
    {
        var melaId = Db.Mela();
        var registration = Db.Registration(melaId, Db.SubCategory(melaId));
        var id = await Db.Register(registration);
        // Setting the id turns the next call into an update of that row. The same id comes back,
        // and only one application is listed.
        registration.MelaRegistrationDetId = id;
        registration.ParticipantName = "Renamed";

        Assert.Equal(id, await Db.Register(registration));
        Assert.Equal("Renamed", Assert.Single(await Db.Home.GetMelaApplicationDetailsByMelaId(melaId)).ParticipantName);
    }
}
