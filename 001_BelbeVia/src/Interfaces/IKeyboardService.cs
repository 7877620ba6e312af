/*
 * Dismisses the on-screen keyboard.
 */
namespace BelbeVia.Interfaces
{
    public interface IKeyboardService
    {
        void HideKeyboard();
    }
}
