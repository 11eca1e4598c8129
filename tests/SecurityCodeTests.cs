/*
 * Checks CheckSecurityCodeForVarification against one fresh registration per test. The right OTP
 * verifies or cancels. A mobile number with no registration gives 1, a wrong code gives 2, and a
 * registration that has been cancelled can no longer be verified.
 */
using System.Threading.Tasks;
using QualeLia.Abstraction.ViewDataModels;
using Xunit;

public class SecurityCodeTests
{
    static async Task<(MelaRegistrationDetails Registration, long Id)> Registered()
    {
        var melaId = Db.Mela();
        var registration = Db.Registration(melaId, Db.SubCategory(melaId));
        return (registration, await Db.Register(registration));
    }

    /// <summary>
    /// A mobileNo of 0 means the registration's own number is used; any other value replaces it.
    /// </summary>
    static Task<ResponseMessage> Check(MelaRegistrationDetails registration, long code, string action, long mobileNo = 0) =>
        Db.Home.CheckSecurityCodeForVarification(code, registration.shgMemberId, registration.MelaId, mobileNo == 0 ? registration.ParticipantMoNo : mobileNo, action);

    [Fact]
    public async Task RightCodeIsVerified()
    {
        var (registration, id) = await Registered();

        var response = await Check(registration, registration.OTP, "verify");
        Assert.Equal((0, id), (response.ErrorCode, response.Id));
        Assert.Empty(await Db.Home.GetCancelledApplicantList(registration.MelaId));
    }

    [Fact]
    public async Task NoRegistrationOrAWrongCodeIsRefusedAndCancelsNothing()
    {
        var (registration, _) = await Registered();

        // A random mobile number matches no registration, so 1 comes back even with the right
        // code.
        Assert.Equal(1, (await Check(registration, registration.OTP, "cancel", mobileNo: Db.NewNumber())).ErrorCode);
        // OTP + 1 is 4322, which is wrong for the code 4321.
        Assert.Equal(2, (await Check(registration, registration.OTP + 1, "cancel")).ErrorCode);
        Assert.Empty(await Db.Home.GetCancelledApplicantList(registration.MelaId));
    }

    [Fact]
    public async Task CancelWithTheRightCodeCancelsTheRegistration()
    {
        var (registration, id) = await Registered();

        Assert.Equal(0, (await Check(registration, registration.OTP, "cancel")).ErrorCode);
        Assert.Equal(id, Assert.Single(await Db.Home.GetCancelledApplicantList(registration.MelaId)).MelaRegistrationDetId);
        // A cancelled registration no longer counts towards the fair's TotalRegistration.
        Assert.Equal(0, (await Db.Home.GetMelaDetailsByMelaId(registration.MelaId)).TotalRegistration);
        // Verifying after a cancel gives 1, the same as when no registration matches.
        Assert.Equal(1, (await Check(registration, registration.OTP, "verify")).ErrorCode);
    }
}
