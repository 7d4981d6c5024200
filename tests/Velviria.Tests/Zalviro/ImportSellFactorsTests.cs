using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Zalviro.Data.Models.Enums;
using Velviria.Projects.Zalviro.Data.Repository;
using Velviria.Projects.Zalviro.Data.Service;
using Xunit;

namespace Velviria.Tests.Zalviro;

// ConstValues (user, fiscal year) is static, so these tests run one at a time.
[Collection("ConstValues")]
public sealed class ImportSellFactorsTests : IDisposable
{
    private readonly TestDb db = new(s =>
    {
        TestDb.AddShared(s);
        s.AddScoped<IZalviroRepo, ZalviroRepo>();
        s.AddScoped<IZalviroService, ZalviroService>();
    });
    private readonly string file = Path.Combine(Path.GetTempPath(), $"zalviro-{Guid.NewGuid():N}.xlsx");
    private readonly AccAccounts buyers, productSells, finalPrice, taxes, discounts, sales;

    // The header and the columns the import reads: A opens the row, D date, E person type, F code,
    // G name, J checkout, K operation, L product code, M description, O amount, P tax code, Q unit,
    // S price, U discount, V total, W tax, X final price.
    private static readonly string[] Header = ["ردیف", "", "", "تاریخ", "نوع شخص", "کد ملی", "نام", "کد پستی", "", "تسویه", "نوع", "شناسه", "شرح", "", "مقدار", "کد مالیاتی", "واحد", "نرخ مالیات", "فی", "", "تخفیف", "مبلغ کل", "مالیات", "مبلغ نهایی"];

    public ImportSellFactorsTests()
    {
        var user = new MainUsers { Name = "admin" };
        var saleMali = new MainSaleMali { UID = 1403, Desc = "1403", From = new DateTime(2024, 3, 20), Until = new DateTime(2025, 3, 20) };
        buyers = new AccAccounts { Code = "1301", Desc = "خریداران" };
        productSells = new AccAccounts { Code = "6101", Desc = "فروش کالا" };
        finalPrice = new AccAccounts { Code = "6102", Desc = "بهای تمام شده" };
        taxes = new AccAccounts { Code = "2301", Desc = "مالیات و عوارض" };
        discounts = new AccAccounts { Code = "6201", Desc = "تخفیفات" };
        sales = new AccAccounts { Code = "6103", Desc = "فروش قطعات" };
        var c = db.Context;
        c.AddRange(user, saleMali, new FloatGroups { Id = 1, Name = "مشتریان", FloatType = FloatTypes.Person }, new TrWarehouses { Id = 1, Name = "انبار" });
        // The import puts new products in category 6 and books sales to its account.
        c.Add(new TrCats { Id = 6, Name = "قطعات", RelatedAccount = sales });
        // Every unit the sheet may name must be defined with its tax code.
        c.AddRange(Enum.GetValues<ExcelUnits>().Select(a => new TrUnits { Name = a.ToString(), TaxCode = ((int)a).ToString() }));
        c.AddRange(
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.Buyer, Account = buyers },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.ProductSells, Account = productSells },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.FinalPrice, Account = finalPrice },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.FactorTaxesAccount, Account = taxes },
            new AccSelectedAccounts { SelectedAccountType = SelectedAccountTypes.Discount, Account = discounts });
        c.Add(new AccDocs { UId = 41, DocDate = new DateTime(2024, 4, 1), SaleMali = saleMali, User = user });
        c.SaveChanges();
        ConstValues.User = user;
        ConstValues.SaleMali = saleMali;
    }

    private IZalviroService Service => db.Get<IZalviroService>();

    private void Sheet(params string[][] rows)
    {
        using var package = new ExcelPackage();
        var sheet = package.Workbook.Worksheets.Add("فروش");
        string[][] all = [Header, .. rows];
        for (var r = 0; r < all.Length; r++)
            for (var col = 0; col < all[r].Length; col++)
                if (!string.IsNullOrEmpty(all[r][col]))
                    sheet.Cells[r + 1, col + 1].Value = all[r][col];
        package.SaveAs(new FileInfo(file));
    }

    private static string[] Row(string no, string date, string personType, string code, string name, string operation, string product, string desc,
        string amount, string unit, string price, string discount, string total, string tax, string final) =>
        [no, "", "", date, personType, code, name, "1234567890", "", "مدت دار", operation, product, desc, "", amount, "2720000000011", unit, "10", price, "", discount, total, tax, final];

    /// <summary>As the import screen runs it: read the sheet, add the missing products and persons, build the factors.</summary>
    private async Task<List<TrSellFactors>> Generate()
    {
        var rows = Service.ImportExcelSellFactors(file);
        var products = await Service.GetProducts(rows.Select(a => a.Product).ToList());
        var persons = await Service.GetPersons(rows.Select(a => a.Person).DistinctBy(a => a.NationalCode).ToList());
        var selected = (await db.Get<ISharedAccountService>().GetAllSelectedAccounts()).ToList();
        return await Service.GenerateSellFactors(rows, products, persons, selected, await db.Context.TrCats.ToListAsync());
    }

    [Fact]
    public async Task A_sheet_becomes_one_formal_factor_with_a_balanced_voucher_per_customer_and_day()
    {
        Sheet(
            Row("1", "14030212", "0", "0012345678", "علی رضایی", "قطعه", "P-100", "تسمه", "2", "1627", "1000", "100", "2000", "190", "2090"),
            Row("2", "14030212", "0", "0012345678", "علی رضایی", "اجرت", "W-1", "دستمزد", "1٫5", "1627", "400", "", "600", "60", "660"),
            Row("3", "14030213", "1", "10101234567", "شرکت آلفا", "قطعه", "P-100", "تسمه", "1", "164", "1000", "50", "1000", "100", "1050"));

        var factors = await Generate();
        await Service.InsertSellFactors(factors);

        using var read = db.NewContext();
        var stored = await read.TrSellFactors.Include(a => a.Articles).ThenInclude(a => a.Product).Include(a => a.Customer).ThenInclude(a => a.Person)
            .Include(a => a.DocReference).ThenInclude(a => a.Doc).ThenInclude(a => a.Children).OrderBy(a => a.FormalUId).ToListAsync();
        Assert.Equal([(1, new DateTime(2024, 5, 1), "علی رضایی"), (2, new DateTime(2024, 5, 2), "شرکت آلفا")], stored.Select(a => (a.FormalUId, a.Date, a.Customer.Name)));
        Assert.All(stored, a => Assert.True(a.IsFormal));
        // A legal person keeps the code as its economic code.
        Assert.Equal(("0012345678", ""), (stored[0].Customer.Person.NationalCode, stored[0].Customer.Person.EcoCode));
        Assert.Equal(("", "10101234567"), (stored[1].Customer.Person.NationalCode, stored[1].Customer.Person.EcoCode));
        Assert.Equal([("P-100", 2m, 1000m, 100m, 190m, 2090m), ("W-1", 1.5m, 400m, 0m, 60m, 660m)],
            stored[0].Articles.OrderBy(a => a.Row).Select(a => (a.Product.Identifier, a.Quantity, a.Price, a.Discount, a.Tax, a.FinalPrice)));
        Assert.Equal(2, await read.TrProducts.CountAsync());

        var doc = stored[0].DocReference.Doc;
        Assert.Equal(42, doc.UId);
        var lines = doc.Children.OrderBy(a => a.Row).Select(a => (a.AccountId, a.Type, a.Amount)).ToList();
        Assert.Contains((buyers.Id, ArticleNature.Bed, 2750m), lines);
        Assert.Contains((discounts.Id, ArticleNature.Bed, 100m), lines);
        Assert.Contains((taxes.Id, ArticleNature.Bes, 250m), lines);
        Assert.Contains((finalPrice.Id, ArticleNature.Bes, 2600m), lines);
        Assert.Equal(lines.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount), lines.Where(a => a.Type == ArticleNature.Bes).Sum(a => a.Amount));
        Assert.Equal(43, stored[1].DocReference.Doc.UId);
    }

    [Fact]
    public async Task A_customer_with_rows_on_two_days_gets_one_factor_per_day()
    {
        Sheet(
            Row("1", "14030212", "0", "0012345678", "علی رضایی", "قطعه", "P-100", "تسمه", "2", "1627", "1000", "", "2000", "190", "2190"),
            Row("2", "14030213", "0", "0012345678", "علی رضایی", "قطعه", "P-100", "تسمه", "1", "1627", "1000", "", "1000", "90", "1090"));

        var factors = await Generate();

        Assert.Equal([(new DateTime(2024, 5, 1), 2000m), (new DateTime(2024, 5, 2), 1000m)],
            factors.OrderBy(a => a.Date).Select(a => (a.Date, a.Articles.Sum(x => x.TotalPrice))));
    }

    [Fact]
    public async Task Importing_the_same_sheet_again_adds_nothing_for_a_customer_who_already_has_a_factor_that_day()
    {
        Sheet(Row("1", "14030212", "0", "0012345678", "علی رضایی", "قطعه", "P-100", "تسمه", "2", "1627", "1000", "", "2000", "190", "2190"));
        await Service.InsertSellFactors(await Generate());

        Assert.Empty(await Generate());
        Assert.Equal((1, 1, 1), (await db.NewContext().TrSellFactors.CountAsync(), await db.NewContext().FloatPersons.CountAsync(), await db.NewContext().TrProducts.CountAsync()));
    }

    [Fact]
    public async Task A_row_whose_product_is_not_among_the_products_stops_the_import()
    {
        // Outsourced work with no product code looks up a product coded "Outsource".
        Sheet(
            Row("1", "14030212", "0", "0012345678", "علی رضایی", "قطعه", "P-100", "تسمه", "2", "1627", "1000", "", "2000", "190", "2190"),
            Row("2", "14030212", "0", "0012345678", "علی رضایی", "کار خارج", "", "تراشکاری", "1", "1627", "500", "", "500", "50", "550"));

        await Assert.ThrowsAsync<KeyNotFoundException>(Generate);
        Assert.Equal(0, await db.NewContext().TrSellFactors.CountAsync());
    }

    [Fact]
    public void The_sheet_reader_keeps_the_first_positive_discount_tax_and_total_and_reads_the_persian_decimal_separator()
    {
        var row = Row("1", "14030212", "1", "10101234567", "شرکت آلفا", "اجرت", "W-1", "دستمزد", "2٫25", "1631", "400", "30", "900", "90", "960");
        // Z (discount), AA (total), AB (tax) and AC (final) come after U, V, W and X: they only count when those are zero.
        row = [.. row, "", "70", "800", "80", "850"];
        row[20] = "0";
        Sheet(row, Row("2", "", "0", "0012345678", "علی", "کار خارج", "", "تراشکاری", "1", "1627", "500", "", "500", "50", "550"));

        var read = Service.ImportExcelSellFactors(file);

        Assert.Equal(2, read.Count);
        var first = read[0];
        Assert.Equal(("14030212", ExcelPersonTypes.Legal, "10101234567", "شرکت آلفا"), (first.Date, first.Person.PersonType, first.Person.NationalCode, first.Person.PersonName));
        Assert.Equal((ExcelOperationTypes.Wages, "W-1", "دستمزد", ExcelUnits.Device), (first.Product.ProductType, first.Product.Identifier, first.Product.Desc, first.Product.Unit));
        Assert.Equal((2.25m, 400m, 70m, 900m, 90m, 960m), (first.Amount, first.Price, first.Discount, first.TotalPrice, first.Tax, first.FinalPrice));
        Assert.Equal((ExcelOperationTypes.Outsource, null), (read[1].Product.ProductType, read[1].Product.Identifier));
    }

    public void Dispose()
    {
        db.Dispose();
        File.Delete(file);
    }
}
