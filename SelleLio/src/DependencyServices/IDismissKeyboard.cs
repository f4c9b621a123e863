/*
 * Platform service with a single call that dismisses the on-screen keyboard.
 */
namespace SelleLio.DependencyServices
{
    public interface IDismissKeyboard
    {
        void DismissKeyboard();
    }
}
