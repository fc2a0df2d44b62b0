/// <summary>
/// Pairs a name string with an owned flag, which the constructor leaves false.
/// </summary>
public class FixedName {
    public string name;
    public bool owned;
    public FixedName(string name) {
        this.name = name;
    }
}
