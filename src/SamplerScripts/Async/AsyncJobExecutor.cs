/*
 * Contract to run an AsyncJob and to cancel one.
 */
namespace SamplerScripts.Async {
    public interface AsyncJobExecutor {
        void Execute(AsyncJob asyncJob);
        void Cancel(AsyncJob asyncJob);
    }
}
