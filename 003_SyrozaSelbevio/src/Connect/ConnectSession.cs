namespace Syroza.Selbevio.Connect {
    /// <summary>
    /// Empty subclass; the connect session behaviour comes from whatever IConnectSession
    /// implementation the container holds.
    /// </summary>
    public class ConnectSession : ImplementationContainer<IConnectSession> {
    }
}
