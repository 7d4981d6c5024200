namespace Velviria.Libs.Core.Events
{
    // The button kind of a question in the shared message dialog (see Extensions.DialogServiceExtensions).
    public enum MessageTypes { YesNo = 1 }
}
