namespace LanroTec.Services
{
    /// <summary>
    /// Opens the platform's store page of the app, registered by the platform project.
    /// </summary>
    public interface IAppRating
    {
        void RateApp();
    }
}
