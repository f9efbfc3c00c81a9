/// <summary>
/// Keys of the values carried in a thrown-card packet.
/// </summary>
public enum cardIndices
{
    cardIndex = 1
}
