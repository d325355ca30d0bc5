/*
 * Outcome of a Query request.
 */
namespace BRAROTIA.GameEvent
{
    public class Result
    {
        public readonly string ResponseString;
        public readonly string ErrorString;
        public readonly bool IsSuccess;

        public Result(bool isSuccess, string resultString)
        {
            IsSuccess = isSuccess;
            // Only one string is filled: the response on success and the error otherwise, with the
            // other left null.
            if (IsSuccess)
            {
                ResponseString = resultString;
            }
            else
            {
                ErrorString = resultString;
            }
        }
    }
}
