using System;
using UnityEngine;

namespace SamplerScripts.Store
{
    /// <summary>
    /// Analytics payload carrying the App Store receipt.
    /// </summary>
    [Serializable]
    public class ReceiptEvent
    {
        public string receipt;

        public string ToJSONString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
