/*
 * Result holder for a subscription check: a single flag for whether one exists.
 */
namespace SamplerScripts.Store
{
    public struct VerifySubscriptionResult
    {
        public bool HasSubsciription;
    }
}
