/*
 * Results passed to load callbacks: IsSuccess, ErrorMsg on failure and, in the generic form, the
 * loaded object. GetFailed leaves IsSuccess false and Object at its default, and the shared
 * Success instance carries no message.
 */
namespace quadario.Weather.Common
{
    /// <summary>
    /// 异步操作的结果
    /// </summary>
    public class AsyncResult
    {
        public bool IsSuccess { get; protected set; }
        public string ErrorMsg { get; protected set; }

        public static readonly AsyncResult Success = new AsyncResult { IsSuccess = true };

        public static AsyncResult GetFailed(string msg) => new AsyncResult { ErrorMsg = msg };
    }

    /// <summary>
    /// 带返回对象的异步操作结果
    /// </summary>
    public class AsyncResult<T> : AsyncResult
    {
        public T Object { get; private set; }

        public static AsyncResult<T> GetSuccess(T obj) => new AsyncResult<T> { IsSuccess = true, Object = obj };

        public static new AsyncResult<T> GetFailed(string msg) => new AsyncResult<T> { ErrorMsg = msg };
    }
}
