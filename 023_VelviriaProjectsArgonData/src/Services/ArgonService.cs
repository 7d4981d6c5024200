/*
 * Wraps a GraphQL client and a repository behind IArgonService. Each query method reads its query
 * text from a file under Graphs/ named after the method, sends it with the method name as the
 * operation name and an anonymous object as variables, then reads only the first entry of the
 * returned data dictionary. GetInvoice, GetReceives, GetPayments and GetTransaction deserialize
 * straight into Response wrappers and turn a missing, unsuccessful or payload-less answer into a
 * Failure. The other query methods take raw objects, re-parse them as JSON and map them inside a
 * try whose catch returns a Failure. GetCollectiveReport uses the repository instead and builds
 * one row per calendar day.
 */
using System.IO;
using Velviria.Libs.Data.Extensions;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Enums;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using GraphQL;
using GraphQL.Client.Abstractions.Utilities;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using Invoice = Velviria.Projects.Argon.Data.Models.InvoiceDto;
using Newtonsoft.Json;

namespace Velviria.Projects.Argon.Data.Services;

public class ArgonService : IArgonService
{
    /// <summary>
    /// Shared by every GraphQL query method; the constructor stores it without checks, so a null
    /// client only fails at the first query.
    /// </summary>
    private readonly ArgonClient client;
    /// <summary>
    /// Used only by GetCollectiveReport.
    /// </summary>
    private readonly IArgonRepo argRepo;

    public ArgonService(ArgonClient client, IArgonRepo argRepo)
    {
        this.client = client;
        this.argRepo = argRepo;
    }

    /// <summary>
    /// The root field name in the response is never inspected; the data is read as a dictionary so
    /// whatever single field the query file returns is taken as the answer.
    /// </summary>
    public async Task<Response<ArgonTransactionData>> GetInvoice(Guid guid, DateTime date)
    {
        // The relative path is resolved against the process's current directory and the file is
        // re-read on every call. A missing file throws here, before any try block, so the
        // exception reaches the caller instead of becoming a Failure.
        var queryString = File.ReadAllText("Graphs/" + nameof(GetInvoice) + ".gpql");
        // Property names of the anonymous Variables object become the GraphQL variable names, so
        // guid and date must match the variables declared in the query file.
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetInvoice),
            Variables = new
            {
                guid,
                date
            }
        };
        GraphQLResponse<Dictionary<object, Response<ArgonTransactionData>>> result =
            await this.client.SendQueryAsync<Dictionary<object, Response<ArgonTransactionData>>>(request);
        // A null or empty data dictionary, for example when the server answers only with errors,
        // becomes a Failure with Exception status.
        if (result.Data == null || !result.Data.Any())
            return Response<ArgonTransactionData>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        // If the query yields several root fields, only the first one enumerated is used and the
        // rest are ignored.
        var keyValuePair = result.Data.First();
        // A Success status with a null Payload still counts as failure. The ?. means a null Value
        // leaves only the fixed text and colon in the message, with no server detail.
        if (keyValuePair.Value == null || keyValuePair.Value.Status != ResponseStatus.Success ||
            keyValuePair.Value.Payload == null)
            return Response<ArgonTransactionData>.Failure(ResponseStatus.Exception,
                "خطا در عملیات :" + keyValuePair.Value?.Message);
        // On success the server's own Response object is passed through unchanged, including its
        // message.
        return keyValuePair.Value;
    }

    /// <summary>
    /// Same flow as GetInvoice, but only date is sent and the payload is a list; an empty list
    /// still passes the Payload null check.
    /// </summary>
    public async Task<Response<List<ArgonTransactionData>>> GetReceives(DateTime date)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetReceives) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetReceives),
            Variables = new
            {
                date
            }
        };
        GraphQLResponse<Dictionary<object, Response<List<ArgonTransactionData>>>> result =
            await client.SendQueryAsync<Dictionary<object, Response<List<ArgonTransactionData>>>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<ArgonTransactionData>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        var keyValuePair = result.Data.First();
        if (keyValuePair.Value == null || keyValuePair.Value.Status != ResponseStatus.Success ||
            keyValuePair.Value.Payload == null)
            return Response<List<ArgonTransactionData>>.Failure(ResponseStatus.Exception,
                "خطا در عملیات :" + keyValuePair.Value?.Message);
        return keyValuePair.Value;
    }
    /// <summary>
    /// Differs from GetReceives only in the query file and operation name it uses.
    /// </summary>
    public async Task<Response<List<ArgonTransactionData>>> GetPayments(DateTime date)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetPayments) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetPayments),
            Variables = new
            {
                date
            }
        };
        GraphQLResponse<Dictionary<object, Response<List<ArgonTransactionData>>>> result =
            await client.SendQueryAsync<Dictionary<object, Response<List<ArgonTransactionData>>>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<ArgonTransactionData>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        var keyValuePair = result.Data.First();
        if (keyValuePair.Value == null || keyValuePair.Value.Status != ResponseStatus.Success ||
            keyValuePair.Value.Payload == null)
            return Response<List<ArgonTransactionData>>.Failure(ResponseStatus.Exception,
                "خطا در عملیات :" + keyValuePair.Value?.Message);
        return keyValuePair.Value;
    }

    /// <summary>
    /// txType is sent as its enum member name in upper case, so a member named Abc would go out as
    /// ABC.
    /// </summary>
    public async Task<Response<ArgonTransactionData>> GetTransaction(Guid guid, TxTypes txType)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetTransaction) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetTransaction),
            Variables = new
            {
                guid,
                txType = txType.ToString().ToUpperCase()
            }
        };
        GraphQLResponse<Dictionary<object, Response<ArgonTransactionData>>> result =
            await client.SendQueryAsync<Dictionary<object, Response<ArgonTransactionData>>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<ArgonTransactionData>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        var keyValuePair = result.Data.First();
        if (keyValuePair.Value == null || keyValuePair.Value.Status != ResponseStatus.Success ||
            keyValuePair.Value.Payload == null)
            return Response<ArgonTransactionData>.Failure(ResponseStatus.Exception,
                "خطا در عملیات :" + keyValuePair.Value?.Message);
        return keyValuePair.Value;
    }

    /// <summary>
    /// Unlike GetTransaction, invoiceType is passed as the enum value itself, so its wire form is
    /// whatever the client's JSON serializer produces for it.
    /// </summary>
    public async Task<Response<List<Invoice>>> GetInvoices(DateTime from, DateTime until, InvoiceTypes invoiceType)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetInvoices) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetInvoices),
            Variables = new
            {
                from,
                until,
                invoiceType
            }
        };
        // Read as untyped objects because the useful list sits one level down, under an items
        // property of the first root field.
        GraphQLResponse<Dictionary<object, object>> result =
            await client.SendQueryAsync<Dictionary<object, object>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<Invoice>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        try
        {
            var keyValuePair = result.Data.First();
            // Turns the first root value back into JSON text; a null value throws here, inside the
            // try, and ends as a Failure.
            var items = keyValuePair.Value.ToString();
            // The dynamic parse reaches items without a typed wrapper. If items is absent,
            // data.items is null and the ToString call below throws a runtime binding exception,
            // which the catch converts.
            dynamic data = JsonConvert.DeserializeObject(items);

            // items is serialized back to text and deserialized as a list of the aliased
            // InvoiceDto; an empty JSON array gives an empty list and a Success.
            var payload = JsonConvert.DeserializeObject<List<Invoice>>((string)data.items.ToString());
            return Response<List<Invoice>>.Success(payload);
        }
        catch
        {
            // The bare catch turns every exception into the same fixed message, so parse errors
            // and mapping errors cannot be told apart by callers.
            return Response<List<Invoice>>.Failure(ResponseStatus.Exception, "خطا در عملیات ");
        }
    }

    /// <summary>
    /// Same items-unwrapping flow as GetInvoices, with only the from and until bounds sent.
    /// </summary>
    public async Task<Response<List<DepositDto>>> GetDeposits(DateTime from,DateTime until)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetDeposits) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetDeposits),
            Variables = new
            {
                from,until 
            }
        };
        GraphQLResponse<Dictionary<object, object>> result =
            await client.SendQueryAsync<Dictionary<object, object>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<DepositDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        try
        {
            var keyValuePair = result.Data.First();
            var items = keyValuePair.Value.ToString();
            dynamic data = JsonConvert.DeserializeObject(items);

            var payload = JsonConvert.DeserializeObject<List<DepositDto>>((string)data.items.ToString());
            return Response<List<DepositDto>>.Success(payload);
        }
        catch
        {
            return Response<List<DepositDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات ");
        }
    }

    /// <summary>
    /// Same as GetDeposits apart from the query file; withdrawals are also mapped to DepositDto, so
    /// both queries must return items with the same shape.
    /// </summary>
    public async Task<Response<List<DepositDto>>> GetWithdraws(DateTime from,DateTime until)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetWithdraws) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetWithdraws),
            Variables = new
            {
                from,until
            }
        };
        GraphQLResponse<Dictionary<object, object>> result =
            await client.SendQueryAsync<Dictionary<object, object>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<DepositDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        try
        {
            var keyValuePair = result.Data.First();
            var items = keyValuePair.Value.ToString();
            dynamic data = JsonConvert.DeserializeObject(items);

            var payload = JsonConvert.DeserializeObject<List<DepositDto>>((string)data.items.ToString());
            return Response<List<DepositDto>>.Success(payload);
        }
        catch
        {
            return Response<List<DepositDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات ");
        }
    }


    /// <summary>
    /// The parameters arrive as take, skip, but the variables are bound by name, so their order
    /// here does not matter to the query.
    /// </summary>
    public async Task<Response<List<LogDto>>> GetLogFileNames(int take, int skip)
    {
        var queryString = File.ReadAllText("Graphs/" + nameof(GetLogFileNames) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetLogFileNames),
            Variables = new
            {
                skip = skip,
                take = take
            }
        };
        GraphQLResponse<Dictionary<object, object>> result =
            await client.SendQueryAsync<Dictionary<object, object>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<LogDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        try
        {
            var keyValuePair = result.Data.First();
            var items = keyValuePair.Value.ToString();
            // Here the first root value must itself be a JSON array, with no items wrapper. A JSON
            // null makes DeserializeObject return null and Select throw, which the catch turns
            // into a Failure.
            var data = JsonConvert.DeserializeObject<List<LogFileDto>>(items)
                .Select(a => new LogDto { LogFile = a })
                .ToList();
            return Response<List<LogDto>>.Success(data);
        }
        catch
        {
            return Response<List<LogDto>>.Failure(ResponseStatus.Exception, "خطا در عملیات ");
        }
    }

    public async Task<Response<List<string>>> GetLogContent(string fileName)
    {
        // Drops everything up to and including the first backslash: a folder\app.log name becomes
        // app.log, and a\b\c.log becomes b\c.log. With no backslash IndexOf gives -1, so the
        // substring starts at 0 and the name is kept whole. A null fileName throws before any
        // request is sent.
        fileName = fileName.Substring(fileName.IndexOf("\\") + 1);
        var queryString = File.ReadAllText("Graphs/" + nameof(GetLogContent) + ".gpql");
        var request = new GraphQLRequest
        {
            Query = queryString,
            OperationName = nameof(GetLogContent),
            Variables = new
            {
                fileName
            }
        };
        GraphQLResponse<Dictionary<object, object>> result =
            await client.SendQueryAsync<Dictionary<object, object>>(request);
        if (result.Data == null || !result.Data.Any())
            return Response<List<string>>.Failure(ResponseStatus.Exception, "خطا در عملیات");
        try
        {
            var keyValuePair = result.Data.First();
            var items = keyValuePair.Value.ToString();
            // The log content is expected as a JSON array of strings, one element per entry.
            var data = JsonConvert.DeserializeObject<List<string>>(items);
            return Response<List<string>>.Success(data);
        }
        catch
        {
            return Response<List<string>>.Failure(ResponseStatus.Exception, "خطا در عملیات ");
        }
    }

    public async Task<List<ArgCollectiveModel>> GetCollectiveReport(DateTime fromDate, DateTime toDate)
    {
        List<ArgCollectiveModel> result = new();
        // The upper bound is moved to the last tick of toDate's day, so a toDate at midnight
        // covers through 23:59:59.9999999 of that day. The three repository calls run one after
        // another, not concurrently.
        var sellResult = await argRepo.GetSellCollectiveResult(fromDate, toDate.AddDays(1).AddTicks(-1));
        var buyResult = await argRepo.GetBuyCollectiveResult(fromDate, toDate.AddDays(1).AddTicks(-1));
        var offsetResult = await argRepo.GetOffsetCollectiveResult(fromDate, toDate.AddDays(1).AddTicks(-1));
        // Days run from fromDate up to toDate inclusive, using the full DateTime. A fromDate at
        // 10:00 and a toDate at midnight three days later give three rows, because the fourth step
        // at 10:00 is past toDate. A fromDate after toDate gives an empty list. Each field takes
        // the first repository row on the same calendar day, or zero if none matches. Row
        // numbering starts at 1 and follows the list order.
        for (var date = fromDate; date <= toDate; date = date.AddDays(1))
            result.Add(new ArgCollectiveModel
            {
                Row = result.Count + 1,
                TotalVelviriaSell = sellResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalPrice ?? 0,
                CountVelviriaSell = sellResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalCount ?? 0,
                TotalVelviriaBuy = buyResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalPrice ?? 0,
                CountVelviriaBuy = buyResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalCount ?? 0,
                TotalVelviriaOffset = offsetResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalPrice ?? 0,
                CountVelviriaOffset = offsetResult.FirstOrDefault(a => a.Date.Date == date.Date)?.TotalCount ?? 0,
                Date = date
            });

        // The list length depends only on the loop's date range, not on how many rows the
        // repository returned.
        return result;
    }
}
