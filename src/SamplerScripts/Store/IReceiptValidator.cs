/*
 * Contract for validating an app receipt string, reporting the result through a completion
 * callback.
 */
using System;

namespace SamplerScripts.Store
{
    public interface IReceiptValidator
    {
        void Validate(string appReceipt, Action<VerifyReceiptResult> completion);
    }
}
