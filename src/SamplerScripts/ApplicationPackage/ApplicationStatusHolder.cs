/*
 * Reports whether the application is deployed.
 */
namespace SamplerScripts.ApplicationPackage {
    public interface ApplicationStatusHolder {
        bool IsDeployed();
    }
}
