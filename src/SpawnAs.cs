/// <summary>
/// Which side a spawn counts as; Both is the zero default.
/// </summary>
public enum SpawnAs {
    Both = 0,
    Friendly = 1,
    Enemy = 2,
}
