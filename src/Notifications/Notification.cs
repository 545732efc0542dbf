namespace DeepL.ViewModels.Notifications
{
    /// <summary>
    /// A short message shown to the user, published as an event.
    /// </summary>
    public record Notification(string Message);
}
