namespace DeepL.Models.Account
{
    /// <summary>
    /// IsActive is true while the user is signed in.
    /// </summary>
    public record User(bool IsActive, bool IsPro);

    /// <summary>
    /// The sign-in service.
    /// </summary>
    public interface ILoginFacade
    {
        User CurrentUser { get; }
    }
}
