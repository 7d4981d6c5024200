using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.User;

/// <summary>
/// Users, roles, permissions, fiscal years and settings for the login and settings screens. The
/// lists are read in full; only fiscal years are checked before they are saved.
/// </summary>
public class SharedUserService : ISharedUserService
{
    private readonly ISharedUserRepository repo;

    public SharedUserService(ISharedUserRepository repo)
    {
        this.repo = repo;
    }

    // Read at once and handed back as a finished task: the screens call .Result on the UI thread.
    public Task<IEnumerable<MainUsers>> GetUsers() => Task.FromResult<IEnumerable<MainUsers>>(repo.GetUsers().ToList());

    public MainUsers InsertUser(MainUsers user) => repo.InsertUser(user);

    public MainUsers UpdateUser(MainUsers user) => repo.UpdateUser(user);

    public IEnumerable<MainRoles> GetRoles() => repo.GetRoles().ToList();

    public MainRoles InsertRole(MainRoles role) => repo.InsertRole(role);

    public MainRoles UpdateRole(MainRoles role) => repo.UpdateRole(role);

    public IEnumerable<PermissionDto> GetPermissions()
        => repo.GetPermissions().Select(a => new PermissionDto { Permission = a }).ToList();

    /// <summary>
    /// A settings row without an id is inserted, one with an id is updated.
    /// </summary>
    public TrUserCashierSettings UpdateUserCashierSettings(TrUserCashierSettings userCashierSettings)
    {
        return userCashierSettings.Id == 0
            ? repo.InsertUserCashierSetttings(userCashierSettings)
            : repo.UpdateUserCashierSettings(userCashierSettings);
    }

    public Task<IEnumerable<MainSaleMali>> GetSaleMalis() => Task.FromResult<IEnumerable<MainSaleMali>>(repo.GetSaleMalis().ToList());

    /// <summary>
    /// A new fiscal year needs a name and a start not after its end; it takes the next UID.
    /// </summary>
    public Response<MainSaleMali> InsertSaleMali(MainSaleMali saleMali)
    {
        var error = CheckSaleMali(saleMali);
        if (error != null) return Response<MainSaleMali>.Failure(ResponseStatus.Error, error);
        var saleMalis = repo.GetSaleMalis().ToList();
        saleMali.UID = saleMalis.Any() ? saleMalis.Max(a => a.UID) + 1 : 1;
        return Response<MainSaleMali>.Success(repo.InsertSaleMali(saleMali));
    }

    /// <summary>
    /// Saves the edits made to a fiscal year, whether or not this service's context tracks it (one
    /// read through GetSaleMalis), after the same checks as an insert.
    /// </summary>
    public Response<MainSaleMali> UpdateSaleMali(MainSaleMali saleMali)
    {
        var error = CheckSaleMali(saleMali);
        if (error != null) return Response<MainSaleMali>.Failure(ResponseStatus.Error, error);
        return Response<MainSaleMali>.Success(repo.UpdateSaleMali(saleMali));
    }

    private static string CheckSaleMali(MainSaleMali saleMali)
    {
        if (saleMali is null || string.IsNullOrWhiteSpace(saleMali.Desc)) return "نام سال مالی نمی تواند خالی باشد";
        if (saleMali.From.HasValue && saleMali.Until.HasValue && saleMali.From.Value.Date > saleMali.Until.Value.Date)
            return "تاریخ شروع سال مالی نمی تواند بعد از تاریخ پایان آن باشد";
        return null;
    }

    public async Task<IEnumerable<MainSettings>> GetSettings() => await repo.GetSettings();

    public async Task<IEnumerable<MainSettings>> UpdateSettings(IEnumerable<MainSettings> settings) => await repo.UpdateSettings(settings);

    public async Task<IEnumerable<MainProviences>> GetAllProviences() => await repo.GetAllProviences();
}
