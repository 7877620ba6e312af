namespace BelbeVia.Models.Infrastructure
{
    /// <summary>
    /// What a service call gives back to the view models: whether it worked, its data, and a
    /// message for the user when it did not.
    /// </summary>
    public class RequestResult<T>
    {
        public bool IsRequestSuccessful { get; set; }
        public T Data { get; set; }
        public string ResponseMessage { get; set; }
    }
}
