/*
 * Lets shared code ask an implementation to hide the keyboard.
 */
namespace ixvitor.interfaces
{
    public interface IKeyboardInteractions
    {
        void HideKeyboard();
    }
}
