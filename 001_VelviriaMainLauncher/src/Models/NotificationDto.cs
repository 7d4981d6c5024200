namespace Velviria.Main.Launcher.Models
{
    public enum NotificationType
    {
        Update
    }

    // The name the shell uses for the update notice.
    public static class NotificationTypes
    {
        public const NotificationType VersionUpdate = NotificationType.Update;
    }

    // One entry of the notifications dialog: its text and the caption of the button that acts on it.
    public class NotificationDto
    {
        public NotificationDto(NotificationType notificationType, string message, string actionName)
        {
            NotificationType = notificationType;
            Message = message;
            ActionName = actionName;
        }

        public NotificationType NotificationType { get; }
        public string Message { get; }
        public string ActionName { get; }
    }
}
