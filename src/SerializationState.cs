namespace RegName.Utilities.Serialization
{
    /// <summary>
    /// Describes the serialization task state.
    /// </summary>
    public class SerializationState
    {
    }
}
