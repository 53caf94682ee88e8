/// <summary>
/// A character appearance read from its save text, which it keeps and writes back unchanged.
/// </summary>
public class Skeleton : Skeleton_Base {

    public enum SaveType {
        SpriteName,
    }

    public enum SeparatorType {
        Normal,
    }

    private string save;

    public static ISkeleton LoadSkeleton(string save, SaveType saveType, SeparatorType separatorType) {
        return new Skeleton { save = save };
    }

    public override string SaveSkeleton(SaveType saveType, SeparatorType separatorType) {
        return save;
    }
}
