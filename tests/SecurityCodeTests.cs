using System.Threading.Tasks;
using Xunit;

public class SecurityCodeTests
{
    [Fact]
    public async Task RightCodeIsVerified()
    {
        var melaId = Db.Mela();
        var registration = Db.Registration(melaId, Db.SubCategory(melaId));
        var id = await Db.Register(registration);

        var response = await Db.Home.CheckSecurityCodeForVarification(registration.OTP, registration.shgMemberId, melaId, registration.ParticipantMoNo, "verify");
        Assert.Equal((0, id), (response.ErrorCode, response.Id));
    }
}
