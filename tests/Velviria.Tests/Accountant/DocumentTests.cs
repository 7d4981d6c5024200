using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;
using static Velviria.Tests.Accountant.AccountantDb;

namespace Velviria.Tests.Accountant;

[Collection("ConstValues")]
public class DocumentTests
{
    private static readonly DateTime May1 = new(2024, 5, 1);

    [Fact]
    public async Task A_document_is_saved_with_its_lines_edited_wholesale_and_deleted_keeping_its_number()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        await db.Doc(May1, Line(db.Customers, ArticleNature.Bed, 500, db.Ali, db.Customer), Line(db.SalesGoods, ArticleNature.Bes, 500));

        var doc = await repo.GetDoc(1);
        Assert.Equal("علی", doc.Children.Single(a => a.Type == ArticleNature.Bed).FloatDocArticles.Single().FloatItem.Name);
        doc.Desc = "ویرایش";
        doc.Children = [Line(db.Cash, ArticleNature.Bed, 300), Line(db.SalesGoods, ArticleNature.Bes, 300)];
        await repo.UpdateDocAsync(doc);
        using (var stored = db.NewContext())
        {
            Assert.Equal("ویرایش", stored.AccDocs.Single().Desc);
            Assert.Equal([300m, 300m], stored.AccDocArticles.Select(a => a.Amount).ToList());
            Assert.Empty(stored.FloatDocArticles);
        }

        repo.DeleteDoc(doc);
        Assert.Null(await repo.GetDoc(1));
        Assert.True((await repo.GetAllDocUIds())[1]);
        Assert.Equal(1, repo.GetLatestDocUId(db.SaleMali.Id));
    }

    [Fact]
    public async Task A_rolled_back_document_is_not_stored_and_an_opening_document_is_found_once_there()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        await repo.BeginTransaction();
        await db.Doc(May1, Line(db.Cash, ArticleNature.Bed, 100), Line(db.SalesGoods, ArticleNature.Bes, 100));
        await repo.RollbackTransaction();
        Assert.Null(await repo.GetLatestDocUIdAsync(db.SaleMali.Id));

        Assert.False(await repo.GetAnyDocCat(DocCats.FirstPeriod));
        await db.Doc(May1, DocCats.FirstPeriod, Line(db.Cash, ArticleNature.Bed, 100), Line(db.Customers, ArticleNature.Bes, 100));
        Assert.True(await repo.GetAnyDocCat(DocCats.FirstPeriod));
    }

    [Fact]
    public async Task The_list_filters_by_person_and_draft_and_merged_documents_replace_their_sources_until_unmerged()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        var first = await db.Doc(May1, Line(db.Customers, ArticleNature.Bed, 100, db.Ali, db.Customer), Line(db.SalesGoods, ArticleNature.Bes, 100));
        var second = await db.Doc(May1.AddDays(1), Line(db.Rent, ArticleNature.Bed, 40), Line(db.Cash, ArticleNature.Bes, 40));
        var draft = await repo.GetDoc(second.UId);
        draft.Status = DocStatus.Pishnevis;
        await repo.UpdateDocAsync(draft);

        Assert.Equal([first.UId], (await repo.GetDocList(new DocFindRequest { PersonId = db.Ali.Id })).Select(a => a.UId));
        Assert.Equal([second.UId], (await repo.GetDocList(new DocFindRequest { JustTempDocs = true })).Select(a => a.UId));
        Assert.Equal([second.UId], (await repo.GetDocList(new DocFindRequest { Skip = 1, Take = 1 })).Select(a => a.UId));
        Assert.Equal(2, repo.GetAllDocsCount(new DocFindRequest()));

        var merged = await repo.MergeDocs(new AccDocs { UId = 3, Cat = DocCats.Normal, DocDate = May1, SaleMaliId = db.SaleMali.Id, UserId = first.UserId, Desc = "ادغام" },
            [new DocDto { Doc = first }, new DocDto { Doc = second }]);
        Assert.Equal(4, merged.Articles.Count);
        var listed = Assert.Single(await repo.GetDocList(new DocFindRequest()));
        Assert.True(listed.IsCreateFromMerge);
        Assert.Equal(140m, listed.TotalAmount);
        Assert.Equal([3], (await repo.GetDocList(new DocFindRequest { PersonId = db.Ali.Id })).Select(a => a.UId));

        await repo.UnmergeDoc(merged.Doc);
        Assert.Equal([first.UId, second.UId], (await repo.GetDocList(new DocFindRequest())).Select(a => a.UId));
    }

    [Fact]
    public async Task Renumbering_orders_documents_by_date_and_transferred_documents_are_flagged()
    {
        using var db = new AccountantDb();
        var late = await db.Doc(May1.AddDays(5), Line(db.Cash, ArticleNature.Bed, 10), Line(db.SalesGoods, ArticleNature.Bes, 10));
        var early = await db.Doc(May1, Line(db.Rent, ArticleNature.Bed, 20), Line(db.Cash, ArticleNature.Bes, 20));

        db.Repo.ReOrderDocs();
        Assert.Equal(1, (await db.Repo.GetFullDocById(early.Id)).UId);

        var docs = (await db.Docs.GetDocs(new DocFindRequest { AccountId = db.Rent.Id })).Select(a => a.Doc).ToList();
        docs.ForEach(a => a.IsTransfered = true);
        await db.Docs.UpdateDocs(docs);
        using var stored = db.NewContext();
        Assert.Equal([early.Id], stored.AccDocs.Where(a => a.IsTransfered).Select(a => a.Id));
    }

    [Fact]
    public void Automatic_descriptions_are_added_edited_and_removed()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        var desc = repo.InsertDocAutoDesc(new AccDocAutoDescs { Desc = "بابت فروش", DocSection = DocSections.SellFactor });
        desc.Desc = "بابت فروش نقدی";
        repo.UpdateDocAutoDesc(desc);
        Assert.Equal("بابت فروش نقدی", Assert.Single(repo.GetDocAutoDescs()).Desc);
        repo.RemoveDocAutoDesc(desc);
        Assert.Empty(repo.GetDocAutoDescs());
    }

    [Fact]
    public async Task Year_closing_reads_the_profit_and_loss_lines_and_finds_its_closing_documents()
    {
        using var db = new AccountantDb();
        var repo = db.Repo;
        await db.Doc(May1, Line(db.Cash, ArticleNature.Bed, 1000), Line(db.SalesGoods, ArticleNature.Bes, 1000));
        await db.Doc(May1, Line(db.Rent, ArticleNature.Bed, 400), Line(db.Cash, ArticleNature.Bes, 400));

        var pl = await repo.GetReviewAccountArticles(new AccFindRequest { AccountType = AccountTypes.PL, CheckSaleMali = true });
        Assert.Equal(["4101", "6101"], pl.Select(a => a.Account.Code).OrderBy(a => a));
        Assert.False(repo.PLDocExists(db.SaleMali.Id, out _));
        var plDoc = await db.Doc(db.SaleMali.Until.Value, DocCats.PLClose, Line(db.SalesGoods, ArticleNature.Bed, 1000), Line(db.Rent, ArticleNature.Bes, 400), Line(db.Cash, ArticleNature.Bes, 600));
        Assert.True(repo.PLDocExists(db.SaleMali.Id, out var plUId));
        Assert.Equal(plDoc.UId, plUId);
        Assert.False(repo.CloseDocExists(db.SaleMali.Id, out _));
    }
}
