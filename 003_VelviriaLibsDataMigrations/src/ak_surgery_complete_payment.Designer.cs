namespace Velviria.Libs.Data.Migrations
{
    public partial class ak_surgery_complete_payment
    {
    }
}
