namespace Velviria.Models.Dtos.Common.Response
{
    /// <summary>Outcome of a service call; the spellings OK, Ok and Successful that callers use are the same value as Success.</summary>
    public enum ResponseStatus
    {
        Success,
        Error,
        Exception,
        Warning,
        DataBaseError,
        OK = Success,
        Ok = Success,
        Successful = Success
    }

    /// <summary>A payload with its status, or a failure status with a message. Settable, so a server's JSON answer deserializes into it.</summary>
    public class Response<T>
    {
        public ResponseStatus Status { get; set; }
        public string Message { get; set; }
        public T Payload { get; set; }

        public static Response<T> Success(T payload) => new() { Status = ResponseStatus.Success, Payload = payload };
        public static Response<T> Failure(ResponseStatus status, string message) => new() { Status = status, Message = message };
    }

    /// <summary>A list payload; Result and Payload are the same sequence.</summary>
    public class ListResponseBase<T> : Response<IEnumerable<T>>
    {
        public IEnumerable<T> Result => Payload;

        public new static ListResponseBase<T> Success(IEnumerable<T> payload) => new() { Status = ResponseStatus.Success, Payload = payload };
        public new static ListResponseBase<T> Failure(ResponseStatus status, string message) => new() { Status = status, Message = message };
    }

    /// <summary>A list payload built from a query.</summary>
    public class ListResponse<T> : ListResponseBase<T>
    {
        public static ListResponse<T> Success(IQueryable<T> payload) => new() { Status = ResponseStatus.Success, Payload = payload };
        public new static ListResponse<T> Failure(ResponseStatus status, string message) => new() { Status = status, Message = message };
    }
}
