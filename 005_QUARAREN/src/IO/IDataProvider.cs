namespace QUARAREN.IO
{
    /// <summary>
    /// Provides centralized file i/o to data files (see DataProvider).
    /// </summary>
    public interface IDataProvider
    {
    }
}
