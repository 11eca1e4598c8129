// Prints the published fairs with their banners and the fair-wise draw result report.
// Usage: dotnet run --project example -- "Host=127.0.0.1;Port=55432;Username=postgres;Database=mela"
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using QualeLia.DataRepository.Repositories;

// The repositories read ConnectionStrings:DefaultConnection, so the first command-line argument is
// placed under that key in an in-memory configuration. The program therefore needs that argument
// to start.
var config = new ConfigurationBuilder()
    .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:DefaultConnection"] = args[0] })
    .Build();
var home = new HomeRepository(config);
var reports = new ReportRepository(config);

Console.WriteLine("Published fairs:");
foreach (var mela in await home.GetPublishedMelaDetails())
{
    Console.WriteLine($"  {mela.MelaId} {mela.MelaName}, {mela.MelaLocation}, {mela.MelaStartDate:d} to {mela.MelaEndDate:d}");
    // Only banners are printed; the fair's subcategories and documents are not shown.
    foreach (var banner in mela.lstMelaBannerImgs)
        Console.WriteLine($"    banner: {banner.AttachmentName} ({banner.AttachmentPath})");
}

Console.WriteLine("Draw result by fair (stalls, registered, selected, waiting, not selected, cancelled):");
// Called with a null fair id, whereas the tests pass one fair's id and get back that fair's single
// row.
foreach (var row in await reports.RPTMelaWiseDrawResult(null))
    Console.WriteLine($"  {row.MelaName}: {row.TotalStall}, {row.TotalRegistration}, {row.TotalSelected}, {row.TotalWaiting}, {row.TotalNotSelected}, {row.TotalCancelled}");
