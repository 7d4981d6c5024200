using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Velviria.Libs.DigiScale.Data.Models;
using Velviria.Libs.DigiScale.Repository;
using Xunit;

namespace Velviria.Tests.DigiScale;

public class DigiInvoiceTests
{
    [Fact]
    public async Task A_receipt_number_reads_the_latest_scale_sale_with_its_lines()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var options = new DbContextOptionsBuilder<MizanNetContext>().UseSqlite(connection).Options;
        using (var seed = new MizanNetContext(options))
        {
            seed.Database.EnsureCreated();
            var scale = new MizanNetScale { Name = "ترازو ۱", MizanNetCommands = [new MizanNetCommand { PluCommand = "PLU" }] };
            seed.MizanNetTotals.AddRange(
                new MizanNetTotal { Scale = scale, ReceiptNo = 7, TotalPrice = 100, MizanNetDetails = [new MizanNetDetail { PluNo = 1, Weight = 1.5m, Price = 100 }] },
                new MizanNetTotal { Scale = scale, ReceiptNo = 7, TotalPrice = 250, MizanNetDetails = [new MizanNetDetail { PluNo = 2, Weight = 0.5m, Price = 50 }, new MizanNetDetail { PluNo = 3, Weight = 2, Price = 200 }] },
                new MizanNetTotal { Scale = scale, ReceiptNo = 8, TotalPrice = 30 });
            seed.SaveChanges();
        }

        var repo = new DigiRepository(new MizanNetContext(options));
        var invoice = await repo.GetDigiInvoice(7);

        Assert.Equal(250, invoice.TotalPrice);
        Assert.Equal([2, 3], invoice.MizanNetDetails.Select(a => a.PluNo).OrderBy(a => a));
        Assert.Null(await repo.GetDigiInvoice(9));
    }
}
