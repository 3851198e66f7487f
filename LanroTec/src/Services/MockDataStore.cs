namespace LanroTec.Services
{
    /// <summary>
    /// Registered by App; no page reads it.
    /// </summary>
    public class MockDataStore
    {
    }
}
