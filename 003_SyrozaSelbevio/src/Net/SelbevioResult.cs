namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// A web service result carrying the value the call produced.
    /// </summary>
    public class SelbevioResult<T> : SelbevioResultBase
    {
        public T Result { get; set; }
    }
}
