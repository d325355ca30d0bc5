/*
 * Back-press listener registry contract: add a listener with a priority or remove it, with each
 * call reporting a bool result.
 */
namespace GlobalInput{
    public interface GlobalInputManager
    {
        bool AddOnBackPressedListeners(OnBackPressedListener listener, GlobalInputManagerImpl.Priority priority);
        bool RemoveOnBackPressedListeners(OnBackPressedListener listener);
        
    }

    public interface OnBackPressedListener
    {
        bool OnBackPressed();
    }
}
