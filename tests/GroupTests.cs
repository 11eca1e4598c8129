/*
 * Checks the group lookups: a group is found by its number only within its own block, and members
 * are listed by the group's number.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class GroupTests
{
    [Fact]
    public async Task GroupIsFoundByItsNumberWithinItsBlockOnly()
    {
        var (shg, _) = Db.Shg(blockId: 7);

        Assert.Equal(shg.SHGId, (await Db.Home.GetSHGDetailsBySHGNo(shg.SHGNo, 7)).SHGId);
        Assert.Null(await Db.Home.GetSHGDetailsBySHGNo(shg.SHGNo, 8));
    }

    [Fact]
    public async Task MembersAreListedByTheGroupsNumber()
    {
        var (shg, memberId) = Db.Shg();
        var secondId = Db.Member(shg.SHGId);

        var members = await Db.Home.GetSHGMemberDetailsBySHGNo(shg.SHGNo);
        // The members are expected in the order they were inserted.
        Assert.Equal(new[] { memberId, secondId }, members.Select(m => m.SHGMemberId));
    }
}
