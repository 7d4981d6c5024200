namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
    public partial class SolratixRepo : ISolratixRepo
    {
    }
}
