/// <summary>
/// Holds only the Environment enum used to choose a background tile set.
/// </summary>
public class OvermapNode {
    public enum Environment {
        Grass, Desert, Volcano, Random
    }

}
