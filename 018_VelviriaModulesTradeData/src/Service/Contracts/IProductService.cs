using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

/// <summary>
/// Product catalogue: categories, products, units, price types, components, characteristics,
/// variables and services.
/// </summary>
public interface IProductService
{
    /// <summary>
    /// Gets list of all categories in the system as a queryable
    /// </summary>
    IQueryable<TrCats> GetCats();

    /// <summary>
    /// Gets list of root products cats as a queryable
    /// </summary>
    IQueryable<TrCats> GetRootCats();

    /// <summary>
    /// Inserts a new category in the system
    /// </summary>
    /// <param name="trCat">new category</param>
    /// <param name="preCats"> all cats</param>
    /// <returns>inserted category</returns>
    Response<TrCats> InsertCat(TrCats trCat, IEnumerable<TrCats> preCats);

    /// <summary>
    /// Gets the latest Product Unic Id from database
    /// </summary>
    Response<int> GetLatestProductUId();

    /// <summary>
    /// Gets all products
    /// </summary>
    Task<IEnumerable<TrProducts>> GetProducts();

    /// <summary>
    /// Gets all cashier products
    /// </summary>
    Task<IEnumerable<TrProducts>> GetCashierProducts();

    /// <summary>
    /// Gets all price types in system
    /// </summary>
    Task<ListResponse<TrPriceTypes>> GetPriceTypes();

    /// <summary>
    /// Gets all units
    /// </summary>
    Task<ListResponse<TrUnits>> GetUnits();

    /// <summary>
    /// Inserts a new price type in the system
    /// </summary>
    /// <param name="priceTypeFormatted">price type title</param>
    /// <returns>inserted price type</returns>
    Response<TrPriceTypes> InsertPriceType(string priceTypeFormatted);

    /// <summary>
    /// Inserts a new product in the system
    /// </summary>
    /// <param name="product">new product</param>
    /// <returns>inserted product</returns>
    Response<TrProducts> InsertProduct(TrProducts product);

    /// <summary>
    /// Update the given category
    /// </summary>
    /// <param name="preCat">edited category</param>
    /// <returns>edited category</returns>
    Response<TrCats> UpdateCat(TrCats preCat);

    /// <summary>
    /// Update the given product
    /// </summary>
    /// <param name="preProduct">edited product</param>
    /// <returns>edited product</returns>
    Task<Response<TrProducts>> UpdateProduct(TrProducts preProduct);

    /// <summary>
    /// Inserts a new unit in the system
    /// </summary>
    /// <param name="unit">new unit</param>
    /// <returns>inserted unit</returns>
    Response<TrUnits> InsertUnit(TrUnits unit);

    /// <summary>
    /// Gets the latest Category Unic Id from database
    /// </summary>
    int GetLatestCatUId();

    /// <summary>
    /// Parts that make up a composite product, loaded eagerly.
    /// </summary>
    Task<IEnumerable<TrProductComponents>> GetComponentsAsync(int productId);

    /// <summary>
    /// The queryable form, so the caller can filter further before anything runs against the
    /// database.
    /// </summary>
    IQueryable<TrProductComponents> GetComponents(int productId);

    /// <summary>
    /// Components chosen by a product filter instead of a single product id.
    /// </summary>
    IQueryable<TrProductComponents> GetComponents(ProductFindRequest request);

    /// <summary>
    /// Removal takes the DTO, not the entity; CanRemoveProduct answers whether removal is allowed.
    /// </summary>
    void RemoveProduct(ProductDto obj);

    /// <summary>
    /// Returned as a queryable so that paging and filters stay in the database query.
    /// </summary>
    IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest);

    /// <summary>
    /// Gets a bool that indicates if a product can be removed from database
    /// </summary>
    /// <param name="id">product id</param>
    Task<bool> CanRemoveProduct(int id);

    /// <summary>
    /// Remove the given category from system
    /// </summary>
    /// <param name="obj">removed category</param>
    Task RemoveCat(TrCats obj);

    /// <summary>
    /// Update product components from database
    /// </summary>
    /// <param name="productComponents">updated product components</param>
    /// <param name="productId">modified product id</param>
    Task UpdateProductComponents(IEnumerable<TrProductComponents> productComponents, int productId);

    /// <summary>
    /// Products that are made from components.
    /// </summary>
    Task<IEnumerable<ProductDto>> GetProductionProducts();
    /// <summary>
    /// When the argument is null the product type is not filtered.
    /// </summary>
    Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? normal = null);
    /// <summary>
    /// Saves only the simple product record.
    /// </summary>
    Task<TrProducts> UpdateSimpleProduct(TrProducts product);

    /// <summary>
    /// Deletes the given component rows.
    /// </summary>
    Task RemoveComponents(List<TrProductComponents> comps);
    /// <summary>
    /// All products as an unfiltered queryable.
    /// </summary>
    IQueryable<TrProducts> GetProductsQur();
    /// <summary>
    /// Adds a link between products; GetExternalProductRelations in ISellService reads such links
    /// for a warehouse.
    /// </summary>
    Task<TrProductRelations> AddProductRelation(TrProductRelations pr);
    /// <summary>
    /// Every product relation as a queryable.
    /// </summary>
    IQueryable<TrProductRelations> GetProductRelations();

    /// <summary>
    /// Profit and loss rows per product; categories, products, grouped articles and averages are
    /// all loaded by the caller beforehand.
    /// </summary>
    Task<IEnumerable<PLProductDto>> GetProductPls(PLFindRequest req,
        IEnumerable<TrCats> allCats,
        IEnumerable<TrProducts> allProducts,
        IEnumerable<List<ProductAvgPriceDto>> grouped,
        Dictionary<int, Dictionary<DateTime, decimal>> avgPrices);
    /// <summary>
    /// Raw article rows that feed both GetPLAvgs and GetProductPls.
    /// </summary>
    Task<IEnumerable<ProductAvgPriceDto>> GetRawAvgArticles(PLFindRequest request);
    /// <summary>
    /// Discounts within the profit and loss period.
    /// </summary>
    Task<IEnumerable<DiscountDto>> GetDiscounts(PLFindRequest req);
    /// <summary>
    /// Daily averages per product id for the profit and loss period, taken from the given raw
    /// articles.
    /// </summary>
    Task<Dictionary<int, Dictionary<DateTime, decimal>>> GetPLAvgs(PLFindRequest req, IEnumerable<ProductAvgPriceDto> articles);

    /// <summary>
    /// All product characteristics.
    /// </summary>
    Task<IEnumerable<TrChars>> GetChars();

    /// <summary>
    /// Known values of a characteristic matching the given text.
    /// </summary>
    IEnumerable<string> GetCharValues(string value);

    /// <summary>
    /// Creates a characteristic from its name.
    /// </summary>
    Task<TrChars> AddChar(string charName);

    /// <summary>
    /// Raises or lowers one price type by a whole percent, on buy prices, sell prices or both.
    /// </summary>
    Task ChangeProductPrices(
        IEnumerable<TrProducts> enumerable,
        int priceTypeId,
        bool isInc,
        int percent,
        bool isBuy,
        bool isSell);

    /// <summary>
    /// All product variables.
    /// </summary>
    Task<IEnumerable<TrVariables>> GetVars();

    /// <summary>
    /// Creates a variable from its name.
    /// </summary>
    Task<TrVariables> AddVar(string varName);

    /// <summary>
    /// Adds a value to the variable with the given id.
    /// </summary>
    TrVariableValues AddVarValue(int varId, string value);
    /// <summary>
    /// Services are a separate catalogue from products, with their own UId sequence.
    /// </summary>
    Task<IEnumerable<TrServices>> GetServices();
    Task<int> GetLatestServiceUId();
    Task<TrServices> InsertService(TrServices service);
    /// <summary>
    /// Call before RemoveUnit to see whether the unit may be removed.
    /// </summary>
    Task<bool> IsUnitAllowToRemove(int unitId);
    Task RemoveUnit(int unitId);
    Task<TrServices> UpdateService(TrServices editedService);
    Task RemoveService(TrServices service);
    Task<TrUnits> UpdateUnit(TrUnits editedUnit);
    /// <summary>
    /// Categories loaded together with their products.
    /// </summary>
    Task<IEnumerable<TrCats>> GetCatsWithProducts();
    /// <summary>
    /// Characteristics for the given product ids only.
    /// </summary>
    Task<List<TrProductChars>> GetProductChars(List<int> productIds);
}
