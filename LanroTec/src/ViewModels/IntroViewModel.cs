/*
 * Sets a fixed page title on the shared base view model and holds no other state.
 */
namespace LanroTec.ViewModels
{
    class IntroViewModel : BaseViewModel
    {
        public IntroViewModel()
        {
            Title = "PelteMex Start";
        }
    }
}
