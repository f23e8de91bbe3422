namespace Syroza.Selbevio.Net {
    /// <summary>
    /// Results arrive wrapped in SelbevioResult rather than as a bare value.
    /// </summary>
    public delegate void SelbevioResultCallback<T> (SelbevioResult<T> result);
}
