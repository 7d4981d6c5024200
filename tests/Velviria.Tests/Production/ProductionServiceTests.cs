using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Xunit;

namespace Velviria.Tests.Production;

public class ProductionServiceTests
{
    [Fact]
    public async Task A_production_run_is_saved_with_a_document_that_debits_the_product_and_credits_components_and_costs()
    {
        using var p = new ProductionDb();
        p.Db.Context.Add(new AccDocs { UId = 7, SaleMaliId = ConstValues.SaleMali.Id, UserId = ConstValues.User.Id, DocDate = new DateTime(2024, 5, 1) });
        p.Db.Context.SaveChanges();

        var response = await p.Service.ProductWithDoc(p.Run(3));

        Assert.Equal(ResponseStatus.Success, response.Status);
        var c = p.Db.NewContext();
        var doc = c.AccDocs.Include(a => a.Children).Include(a => a.DocReferences).Single(a => a.UId == 8);
        Assert.Equal((DocReferenceTypes.Production, response.Payload.Id), (Assert.Single(doc.DocReferences).DocReferenceType, doc.DocReferences.First().ProductionId.Value));
        Assert.Equal(
            [(1, p.Products.Id, ArticleNature.Debit, 51m), (2, p.Materials.Id, ArticleNature.Credit, 30m), (3, p.Materials.Id, ArticleNature.Credit, 15m), (4, p.Labour.Id, ArticleNature.Credit, 6m)],
            doc.Children.OrderBy(a => a.Row).Select(a => (a.Row, a.AccountId, a.Type, a.Amount)));

        var listed = Assert.Single(await p.Service.GetProductions(new SellFactorFindRequest { ProductId = p.Cake.Id }));
        Assert.Equal((8, 2, 45m), (listed.DocUId, listed.TotalCount, listed.TotalPrice));
        Assert.Equal(1, p.Service.GetAllProductionsCount(new SellFactorFindRequest()));
        Assert.Equal(0, p.Service.GetAllProductionsCount(new SellFactorFindRequest { FromUId = 2 }));
        Assert.True(await p.Service.HasProduction(p.Cake.Id));
        Assert.True(p.Service.IsComponentProduced(p.Sugar.Id, p.Cake.Id));
        Assert.False(p.Service.IsComponentProduced(p.Sugar.Id, p.Flour.Id));
    }

    [Fact]
    public async Task A_component_whose_category_has_no_account_up_the_tree_rolls_the_whole_run_back()
    {
        using var p = new ProductionDb();
        p.Raw.ParentCat.RelatedAccountId = null;
        p.Raw.ParentCat.RelatedAccount = null;
        p.Db.Context.SaveChanges();

        var response = await p.Service.ProductWithDoc(p.Run(1));

        Assert.Equal(ResponseStatus.DataBaseError, response.Status);
        var c = p.Db.NewContext();
        Assert.Empty(c.PrProductions);
        Assert.Empty(c.AccDocs);
    }

    [Fact]
    public async Task Runs_inserted_together_take_consecutive_numbers_and_temporary_ones_wait_apart()
    {
        using var p = new ProductionDb();
        await p.Service.InsertProductions([p.Run(1, uId: 4)], withUId: false);
        var copy = p.Run(2);
        var temp = p.Run(5);
        temp.IsTemp = true;

        var saved = (await p.Service.InsertProductions([copy, temp])).ToList();

        Assert.Equal([5, 6], saved.Select(a => a.UId));
        Assert.Equal([4, 5, 6], p.Db.NewContext().PrProductions.Select(a => a.UId).OrderBy(a => a));
        Assert.Equal(5, Assert.Single(await p.Service.GetUncompleteProductions()).Production.Quantity);
        Assert.Equal(2, p.Service.GetAllProductionsCount(new SellFactorFindRequest { IsTemp = false }));
    }

    [Fact]
    public async Task A_formulas_costs_replace_its_stored_lines_and_only_products_with_components_are_formulas()
    {
        using var p = new ProductionDb();
        p.Db.Context.Add(new TrProductComponents { Product = p.Cake, Component = p.Flour, Warehouse = p.Store, Name = "Cake", Quantity = 2 });
        p.Db.Context.SaveChanges();
        PrFormulaCosts Cost(string formula, decimal price) => new() { Product = p.Cake, ProductId = p.Cake.Id, Account = p.Labour, AccountId = p.Labour.Id, FormulaName = formula, UnitPrice = price };
        await p.Service.InsertFormulaCosts([Cost("Cake", 2), Cost("Bread", 1)]);

        await p.Service.InsertFormulaCosts([Cost(" cake", 3)]);

        var costs = await p.Fresh().GetCosts(p.Cake.Id);
        Assert.Equal([("Bread", 1m), (" cake", 3m)], costs.OrderBy(a => a.UnitPrice).Select(a => (a.FormulaName, a.UnitPrice)));
        Assert.Equal("دستمزد تولید", costs[0].Account.Desc);
        var formula = Assert.Single(await p.Service.GetMultiDimProducts());
        Assert.Equal(("کیک", "آرد"), (formula.Product.Name, Assert.Single(formula.Product.ProductComponents).Component.Name));
    }
}
