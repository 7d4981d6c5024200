using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Data.Repository;

public partial class TradeRepository
{
    #region Categories

    public IQueryable<TrCats> GetCats() => context.TrCats.Include(a => a.ParentCat).Where(a => !a.IsDeleted);

    public IQueryable<TrCats> GetRootCats() => context.TrCats.Where(a => !a.IsDeleted && a.IsRoot);

    public int GetLatestCatUId() => Next(context.TrCats.Max(a => (int?)a.UId));

    public TrCats InsertCat(TrCats trCat) => Insert(trCat);

    public TrCats UpdateCat(TrCats preCat) => Update(preCat);

    public async Task RemoveCat(TrCats obj)
    {
        obj.IsDeleted = true;
        await UpdateAsync(obj);
    }

    public async Task<IEnumerable<TrCats>> GetCatsWithProducts() =>
        await context.TrCats.Include(a => a.Products.Where(p => !p.IsDeleted)).Where(a => !a.IsDeleted).OrderBy(a => a.UId).ToListAsync();

    #endregion

    #region Products

    public int GetLatestProductUId() => Next(context.TrProducts.Max(a => (int?)a.UId));

    public TrProducts InsertProduct(TrProducts product) => Insert(product);

    public async Task<TrProducts> UpdateProduct(TrProducts preProduct) => await UpdateAsync(preProduct);

    public async Task<TrProducts> UpdateSimpleProduct(TrProducts product)
    {
        Stamp(product);
        var entry = context.Entry(product);
        if (entry.State == EntityState.Detached)
            entry.State = EntityState.Modified;
        await context.SaveChangesAsync();
        return product;
    }

    public async Task<IEnumerable<TrProducts>> GetProducts() =>
        await ProductsWithPrices().OrderBy(a => a.UId).ToListAsync();

    public IQueryable<TrProducts> GetProductsQur() => context.TrProducts.Where(a => !a.IsDeleted);

    public IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest)
    {
        var q = context.TrProducts.Include(a => a.Cat).Include(a => a.BaseUnit).Where(a => !a.IsDeleted);
        if (productFindRequest == null)
            return q;
        if (productFindRequest.ProductId != null) q = q.Where(a => a.Id == productFindRequest.ProductId);
        if (productFindRequest.CatId != null) q = q.Where(a => a.CatId == productFindRequest.CatId || a.Cat.ParentCatId == productFindRequest.CatId);
        if (productFindRequest.ProductIds != null) q = q.Where(a => productFindRequest.ProductIds.Contains(a.Id));
        return q;
    }

    public async Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType) =>
        await context.TrProducts.Include(a => a.BaseUnit).Include(a => a.Cat)
            .Where(a => !a.IsDeleted && (productType == null || a.ProductType == productType))
            .OrderBy(a => a.UId).ToListAsync();

    public async Task<IEnumerable<TrProducts>> GetCashierProducts() =>
        await ProductsWithPrices().Where(a => !a.DeactiveInCashier && a.Cat.IncludeInCashier).OrderBy(a => a.UId).ToListAsync();

    public async Task<IEnumerable<ProductDto>> GetProductionProducts() =>
        (await ProductsWithPrices()
            .Include(a => a.ProductComponents).ThenInclude(a => a.Component)
            .Include(a => a.ProductComponents).ThenInclude(a => a.Warehouse)
            .Where(a => a.ProductType == ProductTypes.Production || a.ProductComponents.Any(x => !x.IsDeleted))
            .OrderBy(a => a.UId).AsSplitQuery().ToListAsync())
        .Select(a => new ProductDto { Product = a }).ToList();

    // A product can go only while no document line or opening stock refers to it.
    public async Task<bool> CanRemoveProduct(int id) =>
        !await context.TrBuyFactorArticles.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.TrSellFactorArticles.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.TrWarehouseFactorArticles.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.TrWarehouseTransferArticles.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.TrFPMojudis.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.PrProductions.AnyAsync(a => a.ProductId == id && !a.IsDeleted) &&
        !await context.PrProductionArticles.AnyAsync(a => a.ComponentId == id && !a.IsDeleted);

    public async Task UpdateProductPrices(IEnumerable<TrProductPrices> prices) => await UpdateRangeAsync(prices);

    private IQueryable<TrProducts> ProductsWithPrices() => context.TrProducts
        .Include(a => a.Cat).Include(a => a.BaseUnit)
        .Include(a => a.ProductPrices).ThenInclude(a => a.PriceType)
        .Where(a => !a.IsDeleted);

    #endregion

    #region Components

    public async Task<IEnumerable<TrProductComponents>> GetProductComponentsAsync(int productId) =>
        await GetProductComponents(productId).Include(a => a.Component).ToListAsync();

    public IQueryable<TrProductComponents> GetProductComponents(int productId) =>
        context.TrProductComponents.Include(a => a.Warehouse).Where(a => !a.IsDeleted && a.ProductId == productId);

    public IQueryable<TrProductComponents> GetProductComponents(ProductFindRequest request)
    {
        var q = context.TrProductComponents.Include(a => a.Component).Include(a => a.Warehouse).Where(a => !a.IsDeleted);
        if (request.ProductId != null) q = q.Where(a => a.ProductId == request.ProductId);
        if (request.ProductIds != null) q = q.Where(a => request.ProductIds.Contains(a.ProductId));
        if (request.CatId != null) q = q.Where(a => a.Product.CatId == request.CatId);
        return q;
    }

    public async Task UpdateComponents(IEnumerable<TrProductComponents> removed, IEnumerable<TrProductComponents> updated, IEnumerable<TrProductComponents> added)
    {
        var removedList = removed.ToList();
        var updatedList = updated.ToList();
        var addedList = added.ToList();
        context.TrProductComponents.RemoveRange(removedList);
        updatedList.ForEach(Stamp);
        context.TrProductComponents.UpdateRange(updatedList);
        await context.TrProductComponents.AddRangeAsync(addedList);
        await context.SaveChangesAsync();
    }

    public async Task RemoveProductComponents(List<TrProductComponents> comps) => await RemoveRangeAsync(comps);

    #endregion

    #region Relations, characteristics and variables

    public async Task<TrProductRelations> AddProductRelation(TrProductRelations pr) => await InsertAsync(pr);

    public IQueryable<TrProductRelations> GetProductRelations() =>
        context.TrProductRelations.Include(a => a.Product).Include(a => a.Warehouse).Where(a => !a.IsDeleted);

    public async Task<List<TrProductRelations>> GetExternalProductRelations(int warehouseId) =>
        await GetProductRelations().Where(a => a.WarehouseId == warehouseId).ToListAsync();

    public async Task<IEnumerable<TrChars>> GetChars() => await context.TrChars.Where(a => !a.IsDeleted).OrderBy(a => a.Name).ToListAsync();

    // The values already given to products for the named characteristic.
    public IEnumerable<string> GetCharValues(string value) =>
        context.TrProductChars.Where(a => !a.IsDeleted && a.Char.Name == value && a.Value != null)
            .Select(a => a.Value).Distinct().ToList();

    public async Task<TrChars> AddChar(TrChars trChars) => await InsertAsync(trChars);

    public async Task<List<TrProductChars>> GetProductChars(List<int> productIds) =>
        await context.TrProductChars.Include(a => a.Char).Where(a => !a.IsDeleted && productIds.Contains(a.ProductId)).ToListAsync();

    public async Task<IEnumerable<TrVariables>> GetVars() =>
        await context.TrVariables.Include(a => a.Values.Where(v => !v.IsDeleted)).Where(a => !a.IsDeleted).ToListAsync();

    public async Task<TrVariables> AddVar(TrVariables var) => await InsertAsync(var);

    public TrVariableValues AddVarValue(TrVariableValues trVariableValue) => Insert(trVariableValue);

    #endregion

    #region Units and price types

    public async Task<IEnumerable<TrUnits>> GetUnits() =>
        await context.TrUnits.Include(a => a.ParentUnit).Where(a => !a.IsDeleted).ToListAsync();

    public TrUnits InsertUnit(TrUnits unit) => Insert(unit);

    public async Task<TrUnits> UpdateUnit(TrUnits editedUnit) => await UpdateAsync(editedUnit);

    // A unit in use by a product, a line or a child unit stays.
    public async Task<bool> IsUnitAllowToRemove(int unitId) =>
        !await context.TrProducts.AnyAsync(a => a.BaseUnitId == unitId && !a.IsDeleted) &&
        !await context.TrUnits.AnyAsync(a => a.ParentUnitId == unitId && !a.IsDeleted) &&
        !await context.TrBuyFactorArticles.AnyAsync(a => (a.UnitId == unitId || a.UserUnitId == unitId) && !a.IsDeleted) &&
        !await context.TrSellFactorArticles.AnyAsync(a => (a.UnitId == unitId || a.UserUnitId == unitId) && !a.IsDeleted) &&
        !await context.TrWarehouseFactorArticles.AnyAsync(a => (a.UnitId == unitId || a.UserUnitId == unitId) && !a.IsDeleted);

    public async Task RemoveUnit(int unitId)
    {
        var unit = await context.TrUnits.FirstAsync(a => a.Id == unitId);
        unit.IsDeleted = true;
        await UpdateAsync(unit);
    }

    public async Task<IEnumerable<TrPriceTypes>> GetPriceTypes() => await context.TrPriceTypes.Where(a => !a.IsDeleted).ToListAsync();

    public TrPriceTypes InsertPriceType(TrPriceTypes priceType) => Insert(priceType);

    #endregion

    #region Services

    public async Task<IEnumerable<TrServices>> GetServices() =>
        await context.TrServices.Include(a => a.Unit).Include(a => a.Account).Where(a => !a.IsDeleted).OrderBy(a => a.UId).ToListAsync();

    public async Task<int> GetLatestServiceUId() => Next(await context.TrServices.MaxAsync(a => (int?)a.UId));

    public async Task<TrServices> InsertService(TrServices service) => await InsertAsync(service);

    public async Task<TrServices> UpdateService(TrServices editedService) => await UpdateAsync(editedService);

    public async Task RemoveService(TrServices service)
    {
        service.IsDeleted = true;
        await UpdateAsync(service);
    }

    #endregion

    #region POS devices

    public async Task<TrPosDevices> AddPosDevice(TrPosDevices device) => await InsertAsync(device);

    public async Task<int> GetLatestPosDeviceUId() => Next(await context.TrPosDevices.MaxAsync(a => (int?)a.UId));

    public async Task<IEnumerable<PosDto>> GetPosDevices() =>
        (await context.TrPosDevices.Include(a => a.ReceiveAccount).Where(a => !a.IsDeleted).OrderBy(a => a.UId).ToListAsync())
        .Select(a => new PosDto { Device = a }).ToList();

    #endregion
}
