namespace QUARAREN
{
    /// <summary>
    /// An object that writes itself to bytes (see StreamOperator.Write(IGSerializable)).
    /// </summary>
    public interface IGSerializable
    {
        byte[] ToBytes();
    }
}
