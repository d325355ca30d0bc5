/*
 * Store product IDs shared by the purchasing code and the free-trial logger.
 */
namespace SamplerScripts.Store
{
    public class InAppConst
    {
        public const string WeeklyPremiumPassId = "googleplay.com.brarotia.sampler.weeklypremiumsub";
        public const string AnuallyPremiumPassId = "googleplay.com.brarotia.sampler.annuallypremiumsub";
    }
}
