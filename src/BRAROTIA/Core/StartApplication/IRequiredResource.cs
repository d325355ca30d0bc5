/*
 * Startup resource contract: check whether loading is needed, then load through an IEnumerator
 * that can write status into a UI Text.
 */
using System.Collections;
using UnityEngine.UI;

namespace BRAROTIA.Core.StartApplication
{
    public interface IRequiredResource
    {
        bool NeedToBeLoaded();
        IEnumerator Load(Text statusText);
    }
}
