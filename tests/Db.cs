/*
 * Writes test data straight into the database with Dapper SQL and hands out repositories wired to
 * the same database. Tests first create a fair, then its subcategories and attachments, then a
 * group and member through Registration. Register goes through the real
 * AddMelaRegistrationDetails, and SetStatus then writes the status a draw would. Each helper opens
 * its own connection, and random numbers and GUIDs keep rows from different tests apart. In Mela,
 * registration opens two days ago and closes in two days (or closed a day ago); a published fair
 * gets a publish date of a day ago, an unpublished one gets null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Extensions.Configuration;
using Npgsql;
using QualeLia.Abstraction.ViewDataModels;
using QualeLia.DataRepository.Repositories;
using Xunit;

/// <summary>
/// Rows the tests put into the database that scripts/test.sh started (connection string in
/// MELA_DB); each test makes its own fairs and groups, so tests do not see each other's rows.
/// </summary>
static class Db
{
    /// <summary>
    /// Read once, when the class is first used.
    /// </summary>
    static readonly string ConnectionString = Environment.GetEnvironmentVariable("MELA_DB");
    static readonly IConfiguration Config = new ConfigurationBuilder()
        .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:DefaultConnection"] = ConnectionString })
        .Build();

    /// <summary>
    /// Each access builds a new repository over the same configuration.
    /// </summary>
    public static HomeRepository Home => new(Config);
    public static ReportRepository Reports => new(Config);

    /// <summary>
    /// Runs any SQL on a fresh connection and returns the first column of the first row. It is also
    /// used for INSERT and UPDATE statements whose result is ignored.
    /// </summary>
    public static T Scalar<T>(string sql, object args = null)
    {
        using var conn = new NpgsqlConnection(ConnectionString);
        return conn.ExecuteScalar<T>(sql, args);
    }

    /// <summary>
    /// The upper bound is exclusive, so values run from 1,000,000,000 to 9,999,999,998, ten digits
    /// each. They serve as mobile numbers and user ids.
    /// </summary>
    public static long NewNumber() => Random.Shared.NextInt64(1_000_000_000, 9_999_999_999);

    /// <summary>A published fair whose registration is open now unless told otherwise.</summary>
    public static long Mela(bool open = true, bool published = true, string drawDateTime = null) => Scalar<long>(
        @"INSERT INTO mela (melaname, registrationstartdate, registrationenddate, melastartdate, melaenddate, publishdate, drawdatetime, totalstall)
          VALUES ('Fair', localtimestamp - interval '2 days', localtimestamp + CASE WHEN @open THEN interval '2 days' ELSE interval '-1 day' END,
                  localtimestamp + interval '10 days', localtimestamp + interval '12 days',
                  CASE WHEN @published THEN localtimestamp - interval '1 day' END, CAST(@drawDateTime AS timestamp), 10)
          RETURNING melaid", new { open, published, drawDateTime });

    /// <summary>A subcategory of the category given (a new one when none), offered at the fair.</summary>
    public static long SubCategory(long melaId, long? categoryId = null)
    {
        // A new category is made only when none is passed, which lets ReportTests put two
        // subcategories under one category.
        categoryId ??= Scalar<long>("INSERT INTO category (categorynameen) VALUES ('Craft') RETURNING categoryid");
        // Every subcategory is named 'Sub', and RegistrationTests checks for that name.
        var id = Scalar<long>("INSERT INTO subcategory (categoryid, subcategorynameen) VALUES (@categoryId, 'Sub') RETURNING subcategoryid", new { categoryId });
        // Offers the subcategory at the fair. The insert returns no row, so its scalar result is
        // ignored.
        Scalar<long>("INSERT INTO melasubcategory (melaid, subcategoryid) VALUES (@melaId, @id)", new { melaId, id });
        return id;
    }

    public static long CategoryOf(long subCategoryId) => Scalar<long>("SELECT categoryid FROM subcategory WHERE subcategoryid = @subCategoryId", new { subCategoryId });

    /// <summary>
    /// The path is '/files/' followed by the name, so 'a.jpg' is stored as '/files/a.jpg'.
    /// </summary>
    public static void Attachment(long melaId, int typeId, string name) => Scalar<long>(
        "INSERT INTO melaattachmentdetail (melaid, attachmenttypeid, attachmentname, attachmentpath) VALUES (@melaId, @typeId, @name, '/files/' || @name)",
        new { melaId, typeId, name });

    /// <summary>A group in the block given, with one member.</summary>
    public static (SHGDetails Shg, long MemberId) Shg(long blockId = 1)
    {
        // A GUID as the group number keeps group numbers distinct across tests.
        var shg = new SHGDetails { SHGNo = Guid.NewGuid().ToString(), SHGName = "Group" };
        shg.SHGId = Scalar<long>("INSERT INTO shg (shgno, shgname, blockid) VALUES (@SHGNo, @SHGName, @blockId) RETURNING shgid", new { shg.SHGNo, shg.SHGName, blockId });
        return (shg, Member(shg.SHGId));
    }

    public static long Member(long shgId) => Scalar<long>(
        "INSERT INTO shgmember (shgid, membername, mobileno) VALUES (@shgId, 'Member', @mobileNo) RETURNING shgmemberid", new { shgId, mobileNo = NewNumber() });

    public static MelaRegistrationDetails Registration(long melaId, long subCategoryId, long? userId = null)
    {
        // Each call creates a new group and member, so two calls give different members. To
        // register the same member again, reuse the returned object.
        var (shg, memberId) = Shg();
        return new MelaRegistrationDetails
        {
            MelaId = melaId, shgDetails = shg, shgMemberId = memberId, melaDetails = new MelaDetails { SubCategoryId = subCategoryId },
            ParticipantName = "Participant", ParticipantMoNo = NewNumber(), OTP = 4321, UserId = userId, IPAddress = "127.0.0.1", HostName = "test"
        };
    }

    /// <summary>
    /// Builds the image table AddMelaRegistrationDetails takes: two string columns and one row per
    /// name, with the path '/images/' plus the name. Passing no names gives an empty table.
    /// </summary>
    public static DataTable Images(params string[] names)
    {
        var table = new DataTable();
        table.Columns.Add("AttachmentName");
        table.Columns.Add("AttachmentPath");
        foreach (var name in names)
            table.Rows.Add(name, "/images/" + name);
        return table;
    }

    /// <summary>Registers through the repository and gives the new registration's id.</summary>
    public static async Task<long> Register(MelaRegistrationDetails registration)
    {
        // Sends no images.
        var response = await Home.AddMelaRegistrationDetails(registration, Images());
        // Fails the test at once on any refusal, so callers always get a usable id.
        Assert.Equal(0, response.ErrorCode);
        return response.Id;
    }

    /// <summary>Sets a registration's status as the draw does.</summary>
    public static void SetStatus(long registrationId, string status) => Scalar<long>(
        "UPDATE melaregistrationdetail SET status = @status WHERE melaregistrationdetid = @registrationId", new { registrationId, status });
}
