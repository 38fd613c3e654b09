/*
 * Replacement for the HslCommunication package (not served here): the result type of its calls.
 */
namespace HslCommunication
{
    public class OperateResult
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }

    public class OperateResult<T> : OperateResult
    {
        public T Content { get; set; }
    }
}
