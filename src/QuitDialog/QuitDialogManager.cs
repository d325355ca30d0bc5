/*
 * Contract that exposes only teardown of the quit dialog manager.
 */
namespace QuitDialog {
    public interface QuitDialogManager {
        void Destroy();
    }
}
