/*
 * Builds lists of GroupMojudiDto for a date range from the rows that _repository.FindMojudi
 * returns. There are two variants: a history one that first folds every row dated before
 * request.FromDate into opening groups, and a plain one limited to the range. Both sort rows into
 * inputs and outputs by IsInput, fill warehouse and float names from the caller's lists, and
 * append one group per product through local addInput and addOutput helpers; addInput first
 * removes any group whose first item is the same product. Single-row groups follow, and when any
 * group passes the request's product, form and product-type filters, per-product summaries with
 * quantities scaled by product zoom factors are appended last. request.FromDate must have a value
 * in both variants, and every group's Date is that value's day.
 */
using Velviria.Libs.Data;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Mapster;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {
        /// <summary>
        /// Returns groups for the period from request.FromDate to request.ToDate, with the rows
        /// before FromDate folded into opening groups first. Reading FromDate.Value on an empty
        /// nullable throws InvalidOperationException, so FromDate is required. The warehouses and
        /// floatItems lists are only read, to fill names by id. Groups are appended in stages, so
        /// the returned order follows them: the opening groups that survive, per-product input and
        /// output groups, single-row groups, then the summaries.
        /// </summary>
        public async Task<List<GroupMojudiDto>> FindProductMojudiWithCleanForHistory(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
        {
            // Shared by every stage below; addInput may remove groups that an earlier stage added.
            List<GroupMojudiDto> result = new List<GroupMojudiDto>();

            // Collects the rows that become the period's movements: the non-opening rows of the
            // first query, plus the period's form rows when no FormId is given.
            List<SimpleProductMojudiDto> d1 = new List<SimpleProductMojudiDto>();

            // First query: everything up to the day before FromDate under the request's other
            // filters, with no FromDate passed. AddDays keeps FromDate's time of day in the ToDate
            // it sends.
            IEnumerable<SimpleProductMojudiDto> d2 = await _repository.FindMojudi(new MojudiFindRequest()
            {
                ToDate = request.FromDate.Value.AddDays(-1),
                FormId = request.FormId,
                ExcludeFormId = request.ExcludeFormId,
                ProductPackage = request.ProductPackage,
                ProductId = request.ProductId,
                ExcludeProductType = request.ExcludeProductType,
                WarehouseId = request.WarehouseId,
            });

            List<SimpleProductMojudiDto> d = d2.ToList();
            // When the request names a FormId, dateless rows are dropped; with no FormId the
            // condition is true for every row, so all rows are kept.
            d = d.Where(a => a.Date != null || request.FormId == null).ToList();

            // Opening rows: every start-balance, end-balance and final-cost row whatever its date,
            // plus any other row whose day falls before FromDate's day. Comparing .Date values
            // ignores the time of day, so a row late on the day before counts as opening and one
            // early on FromDate does not.
            List<SimpleProductMojudiDto> b = d.Where(a => a.TransactionType == TransactionTypes.StartBalance || a.TransactionType == TransactionTypes.EndBalance ||
                 a.TransactionType == TransactionTypes.FinalCostDefine ||
                 (a.Date.HasValue && a.Date.Value.Date < request.FromDate.Value.Date)).ToList();
            // Strips the time from each opening row's date so the groups below carry plain days;
            // dateless rows stay null.
            b.ForEach(a => { if (a.Date != null) a.Date = a.Date.Value.Date; });

            // The exact complement of b, so each row of d lands in exactly one of the two lists; a
            // dateless row of any other type lands here.
            List<SimpleProductMojudiDto> c = d.Where(a => a.TransactionType != TransactionTypes.StartBalance && a.TransactionType != TransactionTypes.EndBalance &&
            a.TransactionType != TransactionTypes.FinalCostDefine && (!a.Date.HasValue || a.Date.Value.Date >= request.FromDate.Value.Date)).ToList();

            // Opening groups are built only when there is at least one opening row.
            if (b.Count > 0)
            {
                // First opening group: one item per opening row, copied field by field, with Price
                // the quantity-weighted average over all opening rows. Rows priced 10 with
                // quantity 2 and priced 20 with quantity 3 give (20 + 60) / 5 = 16. The numerator
                // is cast to double, so the division is floating point, and a zero total quantity
                // gives infinity or NaN instead of throwing.
                result.Add(new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = b.Select(a => new ProductItemMojudiDto()
                    {
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = a.Discount,
                            Date = a.Date,
                            FloatItemId = a.FloatItemId,
                            FloatName = a.FloatName,
                            WarehouseName = a.WarehouseName,
                            IsInput = a.IsInput,
                            Price = a.Price,
                            ProductId = a.ProductId,
                            ProductPackage = a.ProductPackage,
                            ProductUId = a.ProductUId,
                            Quantity = a.Quantity,
                            Time = a.Time,
                            TransactionType = a.TransactionType,
                            UId = a.UId,
                            Vars = a.Vars,
                            WarehouseId = a.WarehouseId
                        }
                    }).ToList(),
                    Price = (double)b.Sum(a => a.Price * a.Quantity) / b.Sum(a => a.Quantity)
                });
                // Flags every opening row as an input; this runs after the group above has already
                // copied each row's own IsInput value.
                b.ForEach(a => a.IsInput = true);
                // Second opening group: one item per product, with that product's quantities
                // summed and its price averaged by quantity as above, so quantities 2 and 3 give a
                // total of 5. The other fields come from the product's first row. The date string
                // uses the "yyyy/MM/dd" custom format, in which '/' is the current culture's date
                // separator, and is empty for a dateless row. Both the item and its MojudiItem are
                // marked as not input.
                result.Add(new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = b.GroupBy(a => a.ProductId).ToDictionary(a => a.Key, a => a.ToList()).Select(item => new ProductItemMojudiDto()
                    {
                        Date = item.Value.First().Date.HasValue ? item.Value.First().Date.Value.ToString("yyyy/MM/dd") : "",
                        IsInput = false,
                        Quantity = item.Value.Sum(a => a.Quantity),
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = item.Value.First().Discount,
                            Date = item.Value.First().Date,
                            FloatItemId = item.Value.First().FloatItemId,
                            FloatName = item.Value.First().FloatName,
                            WarehouseName = item.Value.First().WarehouseName,
                            IsInput = false,
                            Price = (double)item.Value.Sum(a => a.Price * a.Quantity) / item.Value.Sum(a => a.Quantity),
                            ProductId = item.Value.First().ProductId,
                            ProductPackage = item.Value.First().ProductPackage,
                            ProductUId = item.Value.First().ProductUId,
                            Quantity = item.Value.Sum(a => a.Quantity),
                            Time = item.Value.First().Time,
                            TransactionType = item.Value.First().TransactionType,
                            UId = item.Value.First().UId,
                            Vars = item.Value.First().Vars,
                            WarehouseId = item.Value.First().WarehouseId
                        }
                    }).ToList()
                });
            }

            // The period rows of the first query seed d1.
            d1.AddRange(c);

            // With no FormId, the period is fetched separately from FromDate to ToDate under the
            // request's other filters, and only rows that carry a FormId are kept.
            if (request.FormId == null)
            {
                IEnumerable<SimpleProductMojudiDto> forms = await _repository.FindMojudi(new MojudiFindRequest()
                {
                    ExcludeFormId = request.ExcludeFormId,
                    ProductPackage = request.ProductPackage,
                    ProductId = request.ProductId,
                    WarehouseId = request.WarehouseId,
                    ExcludeProductType = request.ExcludeProductType,
                    FromDate = request.FromDate,
                    ToDate = request.ToDate
                });
                d1.AddRange(forms.Where(a => a.FormId.HasValue).ToList());
            }

            // Input rows are mapped by Mapster's Adapt into new ProductItemMojudiDto objects.
            // Every later step reads MojudiItem from them, so the mapping must fill it.
            List<ProductItemMojudiDto> s1 = d1.Where(a => a.IsInput).Select(a => a.Adapt<ProductItemMojudiDto>()).ToList();

            // Output rows are gathered in two passes, non-compound first, so compound outputs sit
            // at the end of s2.
            List<ProductItemMojudiDto> s2 = d1.Where(a => !a.IsInput && a.ProductType != ProductTypes.Compound).Select(a => a.Adapt<ProductItemMojudiDto>()).ToList();
            // Compound output rows are left out of s2 on the line above and added once here.
            s2.AddRange(d1.Where(a => a.ProductType == ProductTypes.Compound && !a.IsInput).SelectMany(a => new List<ProductItemMojudiDto> { a.Adapt<ProductItemMojudiDto>() }).ToList());


            // Replaces each output item's warehouse and float names with the names from the
            // caller's lists, matched by id. An id with no match sets the name to null,
            // overwriting whatever the row carried. Each lookup scans the list, so the cost grows
            // with rows times list length.
            foreach (var a in s2)
            {
                a.MojudiItem.WarehouseName = warehouses.FirstOrDefault(x => x.Id == a.MojudiItem.WarehouseId)?.Name;
                a.MojudiItem.FloatName = floatItems.FirstOrDefault(x => x.Id == a.MojudiItem.FloatItemId)?.Name;
            }

            // The same name lookup for the input items.
            foreach (var a in s1)
            {
                a.MojudiItem.WarehouseName = warehouses.FirstOrDefault(x => x.Id == a.MojudiItem.WarehouseId)?.Name;
                a.MojudiItem.FloatName = floatItems.FirstOrDefault(x => x.Id == a.MojudiItem.FloatItemId)?.Name;
            }

            // Adds one group for one product's input items; an empty list adds nothing. Any group
            // already in result whose first item has the same ProductId is removed first, which is
            // how a product's opening groups are replaced by its input group. Every group already
            // in result must have at least one item, or reading its first item's MojudiItem throws
            // NullReferenceException.
            void addInput(List<ProductItemMojudiDto> items, List<GroupMojudiDto> result, Action<ProductItemMojudiDto> postAction = null)
            {
                if (items.Any())
                {
                    // Only the first item of each group is compared. If both opening groups start
                    // with product 7 and these items belong to product 7, both groups are taken
                    // out. A group that starts with product 4 stays, even if it holds product 7
                    // items further down.
                    var l = result.Where(a => a.Items.FirstOrDefault().MojudiItem.ProductId == items.FirstOrDefault().MojudiItem.ProductId).ToList();
                    foreach (var a in l)
                        result.Remove(a);
                    // postAction runs on every item before the group is added; a null postAction
                    // is skipped.
                    foreach (var a in items)
                        postAction?.Invoke(a);
                    result.Add(new GroupMojudiDto()
                    {
                        Date = request.FromDate.Value.Date,
                        Items = items
                    });
                }
            }
            // Adds one group for one product's output items without removing anything, so it never
            // replaces opening or input groups. It would add a group even for an empty list.
            void addOutput(List<ProductItemMojudiDto> items, List<GroupMojudiDto> result, Action<ProductItemMojudiDto> postAction = null)
            {
                foreach (var a in items)
                    postAction?.Invoke(a);
                result.Add(new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = items
                });
            }

            // Inputs go first, with one addInput call per product, so a product with period inputs
            // loses its opening groups before any output group exists. The post action copies
            // MojudiItem.Quantity to the item's Quantity and to RemindCount, and cuts the date
            // back to its day.
            s1.GroupBy(a => a.MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b => addInput(b.Value, result, item =>
            {
                item.Quantity = item.MojudiItem.Quantity;
                item.MojudiItem.RemindCount = item.MojudiItem.Quantity;
                item.MojudiItem.Price = item.MojudiItem.Price;
                item.MojudiItem.Date = item.MojudiItem.Date != null ? new DateTime(item.MojudiItem.Date.Value.Date.Year, item.MojudiItem.Date.Value.Date.Month, item.MojudiItem.Date.Value.Date.Day) : null;
            }));
            // One output group per product, with the same post action; these groups are only
            // appended.
            s2.GroupBy(a => a.MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b => addOutput(b.Value, result, item =>
            {
                item.Quantity = item.MojudiItem.Quantity;
                item.MojudiItem.RemindCount = item.MojudiItem.Quantity;
                item.MojudiItem.Price = item.MojudiItem.Price;
                item.MojudiItem.Date = item.MojudiItem.Date != null ? new DateTime(item.MojudiItem.Date.Value.Date.Year, item.MojudiItem.Date.Value.Date.Month, item.MojudiItem.Date.Value.Date.Day) : null;
            }));

            // One single-item group per input row of d1, leaving out transfers and compound
            // products. The date keeps only its day, and the item's Quantity equals the row's.
            List<GroupMojudiDto> o1 = d1.Where(a => a.IsInput && a.TransactionType != TransactionTypes.Transfer && a.ProductType != ProductTypes.Compound).Select(a => new GroupMojudiDto()
            {
                Date = request.FromDate.Value.Date,
                Items = new List<ProductItemMojudiDto>() {
                new ProductItemMojudiDto() { Quantity = a.Quantity,
                    MojudiItem = new ItemMojudtiDto()
                    {
                        Discount = a.Discount,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        WarehouseName = a.WarehouseName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = a.ProductId,
                        ProductPackage = a.ProductPackage,
                        ProductUId = a.ProductUId,
                        Quantity = a.Quantity,
                        Time = a.Time,
                        TransactionType = a.TransactionType,
                        UId = a.UId,
                        Vars = a.Vars,
                        WarehouseId = a.WarehouseId
                    } } }
            }).ToList();

            // The same single-item groups for the output rows, with the same exclusions.
            List<GroupMojudiDto> o2 = d1.Where(a => !a.IsInput && a.TransactionType != TransactionTypes.Transfer && a.ProductType != ProductTypes.Compound).Select(a => new GroupMojudiDto()
            {
                Date = request.FromDate.Value.Date,
                Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() { Quantity = a.Quantity,
                    MojudiItem = new ItemMojudtiDto()
                    {
                        Discount = a.Discount,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        WarehouseName = a.WarehouseName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = a.ProductId,
                        ProductPackage = a.ProductPackage,
                        ProductUId = a.ProductUId,
                        Quantity = a.Quantity,
                        Time = a.Time,
                        TransactionType = a.TransactionType,
                        UId = a.UId,
                        Vars = a.Vars,
                        WarehouseId = a.WarehouseId
                    }
                } }
            }).ToList();


            // Product ids whose single-row groups have already been appended; both loops below
            // read and extend it.
            List<int?> pIds = new List<int?>();

            // Dictionary keys are distinct, so the groups of every input product are appended, and
            // the output loop then adds only products that have no input rows. With inputs for
            // products 5 and 8 and outputs for 5 and 9, all groups of 5 and 8 come from o1 and
            // only product 9's groups come from o2.
            o1.GroupBy(a => a.Items.FirstOrDefault().MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b =>
            {
                if (!pIds.Any(a => a == b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId))
                {
                    result.AddRange(b.Value);
                    // Records the product so the output loop skips it.
                    pIds.Add(b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId);
                }
            });
            o2.GroupBy(a => a.Items.FirstOrDefault().MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b =>
            {
                if (!pIds.Any(a => a == b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId))
                {
                    result.AddRange(b.Value);
                    pIds.Add(b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId);
                }
            });

            // Summaries are built only when at least one group passes the request filter, which is
            // tested on each group's first item. A group passes when it matches ProductId (if
            // given) and its ProductType differs from ExcludeProductType (if given). For forms,
            // when ExcludeFormId is set only a FormId different from it is needed and
            // request.FormId is ignored; otherwise the FormId must differ from request.FormId when
            // one is given. FormId 12 alone rejects groups whose first item has FormId 12.
            if (result.Any(a => ((request.ProductId != null && a.Items.First().MojudiItem.ProductId == request.ProductId) || request.ProductId == null) && (((request.FormId == null || request.FormId != null && a.Items.First().MojudiItem.FormId != request.FormId) && request.ExcludeFormId == null) || (request.ExcludeFormId != null && request.ExcludeFormId != a.Items.First().MojudiItem.FormId)) && (request.ExcludeProductType == null || (request.ExcludeProductType != null && request.ExcludeProductType != a.Items.First().MojudiItem.ProductType))))
            {
                // Product UIds are taken from every group in the result, so zoom factors are
                // found for all products that appear in it.
                IEnumerable<Product> v = await _repository.getAll<Product>(new ProductFindRequest() { WithOutUnit = true, UIds = result.SelectMany(g => g.Items).Where(a => a.MojudiItem.ProductUId != null).Select(a => a.MojudiItem.ProductUId).Distinct().ToList() });
                // Products are grouped by UId so each item can look up the zoom factors of every
                // product that shares its UId.
                IEnumerable<IGrouping<string, Product>> o = v.GroupBy(a => a.UId);

                // Rows for the summaries: one per filtered group, then the form rows added below.
                List<SimpleProductMojudiDto> cs1 = new List<SimpleProductMojudiDto>();

                // The same filter as the check above, applied to the first item of each group.
                // A selected item without a Date keeps no Date.
                result.Where(a => ((request.ProductId != null && a.Items.First().MojudiItem.ProductId == request.ProductId) || request.ProductId == null) && (((request.FormId == null || request.FormId != null && a.Items.First().MojudiItem.FormId != request.FormId) && request.ExcludeFormId == null) || (request.ExcludeFormId != null && request.ExcludeFormId != a.Items.First().MojudiItem.FormId)) && (request.ExcludeProductType == null || (request.ExcludeProductType != null && request.ExcludeProductType != a.Items.First().MojudiItem.ProductType))).Select(a => a.Items.First().MojudiItem).ToList().ForEach(a =>
                {
                    // Copies the group's first item into a row. ZoomFactor is the sum of the zoom
                    // factors of the products sharing its UId, with a zero factor counted as 1, so
                    // factors 0 and 4 give 1 + 4 = 5. An item whose UId matches no product gets
                    // null, which the summaries treat as 1.
                    cs1.Add(new SimpleProductMojudiDto()
                    {
                        TransactionType = a.TransactionType,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        Time = a.Time,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = (int)a.ProductId,
                        ZoomFactor = o.FirstOrDefault(b => b.Key == a.ProductUId)?.Sum(c => c.ZoomFactor == 0 ? 1 : c.ZoomFactor),
                        Quantity = a.Quantity,
                        UId = a.UId,
                        WarehouseId = a.WarehouseId,
                        WarehouseName = a.WarehouseName,
                        Vars = a.Vars,
                    });
                });

                // With a FormId, the form's own rows are added unless LastMojudi is set, in which
                // case nothing is added. Without a FormId, the period's rows that carry a FormId
                // are added.
                if (request.FormId != null)
                {

                    if (!request.LastMojudi)
                    {
                        // Fetches the rows of the requested form, filtered by product and
                        // warehouse with HasProduct set; no date range is passed.
                        IEnumerable<SimpleProductMojudiDto> DocumentT = await _repository.FindMojudi(new MojudiFindRequest()
                        {
                            FormId = request.FormId,
                            ProductId = request.ProductId,
                            WarehouseId = request.WarehouseId,
                            HasProduct = true,
                        });
                        cs1.AddRange(DocumentT);
                    }
                }
                else
                {
                    // The same period query as above, but without the package and product-type
                    // filters.
                    IEnumerable<SimpleProductMojudiDto> forms = await _repository.FindMojudi(new MojudiFindRequest()
                    {
                        ExcludeFormId = request.ExcludeFormId,
                        ProductId = request.ProductId,
                        WarehouseId = request.WarehouseId,
                        FromDate = request.FromDate,
                        ToDate = request.ToDate
                    });
                    cs1.AddRange(forms.Where(a => a.FormId.HasValue).ToList());
                }

                // Rows whose product matches the first item of the first group in result. result
                // cannot be empty here, because the check above found a group. Their dates are
                // then cut back to the day.
                var scc1 = cs1.ToList().Where(a =>
                a.ProductId == result.FirstOrDefault().Items.FirstOrDefault().MojudiItem.ProductId
                ).ToList();

                scc1.ForEach(a =>
                {
                    if (a.Date.HasValue) a.Date = new DateTime(a.Date.Value.Date.Year, a.Date.Value.Date.Month, a.Date.Value.Date.Day);
                });

                // Splits the summary rows by IsInput into inputs and outputs.
                var l = cs1.Where(a => a.IsInput).ToList();
                var k = cs1.Where(a => !a.IsInput).ToList();

                // One summary group per product, holding a single item. Its Quantity,
                // MojudiItem.Quantity and RemindCount all equal the sum of quantity times zoom
                // factor, with a missing factor counted as 1, so rows with quantity 3 and factor 5
                // and quantity 2 with no factor give 15 + 2 = 17. Price and the other fields come
                // from the product's first row and are not averaged.
                List<GroupMojudiDto> inputs = l.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).Select(item => new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() {
                        // The "yyyy/MM/dd" date string of the product's first row, empty when that
                        // row has no date.
                        Date = item.Value.First().Date.HasValue ? item.Value.First().Date.Value.ToString("yyyy/MM/dd") : "",
                        Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                        IsInput = true,
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = item.Value.First().Discount,
                            Date = item.Value.First().Date,
                            FloatItemId = item.Value.First().FloatItemId,
                            FloatName = item.Value.First().FloatName,
                            WarehouseName = item.Value.First().WarehouseName,
                            IsInput = false,
                            Price = item.Value.First().Price,
                            ProductId = item.Value.First().ProductId,
                            ProductPackage = item.Value.First().ProductPackage,
                            ProductUId = item.Value.First().ProductUId,
                            Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            RemindCount = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            Time = item.Value.First().Time,
                            TransactionType = item.Value.First().TransactionType,
                            UId = item.Value.First().UId,
                            Vars = item.Value.First().Vars,
                            WarehouseId = item.Value.First().WarehouseId
                        }
                    } }
                }).ToList();

                // Output summaries, built the same way from the output rows.
                List<GroupMojudiDto> outputs = k.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).Select(item => new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() {
                        Date = item.Value.First().Date.HasValue ? item.Value.First().Date.Value.ToString("yyyy/MM/dd") : "",
                        Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                        IsInput = true,
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = item.Value.First().Discount,
                            Date = item.Value.First().Date,
                            FloatItemId = item.Value.First().FloatItemId,
                            FloatName = item.Value.First().FloatName,
                            WarehouseName = item.Value.First().WarehouseName,
                            IsInput = false,
                            Price = item.Value.First().Price,
                            ProductId = item.Value.First().ProductId,
                            ProductPackage = item.Value.First().ProductPackage,
                            ProductUId = item.Value.First().ProductUId,
                            Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            RemindCount = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            Time = item.Value.First().Time,
                            TransactionType = item.Value.First().TransactionType,
                            UId = item.Value.First().UId,
                            Vars = item.Value.First().Vars,
                            WarehouseId = item.Value.First().WarehouseId
                        }
                    } }
                }).ToList();

                // Summaries go last, after all earlier groups, with inputs before outputs.
                result.AddRange(inputs);
                result.AddRange(outputs);
            }

            // Every group built is returned, including groups whose quantities are zero.
            return result;
        }

        /// <summary>
        /// Returns groups for the rows between FromDate and ToDate only, with no opening groups,
        /// and at the end drops every group without a positive quantity. request.FromDate must have
        /// a value, because each group's Date is its day. Input groups come before output groups;
        /// single-row groups and, when any group passes the request filter, per-product summaries
        /// follow.
        /// </summary>
        public async Task<List<GroupMojudiDto>> FindProductMojudiWithClean(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
        {
            List<GroupMojudiDto> result = new List<GroupMojudiDto>();

            // One query with all of the request's filters and its date range; every later list is
            // drawn from these rows.
            List<SimpleProductMojudiDto> d = (await _repository.FindMojudi(new MojudiFindRequest()
            {
                FromDate = request.FromDate,
                ToDate = request.ToDate,
                FormId = request.FormId,
                ExcludeFormId = request.ExcludeFormId,
                ProductPackage = request.ProductPackage,
                ProductId = request.ProductId,
                ExcludeProductType = request.ExcludeProductType,
                WarehouseId = request.WarehouseId,
            })).ToList();

            // Input rows, in query order.
            List<SimpleProductMojudiDto> s1 = d.Where(a => a.IsInput).ToList();

            // Outputs end up with non-compound rows first and compound rows last.
            List<SimpleProductMojudiDto> s2 = d.Where(a => !a.IsInput && a.ProductType != ProductTypes.Compound).ToList();
            // Compound output rows are left out of s2 on the line above and added once here.
            s2.AddRange(d.Where(a => a.ProductType == ProductTypes.Compound && !a.IsInput).ToList());


            // Warehouse and float names are set on the rows themselves, matched by id against the
            // caller's lists; an id with no match sets the name to null.
            foreach (var a in s2)
            {
                a.WarehouseName = warehouses.FirstOrDefault(x => x.Id == a.WarehouseId)?.Name;
                a.FloatName = floatItems.FirstOrDefault(x => x.Id == a.FloatItemId)?.Name;
            }

            foreach (var a in s1)
            {
                a.WarehouseName = warehouses.FirstOrDefault(x => x.Id == a.WarehouseId)?.Name;
                a.FloatName = floatItems.FirstOrDefault(x => x.Id == a.FloatItemId)?.Name;
            }

            // Maps one product's input rows to items, cutting dates back to their day, and adds
            // them as one group. Before that it removes any group whose first item has the same
            // ProductId. An empty list adds nothing.
            void addInput(List<SimpleProductMojudiDto> items, List<GroupMojudiDto> result, Action<ProductItemMojudiDto> postAction = null)
            {
                if (items.Any())
                {
                    var l = result.Where(a => a.Items.FirstOrDefault().MojudiItem.ProductId == items.FirstOrDefault().ProductId).ToList();
                    foreach (var a in l)
                        result.Remove(a);
                    // Each row is copied field by field into a new MojudiItem; the outer item's
                    // Quantity is left for postAction to set.
                    List<ProductItemMojudiDto> mapped = items.Select(a => new ProductItemMojudiDto()
                    {
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = a.Discount,
                            Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                            FloatItemId = a.FloatItemId,
                            FloatName = a.FloatName,
                            WarehouseName = a.WarehouseName,
                            IsInput = a.IsInput,
                            Price = a.Price,
                            ProductId = a.ProductId,
                            ProductPackage = a.ProductPackage,
                            ProductUId = a.ProductUId,
                            Quantity = a.Quantity,
                            Time = a.Time,
                            TransactionType = a.TransactionType,
                            UId = a.UId,
                            Vars = a.Vars,
                            WarehouseId = a.WarehouseId
                        }
                    }).ToList();
                    foreach (var a in mapped)
                        postAction?.Invoke(a);
                    result.Add(new GroupMojudiDto()
                    {
                        Date = request.FromDate.Value.Date,
                        Items = mapped
                    });
                }
            }
            // The output counterpart: maps the rows the same way and appends the group without
            // removing anything.
            void addOutput(List<SimpleProductMojudiDto> items, List<GroupMojudiDto> result, Action<ProductItemMojudiDto> postAction = null)
            {
                List<ProductItemMojudiDto> mapped = items.Select(a => new ProductItemMojudiDto() {
                    MojudiItem = new ItemMojudtiDto()
                    {
                        Discount = a.Discount,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        WarehouseName = a.WarehouseName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = a.ProductId,
                        ProductPackage = a.ProductPackage,
                        ProductUId = a.ProductUId,
                        Quantity = a.Quantity,
                        Time = a.Time,
                        TransactionType = a.TransactionType,
                        UId = a.UId,
                        Vars = a.Vars,
                        WarehouseId = a.WarehouseId
                    }
                }).ToList();
                foreach (var a in mapped)
                    postAction?.Invoke(a);
                result.Add(new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = mapped
                });
            }

            // Per-product input groups are added first, then output groups. The post action copies
            // MojudiItem.Quantity to the item's Quantity and to RemindCount.
            s1.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b => addInput(b.Value, result, a => { a.Quantity = a.MojudiItem.Quantity; a.MojudiItem.RemindCount = a.MojudiItem.Quantity; a.MojudiItem.Price = a.MojudiItem.Price;  }));
            s2.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b => addOutput(b.Value, result, a => { a.Quantity = a.MojudiItem.Quantity; a.MojudiItem.RemindCount = a.MojudiItem.Quantity; a.MojudiItem.Price = a.MojudiItem.Price; }));

            // One single-item group per input row, leaving out transfers and rows whose
            // CompoundType is Packing.
            List<GroupMojudiDto> o1 = d.Where(a => a.IsInput && a.TransactionType != TransactionTypes.Transfer && a.CompoundType != CompoundTypes.Packing).Select(a => new GroupMojudiDto()
            {
                Date = request.FromDate.Value.Date,
                Items = new List<ProductItemMojudiDto>() {
                new ProductItemMojudiDto() { Quantity = a.Quantity,
                    MojudiItem = new ItemMojudtiDto()
                    {
                        Discount = a.Discount,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        WarehouseName = a.WarehouseName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = a.ProductId,
                        ProductPackage = a.ProductPackage,
                        ProductUId = a.ProductUId,
                        Quantity = a.Quantity,
                        Time = a.Time,
                        TransactionType = a.TransactionType,
                        UId = a.UId,
                        Vars = a.Vars,
                        WarehouseId = a.WarehouseId
                    } } }
            }).ToList();

            // The same single-item groups for the output rows, with the same exclusions.
            List<GroupMojudiDto> o2 = d.Where(a => !a.IsInput && a.TransactionType != TransactionTypes.Transfer && a.CompoundType != CompoundTypes.Packing).Select(a => new GroupMojudiDto()
            {
                Date = request.FromDate.Value.Date,
                Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() { Quantity = a.Quantity,
                    MojudiItem = new ItemMojudtiDto()
                    {
                        Discount = a.Discount,
                        Date = a.Date != null ? new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day) : null,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        WarehouseName = a.WarehouseName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = a.ProductId,
                        ProductPackage = a.ProductPackage,
                        ProductUId = a.ProductUId,
                        Quantity = a.Quantity,
                        Time = a.Time,
                        TransactionType = a.TransactionType,
                        UId = a.UId,
                        Vars = a.Vars,
                        WarehouseId = a.WarehouseId
                    }
                } }
            }).ToList();


            // Shared by both loops below: every input product's single-row groups are appended,
            // and output groups only for products that have no input rows.
            List<int?> pIds = new List<int?>();

            o1.GroupBy(a => a.Items.FirstOrDefault().MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b =>
            {
                if (!pIds.Any(a => a == b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId))
                {
                    result.AddRange(b.Value);
                    pIds.Add(b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId);
                }
            });
            o2.GroupBy(a => a.Items.FirstOrDefault().MojudiItem.ProductId).ToDictionary(b => b.Key, b => b.ToList()).ForEach(b =>
            {
                if (!pIds.Any(a => a == b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId))
                {
                    result.AddRange(b.Value);
                    pIds.Add(b.Value.FirstOrDefault()?.Items.FirstOrDefault().MojudiItem.ProductId);
                }
            });

            // The same request filter as in the history variant, tested on each group's first
            // item.
            if (result.Any(a => ((request.ProductId != null && a.Items.First().MojudiItem.ProductId == request.ProductId) || request.ProductId == null) && (((request.FormId == null || request.FormId != null && a.Items.First().MojudiItem.FormId != request.FormId) && request.ExcludeFormId == null) || (request.ExcludeFormId != null && request.ExcludeFormId != a.Items.First().MojudiItem.FormId)) && (request.ExcludeProductType == null || (request.ExcludeProductType != null && request.ExcludeProductType != a.Items.First().MojudiItem.ProductType))))
            {
                // Zoom factors are looked up only for the product UIds in the first group's items.
                // Other products' items get a null ZoomFactor unless they share one of those UIds,
                // and they count with factor 1 in the summaries.
                IEnumerable<Product> v = await _repository.getAll<Product>(new ProductFindRequest() { WithOutUnit = true, UIds = result.First().Items.Where(a => a.MojudiItem.ProductUId != null)?.Select(a => a.MojudiItem.ProductUId)?.ToList() });
                IEnumerable<IGrouping<string, Product>> o = v.GroupBy(a => a.UId);

                List<SimpleProductMojudiDto> cs1 = new List<SimpleProductMojudiDto>();

                // Takes the first item of every filtered group. Every selected item must have a
                // Date, because a dateless one makes Date.Value throw InvalidOperationException.
                result.Where(a => ((request.ProductId != null && a.Items.First().MojudiItem.ProductId == request.ProductId) || request.ProductId == null) && (((request.FormId == null || request.FormId != null && a.Items.First().MojudiItem.FormId != request.FormId) && request.ExcludeFormId == null) || (request.ExcludeFormId != null && request.ExcludeFormId != a.Items.First().MojudiItem.FormId)) && (request.ExcludeProductType == null || (request.ExcludeProductType != null && request.ExcludeProductType != a.Items.First().MojudiItem.ProductType))).Select(a => a.Items.First().MojudiItem).ToList().ForEach(a =>
                {
                    // ZoomFactor is the sum over the products sharing the item's UId, with a zero
                    // factor counted as 1; it is null when no product matches.
                    cs1.Add(new SimpleProductMojudiDto()
                    {
                        TransactionType = a.TransactionType,
                        Date = new DateTime(a.Date.Value.Year, a.Date.Value.Month, a.Date.Value.Day),
                        Time = a.Time,
                        FloatItemId = a.FloatItemId,
                        FloatName = a.FloatName,
                        IsInput = a.IsInput,
                        Price = a.Price,
                        ProductId = (int)a.ProductId,
                        ZoomFactor = o.FirstOrDefault(b => b.Key == a.ProductUId)?.Sum(c => c.ZoomFactor == 0 ? 1 : c.ZoomFactor),
                        Quantity = a.Quantity,
                        UId = a.UId,
                        WarehouseId = a.WarehouseId,
                        WarehouseName = a.WarehouseName,
                        Vars = a.Vars,
                    });
                });

                // Runs the main query again with the same filters, and only its compound output
                // rows are added to the summary rows.
                List<SimpleProductMojudiDto> d1 = (await _repository.FindMojudi(new MojudiFindRequest()
                {
                    FromDate = request.FromDate,
                    ToDate = request.ToDate,
                    FormId = request.FormId,
                    ExcludeFormId = request.ExcludeFormId,
                    ProductPackage = request.ProductPackage,
                    ProductId = request.ProductId,
                    ExcludeProductType = request.ExcludeProductType,
                    WarehouseId = request.WarehouseId,
                })).ToList();

                cs1.AddRange(d1.Where(a => a.ProductType == ProductTypes.Compound && !a.IsInput).ToList());

                // Rows whose product matches the first item of the first group in result, with
                // their dates cut back to the day; result is not empty, since the check above
                // found a group.
                var scc1 = cs1.ToList().Where(a =>
                a.ProductId == result.FirstOrDefault().Items.FirstOrDefault().MojudiItem.ProductId
                ).ToList();

                scc1.ForEach(a =>
                {
                    if (a.Date.HasValue) a.Date = new DateTime(a.Date.Value.Date.Year, a.Date.Value.Date.Month, a.Date.Value.Date.Day);
                });

                // Splits the summary rows by IsInput.
                var l = cs1.Where(a => a.IsInput).ToList();
                var k = cs1.Where(a => !a.IsInput).ToList();

                // One summary group per product, holding a single item whose quantities are the
                // sum of quantity times zoom factor, with a missing factor counted as 1. Price and
                // the other fields come from the product's first row.
                List<GroupMojudiDto> inputs = l.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).Select(item => new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() {
                        Date = item.Value.First().Date.HasValue ? item.Value.First().Date.Value.ToString("yyyy/MM/dd") : "",
                        Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                        IsInput = true,
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = item.Value.First().Discount,
                            Date = item.Value.First().Date,
                            FloatItemId = item.Value.First().FloatItemId,
                            FloatName = item.Value.First().FloatName,
                            WarehouseName = item.Value.First().WarehouseName,
                            IsInput = false,
                            Price = item.Value.First().Price,
                            ProductId = item.Value.First().ProductId,
                            ProductPackage = item.Value.First().ProductPackage,
                            ProductUId = item.Value.First().ProductUId,
                            Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            RemindCount = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            Time = item.Value.First().Time,
                            TransactionType = item.Value.First().TransactionType,
                            UId = item.Value.First().UId,
                            Vars = item.Value.First().Vars,
                            WarehouseId = item.Value.First().WarehouseId
                        }
                    } }
                }).ToList();

                // Output summaries, built the same way from the output rows.
                List<GroupMojudiDto> outputs = k.GroupBy(a => a.ProductId).ToDictionary(b => b.Key, b => b.ToList()).Select(item => new GroupMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    Items = new List<ProductItemMojudiDto>() { new ProductItemMojudiDto() {
                        Date = item.Value.First().Date.HasValue ? item.Value.First().Date.Value.ToString("yyyy/MM/dd") : "",
                        Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                        IsInput = true,
                        MojudiItem = new ItemMojudtiDto()
                        {
                            Discount = item.Value.First().Discount,
                            Date = item.Value.First().Date,
                            FloatItemId = item.Value.First().FloatItemId,
                            FloatName = item.Value.First().FloatName,
                            WarehouseName = item.Value.First().WarehouseName,
                            IsInput = false,
                            Price = item.Value.First().Price,
                            ProductId = item.Value.First().ProductId,
                            ProductPackage = item.Value.First().ProductPackage,
                            ProductUId = item.Value.First().ProductUId,
                            Quantity = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            RemindCount = item.Value.Sum(a => a.Quantity * (a.ZoomFactor ?? 1)),
                            Time = item.Value.First().Time,
                            TransactionType = item.Value.First().TransactionType,
                            UId = item.Value.First().UId,
                            Vars = item.Value.First().Vars,
                            WarehouseId = item.Value.First().WarehouseId
                        }
                    } }
                }).ToList();

                // Summaries go last, with inputs before outputs.
                result.AddRange(inputs);
                result.AddRange(outputs);
            }

            // Keeps only groups with at least one item whose MojudiItem.Quantity or own Quantity
            // is positive. A group whose items have quantities 0 and -2 is dropped, and so is a
            // group with no items.
            result = result.Where(a => a.Items.Any(a => a.MojudiItem.Quantity > 0 || a.Quantity > 0)).ToList();

            // The filtered list is returned in the order the groups were appended.
            return result;
        }
    }
}
